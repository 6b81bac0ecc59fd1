/*
 * These tests cover store packs. Buy marks an id paid in Services.Store, sends the purchase
 * through the bridge and returns the shop's pack for that id. The tests check what a pack grants,
 * that unlocks already owned skip the starter grant and that consumable packs grant each time.
 * They also check that only the unlocks of owned packs are reapplied at start and that refunds
 * keep what was owned by other means.
 */
using Purchases;
using UnityEngine;
using Xunit;

public class PackTests : SceneTest
{
    private static ShopCharacter Shop { get { return ShopCharacter.Instance; } }

    private static Pack Buy(string id)
    {
        Services.Store.MarkPaid(id);
        AlleTro.Bridge.buyProduct(id);
        return Shop.GetPackWithId(id);
    }

    [Fact]
    public void StarterPackBoughtInTheStoreGrantsEverythingOnce()
    {
        Scene.Load();
        // The starter pack unlocks car and skin 3 and gives three each of impulses, shields and
        // multiplies, 5000 coins and a bill of 50, while leaving car 0 selected. After a restore,
        // buying again grants nothing more: coins stay at 5000 and impulses at 3.
        Pack pack = Buy(Scene.StarterPackId);
        Assert.True(Shop.IsPlayerUnlocked(3));
        Assert.True(Shop.IsSkinUnlocked(3));
        Assert.Equal(0, Shop.GetSelectedCar());
        Assert.Equal(3, GameData.LoadImpulses());
        Assert.Equal(3, GameData.LoadShields());
        Assert.Equal(3, GameData.LoadFullMultiplys());
        Assert.Equal("5000", GUIController.instance.coinsLabel.text);
        Assert.Equal(50, GameData.LoadBill());
        Assert.True(Shop.IsStarterPackUnlocked());
        Assert.False(Shop.buying);

        pack.OnPackRestored();
        Buy(Scene.StarterPackId);
        Assert.Equal(5000, GameData.LoadCoin());
        Assert.Equal(3, GameData.LoadImpulses());
    }

    [Fact]
    public void OwnedUnlocksSkipTheGrantButConsumablePacksAlwaysGrant()
    {
        PlayerPrefs.SetInt("UnlockCar3", 1);
        PlayerPrefs.SetInt("UnlockSkin3", 1);
        Scene.Load();
        // With car 3 and skin 3 already unlocked, the starter pack gives no coins or items but is
        // still recorded as owned. Two packitems buys give 10 shields, 5 each.
        Buy(Scene.StarterPackId);
        Assert.Equal(0, GameData.LoadCoin());
        Assert.Equal(0, GameData.LoadImpulses());
        Assert.True(GameData.IsPackUnlocked("PackStarter"));

        Buy(Scene.Prefix + "packitems");
        Buy(Scene.Prefix + "packitems");
        Assert.Equal(10, GameData.LoadShields());
    }

    [Fact]
    public void AtStartOnlyTheUnlocksOfOwnedPacksAreReapplied()
    {
        // With the pack flags set, every car and skin is unlocked at load. No coins or items are
        // given and the selection does not change, and UnlockCar3 is not written, so the unlocks
        // are reapplied without being saved per car.
        PlayerPrefs.SetInt("PackUnlockedPackStarter", 1);
        PlayerPrefs.SetInt("PackUnlockedPackAll", 1);
        Scene.Load();
        Assert.True(Shop.AllPlayersUnlocked());
        Assert.True(Shop.AllSkinsUnlocked());
        Assert.Equal(0, GameData.LoadCoin());
        Assert.Equal(0, GameData.LoadImpulses());
        Assert.Equal(0, Shop.GetSelectedCar());
        Assert.False(GameData.LoadUnlockCar(3));
    }

    [Fact]
    public void RefundKeepsWhatWasOwnedByOtherMeans()
    {
        Scene.Load();
        Services.Store.MarkPaid(Scene.Prefix + "car04");
        // Car 3 is bought on its own before the starter pack, so the refund keeps that car but
        // removes skin 3 and the pack flag, and the 5000 coins stay. With cars 1 and 3 owned apart
        // from it, refunding the all pack keeps cars 0, 1 and 3 and removes car 2 and skin 2.
        Shop.BuyCar(3);
        Buy(Scene.StarterPackId);
        Pack starter = Shop.GetPackWithId(Scene.StarterPackId);
        starter.OnRefund();
        Assert.True(Shop.IsPlayerUnlocked(3));
        Assert.False(Shop.IsSkinUnlocked(3));
        Assert.False(GameData.IsPackUnlocked("PackStarter"));
        Assert.Equal(5000, GameData.LoadCoin());

        Shop.BuyCar(1);
        Pack all = Buy(Scene.Prefix + "packall");
        Assert.True(Shop.AllPlayersUnlocked());
        all.OnRefund();
        Assert.True(Shop.IsPlayerUnlocked(0));
        Assert.True(Shop.IsPlayerUnlocked(1));
        Assert.False(Shop.IsPlayerUnlocked(2));
        Assert.True(Shop.IsPlayerUnlocked(3));
        Assert.False(Shop.IsSkinUnlocked(2));
    }
}
