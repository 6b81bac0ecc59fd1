using UnityEngine;

public class GUICallbacks : MonoBehaviour
{
    public static GUICallbacks instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Short of bucks, the countdown waits while the bucks shop is open; a bucks pack bought then
    /// comes back here through ShopCharacter.BuyPackBills.
    /// </summary>
    public void OnClickGPSaveMe()
    {
        int price = GameController.Instance.saveMePrice;
        if (GameData.LoadBill() >= price)
        {
            ShopCharacter.Instance.AddBills(-price, "SaveMe");
            GameController.Instance.SaveMe();
        }
        else
        {
            GameData.SaveBuyingNutsFromSaveMe(true);
            GameController.Instance.PauseSaveMeCountDown();
            GUIController.instance.panelBills.SetActive(true);
        }
    }

    public void OnGPSaveMeVideoComplete()
    {
        GameController.Instance.SaveMe();
    }

    public void OnClickDialogYes()
    {
        if (Dialog.Current != null)
        {
            Dialog.Current.Answer(true);
        }
    }

    public void OnClickDialogNo()
    {
        if (Dialog.Current != null)
        {
            Dialog.Current.Answer(false);
        }
    }
}
