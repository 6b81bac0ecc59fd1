/*
 * Holds the UI panel references and labels, and reports which panel is open by reading each
 * panel's activeInHierarchy. On start it fills the counters from GameData, builds the mission
 * list, decides whether the free-box button shows and opens the news panel. OpenPanelIni later
 * returns the screen to the start panel. Price and upgrade labels read ShopCharacter's tables,
 * using the index focused in a grid or the selected car. Mission labels read Missions by group.
 * GameController and GUICallbacks also switch panels directly through these public fields.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public partial class GUIController : MonoBehaviour
{
    public static GUIController instance;

    public GameObject panelIni;
    public GameObject panelNews;
    public GameObject panelDialog;
    public GameObject panelPause;
    public GameObject panelSaveMe;
    public GameObject panelPlay;
    public GameObject panelInfoRecord;
    public GameObject panelReward;
    public GameObject panelScore;
    public GameObject panelCar;
    public GameObject panelSkin;
    public GameObject panelUpgrades;
    public GameObject panelCoins;
    public GameObject panelOptions;
    public GameObject panelMissionGP;
    public GameObject panelMissionDaily;
    public GameObject panelMissionCollect;
    public GameObject panelInfoMission;
    public GameObject panelConsumibles;
    public GameObject panelBuyConsum;
    public GameObject panelBuyBoxInfo;
    public GameObject panelBuyBox;
    public GameObject panelBills;
    public GameObject panelTutorial;

    public UILabel dialogTitle;
    public UILabel dialogMessage;
    public UILabel dialogYes;
    public UILabel dialogNo;
    private int dialogYesAnchorLeft;
    private int dialogYesAnchorRight;

    public GUIWait guiWait;
    private Blur blurNGUI;
    private Blur blurNGUI3D;

    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject googlePlusButton;
    public UILabel facebookRw;
    public UILabel twitterRw;
    public UILabel googlePlusRw;

    public GameObject pedestal3D;
    public GameObject goButton;
    public GameObject pauseButton;
    public GameObject freeBoxButton;

    public UILabel coinsLabel;
    public UILabel billsLabel;
    public UILabel impulseLabel;
    public UILabel shieldLabel;
    public UILabel fullMultiplyLabel;
    public UILabel carPriceLabel;
    public UILabel skinPriceLabel;
    public UILabel nitroCostLabel;
    public UILabel magnetCostLabel;
    public UILabel multScoreCostLabel;
    public UILabel pointsLabel;
    public UILabel rewardLabel;
    public UILabel saveMeCountDownLabel;
    public UILabel scoreLabel;
    public UILabel[] missionLabels;

    public GUIGrid carGrid;
    public GUIGrid skinGrid;

    void Awake()
    {
        instance = this;

        // The scene's two-button layout is kept so OpenPanelDialog can restore it after a
        // single-button dialog.
        dialogYesAnchorLeft = dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute;
        // Both anchors are read from the yes button's parent, so that parent must carry a UISprite
        // when Awake runs.
        dialogYesAnchorRight = dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute;

        // The blur effects are taken from the GUI cameras referenced by guiWait, which must be
        // assigned in the scene.
        blurNGUI = guiWait.cameraGUI.GetComponent<Blur>();
        blurNGUI3D = guiWait.cameraGUI3D.GetComponent<Blur>();
    }

    void Start()
    {
        // Labels start from the saved totals. Each Set method below only writes text, so later
        // changes to the saved values show only when a caller sets the label again.
        SetTotalCoins(GameData.LoadCoin());
        SetTotalBills(GameData.LoadBill());
        SetImpulseAmount(GameData.LoadImpulses());
        SetShieldAmount(GameData.LoadShields());
        SetFullMultiplyAmount(GameData.LoadFullMultiplys());
        UpdateMissions();
        ShowFreeBoxBtt();

        OpenPanelNews();
    }

    public bool IsPanelPause()
    {
        // activeInHierarchy is false when the panel or any parent is inactive, so a panel under a
        // hidden parent reads as closed even if its own flag is set.
        return panelPause.activeInHierarchy;
    }

    public bool IsPanelSaveMe()
    {
        return panelSaveMe.activeInHierarchy;
    }

    public bool IsPanelPlay()
    {
        return panelPlay.activeInHierarchy;
    }

    public bool IsPanelInfoRecord()
    {
        return panelInfoRecord.activeInHierarchy;
    }

    public bool IsPanelReward()
    {
        return panelReward.activeInHierarchy;
    }

    public bool IsPanelScore()
    {
        return panelScore.activeInHierarchy;
    }

    public bool IsPanelCar()
    {
        return panelCar.activeInHierarchy;
    }

    public bool IsPanelSkin()
    {
        return panelSkin.activeInHierarchy;
    }

    public bool IsPanelUpgrades()
    {
        return panelUpgrades.activeInHierarchy;
    }

    public bool IsPanelCoins()
    {
        return panelCoins.activeInHierarchy;
    }

    public bool IsPanelOptions()
    {
        return panelOptions.activeInHierarchy;
    }

    public bool IsPanelMissionGP()
    {
        return panelMissionGP.activeInHierarchy;
    }

    public bool IsPanelMissionDaily()
    {
        return panelMissionDaily.activeInHierarchy;
    }

    public bool IsPanelMissionCollect()
    {
        return panelMissionCollect.activeInHierarchy;
    }

    public bool IsPanelInfoMission()
    {
        return panelInfoMission.activeInHierarchy;
    }

    public bool IsPanelConsumibles()
    {
        return panelConsumibles.activeInHierarchy;
    }

    public bool IsPanelBuyConsum()
    {
        return panelBuyConsum.activeInHierarchy;
    }

    public bool IsPanelBuyBoxInfo()
    {
        return panelBuyBoxInfo.activeInHierarchy;
    }

    public bool IsPanelBuyBox()
    {
        return panelBuyBox.activeInHierarchy;
    }

    public bool IsPanelBills()
    {
        return panelBills.activeInHierarchy;
    }

    public bool IsPanelIni()
    {
        return panelIni.activeInHierarchy;
    }

    public void OpenPanelIni()
    {
        // Every panel except the dialog and record-info panels is closed before the start panel
        // opens, so those two keep whatever state they had.
        panelScore.SetActive(false);
        panelReward.SetActive(false);
        panelCar.SetActive(false);
        panelSkin.SetActive(false);
        panelUpgrades.SetActive(false);
        panelCoins.SetActive(false);
        panelBills.SetActive(false);
        panelOptions.SetActive(false);
        panelMissionGP.SetActive(false);
        panelMissionDaily.SetActive(false);
        panelMissionCollect.SetActive(false);
        panelInfoMission.SetActive(false);
        panelConsumibles.SetActive(false);
        panelBuyConsum.SetActive(false);
        panelBuyBoxInfo.SetActive(false);
        panelBuyBox.SetActive(false);
        panelNews.SetActive(false);
        panelSaveMe.SetActive(false);
        panelPause.SetActive(false);
        panelPlay.SetActive(false);
        panelTutorial.SetActive(false);

        panelIni.SetActive(true);
        // The free box is checked again each time the start screen returns, so a reset period that
        // ended during a run is applied here.
        ShowFreeBoxBtt();
    }

    public void DisableTutorial()
    {
        panelTutorial.SetActive(false);
        // The value is saved and flushed at once, so Play, which checks LoadTutorialDone, skips
        // the tutorial from the next run on.
        GameData.SaveTutorialDone(true);
        GameData.SaveToDisk();
    }

    public void EnableGo()
    {
        goButton.SetActive(true);
    }

    public void EnablePauseBtt()
    {
        pauseButton.SetActive(true);
    }

    public void SetTotalCoins(int coins)
    {
        coinsLabel.text = coins.ToString();
    }

    public void SetTotalBills(int bills)
    {
        billsLabel.text = bills.ToString();
    }

    public void SetImpulseAmount(int amount)
    {
        impulseLabel.text = amount.ToString();
    }

    public void SetShieldAmount(int amount)
    {
        shieldLabel.text = amount.ToString();
    }

    public void SetFullMultiplyAmount(int amount)
    {
        fullMultiplyLabel.text = amount.ToString();
    }

    public void ShowCarPrices()
    {
        // The grid's focused index picks the vehicle, and prices are reloaded before the label is
        // written.
        ShopCharacter.CharacterData car = ShopCharacter.Instance.players[carGrid.GetFocusedElement()];
        ShopCharacter.Instance.LoadVehiclePrices();
        ShowPrice(carPriceLabel, car.isUnLock, car.priceText);
    }

    public void ShowSkinPrices()
    {
        ShopCharacter.SkinData skin = ShopCharacter.Instance.skins[skinGrid.GetFocusedElement()];
        ShopCharacter.Instance.LoadCharacterPrices();
        ShowPrice(skinPriceLabel, skin.isUnLock, skin.priceText);
    }

    private void ShowPrice(UILabel label, bool unlocked, string priceText)
    {
        // An unlocked item shows ShopCharacter.textPurchased instead of a price.
        label.text = unlocked ? ShopCharacter.textPurchased : priceText;
    }

    public void SetUpgradeItemsCost()
    {
        ShopCharacter shop = ShopCharacter.Instance;
        // Costs follow the selected car's own levels, so switching cars needs another call to
        // refresh them.
        ShopCharacter.CharacterData car = shop.players[shop.GetSelectedCar()];
        ShowUpgradeCost(nitroCostLabel, shop.nitroLevels, car.nitroLevel);
        ShowUpgradeCost(magnetCostLabel, shop.magnetLevels, car.magnetLevel);
        ShowUpgradeCost(multScoreCostLabel, shop.multScoreLevels, car.multScoreLevel);
    }

    // A level equal to the table length means every upgrade is bought.
    private void ShowUpgradeCost(UILabel label, ShopCharacter.ItemData[] levels, int level)
    {
        // Example: with three levels and level 1 the label shows levels[1].price; at level 3 it
        // shows the purchased text, which also keeps the index in range.
        label.text = level >= levels.Length ? ShopCharacter.textPurchased : levels[level].price.ToString();
    }

    public void UpdateMissions()
    {
        // first is the group's starting index into Missions.missions. Example: first 6 and
        // missionsPerGroup 3 fill labels 0, 1 and 2 from missions 6, 7 and 8. missionLabels needs
        // at least missionsPerGroup entries.
        int first = Missions.instance.GetFirstMissionInGroup();
        for (int k = 0; k < Missions.instance.missionsPerGroup; k++)
        {
            int index = first + k;
            // A completed mission shows the same purchased text as bought items, in place of its
            // key and amount.
            if (GameData.LoadMissionDone(index))
            {
                missionLabels[k].text = ShopCharacter.textPurchased;
            }
            else
            {
                missionLabels[k].text = Missions.instance.missions[index].key + " " + Missions.instance.missions[index].amount;
            }
        }
    }

    public void UpdateInfoMissions(bool show)
    {
        // Labels are refreshed whether the panel opens or closes.
        panelInfoMission.SetActive(show);
        UpdateMissions();
    }

    public void TextAdd(string text, bool flag)
    {
        pointsLabel.text = text;
    }

    public void OpenPanelReward(RewardType type)
    {
        // Only a box reward fills the label; for other types the panel opens showing whatever text
        // the label already held.
        panelReward.SetActive(true);
        if (type == RewardType.Box)
        {
            // UseBox is called each time this method runs with a Box type, so each opening asks
            // ShopCharacter for a fresh result.
            ShopCharacter.BoxItemInfo reward = ShopCharacter.Instance.UseBox();
            // For a vehicle or a skin the amount is the unlocked index, so its name is shown.
            if (reward.item == ShopCharacter.BoxItem.Car)
            {
                rewardLabel.text = reward.item + " " + ShopCharacter.Instance.players[reward.amount].name;
            }
            else if (reward.item == ShopCharacter.BoxItem.Skin)
            {
                rewardLabel.text = reward.item + " " + ShopCharacter.Instance.skins[reward.amount].name;
            }
            else
            {
                // Any other box item shows its enum name followed by the amount as a number.
                rewardLabel.text = reward.item + " " + reward.amount;
            }
        }
    }

    // The daily count restarts once the reset period is over; the button shows only while a box is available.
    private void ShowFreeBoxBtt()
    {
        if (ShopCharacter.Instance.IsFreeBoxResetTime())
        {
            ShopCharacter.Instance.ResetFreeBox();
        }
        // This check must follow the reset above so that a count cleared by ResetFreeBox is
        // already in effect.
        freeBoxButton.SetActive(ShopCharacter.Instance.IsFreeBoxAvailable());
    }

    public void DisableFreeBoxBtt()
    {
        // Only the button is hidden and the saved count is not touched; ShowFreeBoxBtt decides
        // visibility again the next time it runs.
        freeBoxButton.SetActive(false);
    }
}
