using UnityEngine;

/// <summary>
/// Application-wide services: version checks, ads, product ids and the answers of the billing store.
/// </summary>
public class AppEventHandler : MonoBehaviour
{
    public static AppEventHandler Instance { get; private set; }

    public static string bundleId
    {
        get
        {
            return Application.identifier;
        }
    }

    public static string bundleVersion
    {
        get
        {
            return AMMSettings.VERSION_NUMBER;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    // Nothing else creates the analytics user.
    void Start()
    {
        User.Generate();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            User.Generate().SaveIdIfNeeded();
        }
    }

    // A first install has no saved version, so it is not a new version.
    public static bool FirstTimeNewVersion()
    {
        string savedVersion = GameData.LoadBundleVersion();
        return savedVersion != string.Empty && savedVersion != bundleVersion;
    }

    public static void UpdateToNewVersion()
    {
        GameData.SaveBundleVersion(bundleVersion);
        GameData.SaveToDisk();
    }

    public void ShowAdAfterNews()
    {
        if (!GameController.Instance.noAds)
        {
            Services.AdNetwork.ShowInterstitial();
        }
    }

    public static bool showAdMobRewardedAd()
    {
        return Services.AdNetwork.ShowRewarded();
    }

    public static string GetPlayerId(int i)
    {
        return ShopCharacter.Instance.players[i].productId;
    }

    public static string GetSkinId(int i)
    {
        return ShopCharacter.Instance.skins[i].productId;
    }

    public static void OnPurchaseAnswer(string productId, bool paid)
    {
        ShopCharacter shop = ShopCharacter.Instance;
        shop.buying = false;
        if (!paid)
        {
            return;
        }

        Purchases.Pack pack = shop.GetPackWithId(productId);
        if (pack != null)
        {
            pack.OnPackBought();
            return;
        }
        for (int i = 0; i < shop.buyCoinsIds.Length; i++)
        {
            if (shop.buyCoinsIds[i] == productId)
            {
                shop.BuyPackCoins(productId);
                return;
            }
        }
        for (int i = 0; i < shop.buyBucksIds.Length; i++)
        {
            if (shop.buyBucksIds[i] == productId)
            {
                shop.BuyPackBills(productId);
                return;
            }
        }
        for (int i = 0; i < shop.players.Length; i++)
        {
            if (shop.players[i].productId == productId)
            {
                shop.UnlockCar(i, true);
                return;
            }
        }
        for (int i = 0; i < shop.skins.Length; i++)
        {
            if (shop.skins[i].productId == productId)
            {
                shop.UnlockSkin(i, true);
                return;
            }
        }
    }
}
