/*
 * These tests cover the timed starter-pack offer on the Ini panel. The helpers find the offer
 * object, its banner, pop-up and OfferTimer label. They also read the bridge's current Unix
 * seconds, play a race and return home, or reopen home by toggling the Ini panel. Records, races
 * and offer time are seeded through GameData and PlayerPrefs before Scene.Load.
 */
using UnityEngine;
using Xunit;

public class OfferTests : SceneTest
{
    private static GameObject Banner { get { return Offer.GetComponentsInChildren<ShopBannerController>(true)[0].gameObject; } }
    private static GameObject PopUp { get { return Banner.GetComponent<ShopBannerController>().popUp; } }
    private static UILabel Timer
    {
        get { return System.Array.Find(Offer.GetComponentsInChildren<UILabel>(true), l => l.name == "OfferTimer"); }
    }

    private static GameObject Offer
    {
        get { return GUIController.instance.panelIni.GetComponentsInChildren<TimerOfferController>(true)[0].gameObject; }
    }

    private static int Now()
    {
        // The seconds are truncated to an int to compare with the OfferTime preference, which is
        // stored as an int.
        return (int)AlleTro.Bridge.secondsFromUnixStartUntillNow();
    }

    private static void Race()
    {
        GameController.Instance.Play();
        GUIController.instance.OpenPanelIni();
    }

    private static void ReopenHome()
    {
        // Switching the panel off and on re-runs whatever reacts to the panel being shown, without
        // a race in between.
        GUIController.instance.panelIni.SetActive(false);
        GUIController.instance.panelIni.SetActive(true);
    }

    /// <summary>
    /// A finished race with distance 100 raises RecordsDone from 1 to 2. That stores OfferTime as
    /// now, resets Races to 0 and shows the banner and pop-up. After one frame the label reads 48
    /// hours, or one second less.
    /// </summary>
    [Fact]
    public void SecondRecordStartsTheOfferClock()
    {
        GameData.RecordsDone = 1;
        PlayerPrefs.SetInt("TutorialDone", 1);
        Scene.Load();
        Assert.Equal(-1, PlayerPrefs.GetInt("OfferTime", -1));
        Assert.False(Banner.activeSelf);
        Assert.False(Timer.gameObject.activeSelf);

        GameController.Instance.Play();
        GameAttribute.Instance.distance = 100;
        GameAttribute.Instance.life = 0;
        EngineHost.Run(6);
        GUIController.instance.OpenPanelIni();
        Assert.Equal(2, GameData.RecordsDone);
        Assert.True(Now() - PlayerPrefs.GetInt("OfferTime", -1) <= 1);
        Assert.Equal(0, PlayerPrefs.GetInt("Races"));
        Assert.True(Banner.activeSelf);
        Assert.True(PopUp.activeSelf);
        EngineHost.Step(1f / 30f);
        Assert.Contains(Timer.text, new[] { "48:00:00", "47:59:59" });
    }

    [Fact]
    public void LabelCountsDownAndThePopUpShowsOnceEveryThirdRace()
    {
        GameData.RecordsDone = 2;
        PlayerPrefs.SetInt("TutorialDone", 1);
        PlayerPrefs.SetInt("Races", 1);
        // OfferTime 48 hours minus 5000 s ago leaves 5000 s, which is 1:23:20. Starting from Races
        // 1, the pop-up stays hidden after the first race home and appears after the second.
        // Reopening home does not bring it back, and it returns only on the third race after that.
        PlayerPrefs.SetInt("OfferTime", Now() - 48 * 3600 + 5000);
        Scene.Load();
        Assert.Contains(Timer.text, new[] { "01:23:20", "01:23:19" });
        Assert.False(PopUp.activeSelf);
        Race();
        Assert.False(PopUp.activeSelf);
        Race();
        Assert.True(PopUp.activeSelf);
        PopUp.SetActive(false);
        ReopenHome();
        Assert.False(PopUp.activeSelf);
        Race();
        Race();
        Assert.False(PopUp.activeSelf);
        Race();
        Assert.True(PopUp.activeSelf);
    }

    [Fact]
    public void OwnedStarterPackOrExpiryHidesTheOffer()
    {
        // An owned starter pack hides the offer. A refund shows the banner and timer again. An
        // OfferTime more than 48 hours old hides the timer on the next frame and the banner on the
        // next reopen.
        GameData.RecordsDone = 2;
        PlayerPrefs.SetInt("PackUnlockedPackStarter", 1);
        PlayerPrefs.SetInt("OfferTime", Now());
        Scene.Load();
        Assert.False(Banner.activeSelf);
        Assert.False(Timer.gameObject.activeSelf);
        Assert.False(PopUp.activeSelf);

        ShopCharacter.Instance.GetPackWithId(Scene.StarterPackId).OnRefund();
        ReopenHome();
        Assert.True(Banner.activeSelf);
        Assert.True(Timer.gameObject.activeSelf);

        PlayerPrefs.SetInt("OfferTime", Now() - 48 * 3600 - 10);
        EngineHost.Step(1f / 30f);
        Assert.False(Timer.gameObject.activeSelf);
        ReopenHome();
        Assert.False(Banner.activeSelf);
    }
}
