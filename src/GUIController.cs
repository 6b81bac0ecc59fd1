/*
 * Opens and closes the news, dialog and wait panels, switches the blur behind them, hands out the
 * social buttons and reward labels keyed by network, and names whichever panel is showing. Panels
 * are GameObjects toggled with SetActive. Their Is... checks read activeInHierarchy, so a panel
 * counts as showing only while its parents are active too. Opening a panel turns blur on and
 * closing it turns blur off, so opens and closes are meant to come in pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public partial class GUIController : MonoBehaviour
{
    /// <summary>
    /// Each kind of reward has a fixed integer value, so the numbers stay the same if the members
    /// are reordered.
    /// </summary>
    public enum RewardType
    {
        Box = 0,
        Collect = 1,
        DailyMission = 2
    }

    public void OpenPanelNews()
    {
        // News is shown only when FirstTimeNewVersion reports a new version, and the update is
        // recorded before the panel opens.
        if (AppEventHandler.FirstTimeNewVersion())
        {
            AppEventHandler.UpdateToNewVersion();

            panelNews.SetActive(true);
            EnableBlur();
            AlleTro.Bridge.logScreenGoogleAnalytics("News");
        }
        else if (GameData.LoadBundleVersion() == string.Empty)
        {
            // With no stored bundle version, the version is recorded without showing any news.
            AppEventHandler.UpdateToNewVersion();
        }
    }

    public void ClosePanelNews()
    {
        // Closing the news hands control to the home panel and then to the ad that follows the
        // news.
        DisableBlur();
        OpenPanelIni();
        AppEventHandler.Instance.ShowAdAfterNews();
    }

    public bool IsPanelNews()
    {
        return panelNews.activeInHierarchy;
    }

    public void OpenPanelDialog(string title, string message, string yes, string no)
    {
        panelDialog.SetActive(true);
        dialogTitle.text = title;
        dialogMessage.text = message;
        dialogYes.text = yes;
        dialogNo.text = no;
        // An empty 'no' caption makes a one-button dialog: the No button is hidden and the Yes
        // button's anchors mirror each other, e.g. with dialogYesAnchorRight 120 the left offset
        // becomes -121 and the right 120.
        if (no == string.Empty)
        {
            dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute = -dialogYesAnchorRight - 1;
            dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute = dialogYesAnchorRight;
            dialogNo.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // The two-button layout restores the stored left anchor so Yes sits beside No.
            dialogYes.parent.GetComponent<UISprite>().leftAnchor.absolute = dialogYesAnchorLeft;
            dialogYes.parent.GetComponent<UISprite>().rightAnchor.absolute = dialogYesAnchorRight;
            dialogNo.transform.parent.gameObject.SetActive(true);
        }

        EnableBlur();
    }

    public void ClosePanelDialog()
    {
        panelDialog.SetActive(false);
        DisableBlur();
    }

    public bool IsPanelDialog()
    {
        return panelDialog.activeInHierarchy;
    }

    public void OpenPanelWait()
    {
        guiWait.OpenPanelWait();
    }

    public void ClosePanelWait()
    {
        guiWait.ClosePanelWait();
    }

    public bool IsPanelWait()
    {
        return guiWait.IsPanelWait();
    }

    public void EnableBlur()
    {
        blurNGUI.enabled = true;
    }

    /// <summary>
    /// Turns off both the 2D and the 3D GUI blur; EnableBlur switches on only the 2D one.
    /// </summary>
    public void DisableBlur()
    {
        blurNGUI.enabled = false;
        blurNGUI3D.enabled = false;
    }

    public bool IsBlurEnabled()
    {
        return blurNGUI.enabled;
    }

    public Dictionary<string, GameObject> GetSocialButtons()
    {
        // Builds a new dictionary on each call, with the same three keys as GetSocialRewardLabels
        // so the two can be matched by network.
        Dictionary<string, GameObject> list = new Dictionary<string, GameObject>();
        list.Add("Facebook", facebookButton);
        list.Add("Twitter", twitterButton);
        list.Add("GooglePlus", googlePlusButton);

        return list;
    }

    public Dictionary<string, UILabel> GetSocialRewardLabels()
    {
        Dictionary<string, UILabel> list = new Dictionary<string, UILabel>();
        list.Add("Facebook", facebookRw);
        list.Add("Twitter", twitterRw);
        list.Add("GooglePlus", googlePlusRw);

        return list;
    }

    /// <summary>
    /// Checks panels in a fixed order and returns the first active one, so overlays such as news,
    /// pause and dialogs win over the screens beneath them, and HomeScreen is reported only when
    /// nothing else matches. A new panel must be inserted at the right point in this chain.
    /// </summary>
    public string GetActivePanelName()
    {
        if (IsPanelNews())
        {
            return "News";
        }
        if (IsPanelPause())
        {
            return "Pause";
        }
        if (IsPanelSaveMe())
        {
            return "SaveMe";
        }
        if (IsPanelDialog())
        {
            // The generic dialog is always reported as BuyDialog.
            return "BuyDialog";
        }
        if (IsPanelWait())
        {
            return "Waiting";
        }
        if (IsPanelPlay())
        {
            return "Gameplay";
        }
        if (IsPanelInfoRecord())
        {
            return "NewRecord";
        }
        if (IsPanelReward())
        {
            return "Reward";
        }
        if (IsPanelScore())
        {
            return "Score";
        }
        if (IsPanelCar())
        {
            return "PlayerCars";
        }
        if (IsPanelSkin())
        {
            return "PlayerSkins";
        }
        if (IsPanelUpgrades())
        {
            return "PlayerUpgrades";
        }
        if (IsPanelCoins())
        {
            return "ShopCoinsPacks";
        }
        if (IsPanelOptions())
        {
            return "Options";
        }
        if (IsPanelMissionGP())
        {
            return "ScoreMultiplierMissions";
        }
        if (IsPanelMissionDaily())
        {
            return "DailyMission";
        }
        if (IsPanelMissionCollect())
        {
            return "WeeklyMissions";
        }
        if (IsPanelInfoMission())
        {
            return "MissionComplete";
        }
        if (IsPanelConsumibles())
        {
            return "GameplayConsumables";
        }
        if (IsPanelBuyConsum())
        {
            return "ShopConsumables";
        }
        if (IsPanelBuyBoxInfo())
        {
            return "BoxInfoRewards";
        }
        if (IsPanelBuyBox())
        {
            return "ShopBox";
        }
        if (IsPanelBills())
        {
            return "ShopBillsPacks";
        }
        if (IsPanelIni())
        {
            return "HomeScreen";
        }

        return "Unknown";
    }

    /// <summary>
    /// After the tutorial, its UI is turned off and the go and pause buttons are enabled.
    /// </summary>
    public void OnTutorialFinished()
    {
        DisableTutorial();
        EnableGo();
        EnablePauseBtt();
    }
}
