/*
 * Opens the pop-up on click; the banner counts as available only until the starter pack is
 * unlocked.
 */
using UnityEngine;

public class ShopBannerController : MonoBehaviour
{
    public GameObject popUp;

    public bool IsBannerAvailable()
    {
        return !ShopCharacter.Instance.IsStarterPackUnlocked();
    }

    public void ForceDisableIf(bool condition)
    {
        gameObject.SetActive(!condition);
    }

    public void OnShowBannerButtonClicked()
    {
        popUp.SetActive(true);
    }
}
