/*
 * Tests the shop through ShopCharacter, GUIController, GameData and the store service. They cover
 * restoring saved purchases, buying with coins and bucks, real-money products that
 * Services.Store.MarkPaid marks as paid, upgrade and consumable caps, boxes, free-box timing,
 * rewarded ads, refunds, price labels and mission skips. State is seeded through PlayerPrefs
 * before Scene.Load, then read back through GameData and label texts. StartRace starts a run for
 * the tests that need one in progress.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
    private static ShopCharacter Shop { get { return ShopCharacter.Instance; } }
    private static GUIController Gui { get { return GUIController.instance; } }

    private static void StartRace(float life)
    {
        // Marks the tutorial as done before loading so Play starts a normal run. The single step
        // afterwards lets the new life value be seen.
        PlayerPrefs.SetInt("TutorialDone", 1);
        Scene.Load();
        GameController.Instance.Play();
        GameAttribute.Instance.life = life;
        EngineHost.Step(1f / 30f);
    }

    [Fact]
    public void SavedShopIsRestoredAndACoinVehicleIsBoughtAndSelected()
    {
        PlayerPrefs.SetInt("Coin", 300);
        PlayerPrefs.SetInt("UnlockSkin2", 1);
        PlayerPrefs.SetInt("SelectSkin", 2);
        PlayerPrefs.SetInt("Impulses", 4);
        PlayerPrefs.SetInt("NoAds", 1);
        Scene.Load();
        Assert.Equal("300", Gui.coinsLabel.text);
        Assert.Equal("4", Gui.impulseLabel.text);
        Assert.True(GameController.Instance.noAds);
        // The selected skin index 2 is applied as the Skin03 texture.
        Assert.Equal("Skin03", Shop.skinsMaterial.mainTexture.name);
        Assert.True(Shop.IsSkinUnlocked(2));
        Assert.False(Shop.IsPlayerUnlocked(1));

        // Car 1 costs 200 coins (300 down to 100). Buying it unlocks it, selects it, and shows
        // only its model.
        Shop.BuyCar(1);
        Assert.Equal("100", Gui.coinsLabel.text);
        Assert.True(GameData.LoadUnlockCar(1));
        Assert.Equal(1, GameData.LoadSelectPlayer());
        Assert.True(Shop.players[1].player.activeSelf);
        Assert.False(Shop.players[0].player.activeSelf);
    }

    [Fact]
    public void ShortOfCurrencyTheStoreIsLoadedThenTheFirstCoveringPackIsOffered()
    {
        PlayerPrefs.SetInt("Bill", 5);
        Scene.Load();
        // On the first try the store has not loaded: the dialog shows only its Yes button, and Yes
        // closes the dialog.
        Shop.BuyCar(2);
        Assert.Equal("Store not available", Gui.dialogTitle.text);
        Assert.False(Gui.dialogNo.transform.parent.gameObject.activeSelf);
        GUICallbacks.instance.OnClickDialogYes();
        Assert.False(Gui.IsPanelDialog());

        Shop.BuyCar(2);
        // Once the store is loaded, the shortfall is 15 (so car 2 costs 20 bucks against 5 owned)
        // and the first pack covering it is offered.
        Assert.Equal("You need 15 more bucks. Buy a pack of 50 bucks for $2.99?", Gui.dialogMessage.text);
        Assert.True(Gui.dialogNo.transform.parent.gameObject.activeSelf);
        Services.Store.MarkPaid(Scene.Prefix + "bucks2");
        // Choosing No buys nothing even though the pack is marked paid. Choosing Yes adds the 50
        // bucks (5 to 55) but does not go on to buy the car.
        GUICallbacks.instance.OnClickDialogNo();
        Assert.Equal(5, GameData.LoadBill());
        Shop.BuyCar(2);
        GUICallbacks.instance.OnClickDialogYes();
        Assert.Equal("55", Gui.billsLabel.text);
        Assert.False(Shop.IsPlayerUnlocked(2));
        Assert.False(Shop.buying);
    }

    [Fact]
    public void RealMoneyProductsAreGrantedOnlyWhenPaid()
    {
        Scene.Load();
        // Unpaid real-money products are granted nothing: no unlock, no selection, and the shop
        // does not stay in its buying state.
        Shop.BuyCar(3);
        Shop.BuySkin(3);
        Assert.False(Shop.buying);
        Assert.False(Shop.IsPlayerUnlocked(3));
        Assert.False(Shop.IsSkinUnlocked(3));
        Assert.Equal(0, Shop.GetSelectedCar());

        Services.Store.MarkPaid(Scene.Prefix + "car04");
        Shop.BuyCar(3);
        Assert.True(GameData.LoadUnlockCar(3));
        Assert.Equal(3, Shop.GetSelectedCar());
        Services.Store.MarkPaid(Scene.Prefix + "coins2");
        // A paid coin product bought through the bridge callback grants 5000 coins.
        AlleTro.Bridge.buyProduct(Scene.Prefix + "coins2");
        Assert.Equal(5000, GameData.LoadCoin());
    }

    [Fact]
    public void UpgradesStopAtTheTopLevel()
    {
        PlayerPrefs.SetInt("Coin", 2000);
        Scene.Load();
        Gui.SetUpgradeItemsCost();
        // Nitro costs 100, then 250, then 600, since 2000 minus 100, 250 and 600 leaves the
        // asserted 1050. After level 3 the label shows textPurchased, and a further upgrade
        // returns false without opening a dialog.
        Assert.Equal("100", Gui.nitroCostLabel.text);
        Assert.True(Shop.UpgradeNitro());
        Assert.Equal("250", Gui.nitroCostLabel.text);
        Assert.True(Shop.UpgradeNitro());
        Assert.True(Shop.UpgradeNitro());
        Assert.Equal(ShopCharacter.textPurchased, Gui.nitroCostLabel.text);
        Assert.False(Shop.UpgradeNitro());
        Assert.Equal(1050, GameData.LoadCoin());
        Assert.Equal(3, GameData.LoadNitroLevel(0));
        Assert.False(Gui.IsPanelDialog());
    }

    [Fact]
    public void ConsumablesStopAtTheMaximumAndUsingOneSpendsItAndCountsItsMission()
    {
        PlayerPrefs.SetInt("Coin", 1000);
        PlayerPrefs.SetInt("Impulses", 9);
        PlayerPrefs.SetInt("Shields", 1);
        StartRace(1);
        // Impulses stop at 10: one buy for 100 coins brings 9 to 10, and the next buy returns
        // false without opening a dialog.
        Assert.True(Shop.BuyImpulse());
        Assert.False(Shop.BuyImpulse());
        Assert.Equal(900, GameData.LoadCoin());
        Assert.Equal(10, GameData.LoadImpulses());
        Assert.False(Gui.IsPanelDialog());

        // Using an impulse spends one, completes mission 0 and gives the player a positive
        // timeImpulse.
        Shop.StartCoroutine(Shop.UseImpulse());
        Assert.Equal("9", Gui.impulseLabel.text);
        Assert.True(GameData.LoadMissionDone(0));
        Assert.True(GameController.Instance.GetPlayerController().timeImpulse > 0);

        GameAttribute.Instance.Pause();
        // A shield used while paused waits: after a second of pause it is still unspent. It is
        // consumed on the first step after Resume, completing mission 1 and setting ageless.
        Shop.StartCoroutine(Shop.UseShield());
        EngineHost.Run(1);
        Assert.Equal(1, GameData.LoadShields());
        GameAttribute.Instance.Resume();
        EngineHost.Step(1f / 30f);
        Assert.Equal(0, GameData.LoadShields());
        Assert.True(GameData.LoadMissionDone(1));
        Assert.True(GameAttribute.Instance.ageless);
    }

    [Fact]
    public void BoxIsPaidCountsItsMissionAndNeverGivesACappedItem()
    {
        PlayerPrefs.SetInt("Coin", 600);
        PlayerPrefs.SetInt("MissionGroup", 1);
        foreach (string item in new[] { "Impulses", "Shields", "FullMultiplys" })
        {
            PlayerPrefs.SetInt(item, 10);
        }
        Scene.Load();
        // The box costs 500 (600 down to 100). With mission group 1, opening its reward completes
        // mission 4 and counts one magic box.
        Assert.True(Shop.BuyBox());
        Assert.Equal(100, GameData.LoadCoin());
        Gui.OpenPanelReward(GUIController.RewardType.Box);
        Assert.True(GameData.LoadMissionDone(4));
        Assert.Equal(1, GameData.LoadTotalMagicBoxes());
        // With all three items at 10, a hundred boxes never raise any of them.
        for (int i = 0; i < 100; i++)
        {
            Shop.UseBox();
        }
        Assert.Equal(10, GameData.LoadImpulses());
        Assert.Equal(10, GameData.LoadShields());
        Assert.Equal(10, GameData.LoadFullMultiplys());
    }

    [Fact]
    public void FreeBoxIsCountedAndWaitsItsPeriodUpToTheDailyMaximum()
    {
        Scene.Load();
        Assert.True(Shop.IsFreeBoxAvailable());
        // Each free box counts toward the daily total, opens the reward panel and hides the
        // button.
        Shop.FreeBox();
        Assert.Equal(1, GameData.LoadFreeBoxCount());
        Assert.True(Gui.IsPanelReward());
        Assert.False(Gui.freeBoxButton.activeSelf);
        Assert.False(Shop.IsFreeBoxAvailable());
        // The wait between free boxes is 30 minutes: 29 minutes after use the box is still
        // unavailable, and 31 minutes after it is available. A count of 3 blocks it again.
        PlayerPrefs.SetString("FreeBoxUsedTime", DateTime.UtcNow.AddMinutes(-29).Ticks.ToString());
        Assert.False(Shop.IsFreeBoxAvailable());
        PlayerPrefs.SetString("FreeBoxUsedTime", DateTime.UtcNow.AddMinutes(-31).Ticks.ToString());
        Assert.True(Shop.IsFreeBoxAvailable());
        PlayerPrefs.SetInt("FreeBoxCount", 3);
        Assert.False(Shop.IsFreeBoxAvailable());

        Shop.ResetFreeBox();
        Assert.True(Shop.IsFreeBoxAvailable());
        // ResetFreeBox makes the box available again. The daily reset is due only after 24 hours;
        // 25 hours have passed here.
        Assert.False(Shop.IsFreeBoxResetTime());
        PlayerPrefs.SetString("FreeBoxResetTime", DateTime.UtcNow.AddHours(-25).Ticks.ToString());
        Assert.True(Shop.IsFreeBoxResetTime());
    }

    [Fact]
    public void HomePanelShowsFreeBoxOnlyWhenAvailableAfterResettingTheDailyCount()
    {
        PlayerPrefs.SetInt("FreeBoxCount", 3);
        Scene.Load();
        Assert.True(Gui.freeBoxButton.activeSelf);
        // On load the saved count of 3 is reset to 0, so the button is shown.
        Assert.Equal(0, GameData.LoadFreeBoxCount());
        Shop.FreeBox();
        Gui.OpenPanelIni();
        Assert.False(Gui.freeBoxButton.activeSelf);
        PlayerPrefs.SetString("FreeBoxUsedTime", DateTime.UtcNow.AddMinutes(-31).Ticks.ToString());
        PlayerPrefs.SetInt("FreeBoxCount", 3);
        Gui.OpenPanelIni();
        Assert.False(Gui.freeBoxButton.activeSelf);
        // A count of 3 keeps the button hidden even after the 30-minute wait. Once the reset time
        // is more than 24 hours old, opening the home panel shows it again.
        PlayerPrefs.SetString("FreeBoxResetTime", DateTime.UtcNow.AddHours(-25).Ticks.ToString());
        Gui.OpenPanelIni();
        Assert.True(Gui.freeBoxButton.activeSelf);
    }

    [Fact]
    public void RewardsAreGivenAtOnceOffMobileAndOnMobileWithoutAnAdOnlyExplained()
    {
        StartRace(0);
        // On Android with no ad ready, the rewards only show "No video available" and grant
        // nothing. The SaveMe panel stays open.
        EngineHost.SetPlatform(RuntimePlatform.Android);
        Shop.FreeCoins();
        Shop.FreeSaveMe();
        Assert.Equal("No video available", Gui.dialogTitle.text);
        Assert.Equal(0, GameData.LoadCoin());
        Assert.True(Gui.IsPanelSaveMe());
        GUICallbacks.instance.OnClickDialogYes();

        // Off mobile the rewards are granted at once: 250 coins, and a continue that sets life to
        // 1 and closes SaveMe.
        EngineHost.SetPlatform(RuntimePlatform.LinuxPlayer);
        Shop.FreeCoins();
        Shop.FreeSaveMe();
        Assert.Equal(250, GameData.LoadCoin());
        Assert.False(Gui.IsPanelSaveMe());
        Assert.Equal(1f, GameAttribute.Instance.life);
    }

    [Fact]
    public void BucksBoughtFromSaveMeReopenSaveMeAndPayIt()
    {
        StartRace(0);
        // With no bucks, continuing opens the bills panel. After 6 s the SaveMe panel is back.
        GUICallbacks.instance.OnClickGPSaveMe();
        Assert.True(Gui.IsPanelBills());
        EngineHost.Run(6);
        Assert.True(Gui.IsPanelSaveMe());
        Services.Store.MarkPaid(Scene.Prefix + "bucks1");
        // Buying bucks from SaveMe pays for the continue right away: 5 bucks remain, life becomes
        // 1, and the BuyingNutsFromSaveMe flag is cleared.
        AlleTro.Bridge.buyProduct(Scene.Prefix + "bucks1");
        EngineHost.Run(0.2f);
        Assert.Equal(5, GameData.LoadBill());
        Assert.False(Gui.IsPanelSaveMe());
        Assert.Equal(1f, GameAttribute.Instance.life);
        Assert.False(GameData.LoadBuyingNutsFromSaveMe());
    }

    [Fact]
    public void NoAdsAndCoinsx2AreSavedAndRefunded()
    {
        Scene.Load();
        Shop.BuyNoAds();
        Shop.BuyCoinsx2();
        Assert.True(GameData.LoadNoAds() && GameData.LoadCoinsx2());
        // Refunding NoAds clears both the saved flag and the live flag, and leaves coinsx2 in
        // place.
        Shop.RefundNoAds();
        Assert.False(GameController.Instance.noAds || GameData.LoadNoAds());
        Assert.True(GameController.Instance.coinsx2);
    }

    [Fact]
    public void PriceLabelsShowSoftAndStorePricesAndDoneWhenOwned()
    {
        Scene.Load();
        Gui.ShowCarPrices();
        // The selected car is owned, so its label shows textPurchased. The next price is read only
        // after a frame step lets the grid focus settle.
        Assert.Equal(ShopCharacter.textPurchased, Gui.carPriceLabel.text);
        Gui.panelCar.SetActive(true);
        Gui.panelSkin.SetActive(true);
        Gui.carGrid.FocusOn(1);
        EngineHost.Step(1f / 30f);
        Gui.ShowCarPrices();
        Assert.Equal("200", Gui.carPriceLabel.text);
        Gui.carGrid.FocusOn(3);
        EngineHost.Step(1f / 30f);
        Gui.ShowCarPrices();
        Assert.Equal("BUY", Gui.carPriceLabel.text);
        EngineHost.SetPlatform(RuntimePlatform.Android);
        // On Android the first refresh still shows "BUY", and the store price "$1.99" appears on
        // the next refresh.
        Gui.ShowCarPrices();
        Assert.Equal("BUY", Gui.carPriceLabel.text);
        Gui.ShowCarPrices();
        Assert.Equal("$1.99", Gui.carPriceLabel.text);
        Gui.skinGrid.FocusOn(3);
        EngineHost.Step(1f / 30f);
        Gui.ShowSkinPrices();
        Assert.Equal("$0.99", Gui.skinPriceLabel.text);
    }

    [Fact]
    public void SkippingAMissionPaysThePriceOfItsIndexInTheSavedGroup()
    {
        PlayerPrefs.SetInt("Coin", 500);
        PlayerPrefs.SetInt("MissionGroup", 1);
        Scene.Load();
        // In group 1, index 1 is mission 4 and costs 400 (500 down to 100). Its label shows
        // textPurchased. Index 2 (mission 5) is not affordable with 100, so it opens a dialog.
        Shop.BuyMission(1);
        Assert.Equal(100, GameData.LoadCoin());
        Assert.True(GameData.LoadMissionDone(4));
        Assert.Equal(ShopCharacter.textPurchased, Gui.missionLabels[1].text);
        Shop.BuyMission(2);
        Assert.False(GameData.LoadMissionDone(5));
        Assert.True(Gui.IsPanelDialog());
    }

    [Fact]
    public void MenuBlinksLightsAndSpringsTheCameraUntilTheRaceAnimation()
    {
        Scene.Load();
        Controller car = Shop.GetPlayer().GetComponent<Controller>();
        Transform cam = CameraFollow.instace.transform;
        float z = cam.position.z;
        // In the menu the camera moves toward lower z. The headlights are off at 1.5 s, on by 2.2
        // s, and off with the police lights on by 3.5 s.
        EngineHost.Run(1.5f);
        Assert.True(cam.position.z < z);
        Assert.False(car.headLights[0].activeSelf);
        Assert.False(car.policeLights[0].activeSelf);
        EngineHost.Run(0.7f);
        Assert.True(car.headLights[0].activeSelf);
        EngineHost.Run(1.3f);
        Assert.False(car.headLights[0].activeSelf);
        Assert.True(car.policeLights[0].activeSelf);

        PlayerPrefs.SetInt("TutorialDone", 1);
        // Play starts the intro animation instead of the run: the camera plays "Ini", the bank
        // doors open, and the pilot and police lights are hidden. EndAnimation stops the camera
        // animation.
        GameController.Instance.Play();
        Assert.True(Shop.IsAnimation());
        Assert.True(cam.GetComponent<Animation>().IsPlaying("Ini"));
        Assert.True(Shop.bankDoors[0].isPlaying);
        Assert.False(car.pilot.activeSelf);
        Assert.False(car.policeLights[0].activeSelf);
        EngineHost.Run(4);
        Assert.False(car.policeLights[0].activeSelf);
        Shop.EndAnimation();
        Assert.False(Shop.IsAnimation());
        Assert.False(cam.GetComponent<Animation>().isPlaying);
    }
}
