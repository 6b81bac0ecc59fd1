/*
 * Stores progress, purchases and settings in PlayerPrefs, one key per value. Values kept per item
 * are keyed by appending the index or id to a fixed prefix. Booleans are written as 1 or 0 and
 * read as true only for exactly 1, and a missing key reads as 0, false or the given default, so a
 * fresh install has every unlock flag false and every level at 0. Setters change PlayerPrefs only
 * in memory; SaveToDisk flushes them, and callers such as DisableTutorial and FinishRun call it
 * right after the writes that matter.
 */
using UnityEngine;

/// <summary>
/// Saved game state, each value one PlayerPrefs key.
/// </summary>
public static class GameData
{
    public static void SaveToDisk()
    {
        // PlayerPrefs also writes on a normal quit; calling this sooner keeps changes if the app
        // is killed.
        PlayerPrefs.Save();
    }

    public static int LoadCoin()
    {
        // Returns 0 when no value has been saved.
        return PlayerPrefs.GetInt("Coin");
    }

    public static void SaveCoin(int coin)
    {
        PlayerPrefs.SetInt("Coin", coin);
    }

    public static int LoadBill()
    {
        return PlayerPrefs.GetInt("Bill");
    }

    public static void SaveBill(int bill)
    {
        PlayerPrefs.SetInt("Bill", bill);
    }

    public static bool LoadUnlockCar(int i)
    {
        // Example: vehicle 3 uses the key "UnlockCar3"; any stored value other than 1 reads as
        // locked.
        return PlayerPrefs.GetInt("UnlockCar" + i) == 1;
    }

    public static void SaveUnlockCar(bool unlocked, int i)
    {
        PlayerPrefs.SetInt("UnlockCar" + i, unlocked ? 1 : 0);
    }

    public static bool LoadUnlockSkin(int i)
    {
        return PlayerPrefs.GetInt("UnlockSkin" + i) == 1;
    }

    public static void SaveUnlockSkin(bool unlocked, int i)
    {
        PlayerPrefs.SetInt("UnlockSkin" + i, unlocked ? 1 : 0);
    }

    public static bool LoadUnlockAllCars()
    {
        // This flag has its own key, separate from the per-vehicle keys, and is only read here.
        return PlayerPrefs.GetInt("UnlockAllCars") == 1;
    }

    public static bool LoadUnlockAllSkins()
    {
        return PlayerPrefs.GetInt("UnlockAllSkins") == 1;
    }

    public static void SaveUnlockCarBox(bool unlocked, int i)
    {
        // Box unlocks use their own prefix, so LoadUnlockCar, which reads the "UnlockCar" keys,
        // does not see them.
        PlayerPrefs.SetInt("UnlockCarBox" + i, unlocked ? 1 : 0);
    }

    public static void SaveUnlockSkinBox(bool unlocked, int i)
    {
        PlayerPrefs.SetInt("UnlockSkinBox" + i, unlocked ? 1 : 0);
    }

    public static int LoadNitroLevel(int i)
    {
        // A level counts the upgrades bought for one vehicle: 0 means none, and a level equal to
        // the table length means all, as ShowUpgradeCost reads it.
        return PlayerPrefs.GetInt("NitroLevel" + i);
    }

    public static void SaveNitroLevel(int level, int i)
    {
        PlayerPrefs.SetInt("NitroLevel" + i, level);
    }

    public static int LoadMagnetLevel(int i)
    {
        return PlayerPrefs.GetInt("MagnetLevel" + i);
    }

    public static void SaveMagnetLevel(int level, int i)
    {
        PlayerPrefs.SetInt("MagnetLevel" + i, level);
    }

    public static int LoadMultScoreLevel(int i)
    {
        return PlayerPrefs.GetInt("MultScoreLevel" + i);
    }

    public static void SaveMultScoreLevel(int level, int i)
    {
        PlayerPrefs.SetInt("MultScoreLevel" + i, level);
    }

    public static int LoadImpulses()
    {
        // Consumables are stored as totals, so callers read, change and write back the whole
        // number.
        return PlayerPrefs.GetInt("Impulses");
    }

    public static void SaveImpulses(int amount)
    {
        PlayerPrefs.SetInt("Impulses", amount);
    }

    public static int LoadShields()
    {
        return PlayerPrefs.GetInt("Shields");
    }

    public static void SaveShields(int amount)
    {
        PlayerPrefs.SetInt("Shields", amount);
    }

    public static int LoadFullMultiplys()
    {
        return PlayerPrefs.GetInt("FullMultiplys");
    }

    public static void SaveFullMultiplys(int amount)
    {
        PlayerPrefs.SetInt("FullMultiplys", amount);
    }

    public static bool LoadNoAds()
    {
        return PlayerPrefs.GetInt("NoAds") == 1;
    }

    public static void SaveNoAds(bool noAds)
    {
        PlayerPrefs.SetInt("NoAds", noAds ? 1 : 0);
    }

    public static bool LoadCoinsx2()
    {
        return PlayerPrefs.GetInt("Coinsx2") == 1;
    }

    public static void SaveCoinsx2(bool coinsx2)
    {
        PlayerPrefs.SetInt("Coinsx2", coinsx2 ? 1 : 0);
    }

    public static int LoadSelectPlayer()
    {
        // This is an index into ShopCharacter's vehicle list and reads 0 until one is saved.
        return PlayerPrefs.GetInt("SelectPlayer");
    }

    public static void SaveSelectPlayer(int index)
    {
        PlayerPrefs.SetInt("SelectPlayer", index);
    }

    public static int LoadSelectSkin()
    {
        return PlayerPrefs.GetInt("SelectSkin");
    }

    public static void SaveSelectSkin(int index)
    {
        PlayerPrefs.SetInt("SelectSkin", index);
    }

    public static void AddPurchaseOfType(ShopCharacter.PriceType type)
    {
        // The enum value's name forms the key after "Purchases". Each call adds one to the stored
        // count, which starts from 0.
        PlayerPrefs.SetInt("Purchases" + type, PlayerPrefs.GetInt("Purchases" + type) + 1);
    }

    public static void SavePackUnlocked(string id, bool unlocked)
    {
        // The id is joined to the prefix as given, so the same id always maps to the same key.
        PlayerPrefs.SetInt("PackUnlocked" + id, unlocked ? 1 : 0);
    }

    public static bool IsPackUnlocked(string id)
    {
        return PlayerPrefs.GetInt("PackUnlocked" + id) == 1;
    }

    public static void SaveVehiclePackUnlocked(string id, bool unlocked)
    {
        PlayerPrefs.SetInt("VehiclePackUnlocked" + id, unlocked ? 1 : 0);
    }

    public static void SaveCharacterPackUnlocked(string id, bool unlocked)
    {
        PlayerPrefs.SetInt("CharacterPackUnlocked" + id, unlocked ? 1 : 0);
    }

    public static void SavePackageToBuy(string id)
    {
        PlayerPrefs.SetString("PackageToBuy", id);
    }

    public static string LoadPackageToBuy()
    {
        return PlayerPrefs.GetString("PackageToBuy");
    }

    public static void SaveBuyingNutsFromSaveMe(bool buying)
    {
        // Set by GUICallbacks.OnClickGPSaveMe when bucks run short, to mark that the bucks shop
        // was opened from the save-me panel.
        PlayerPrefs.SetInt("BuyingNutsFromSaveMe", buying ? 1 : 0);
    }

    public static bool LoadBuyingNutsFromSaveMe()
    {
        return PlayerPrefs.GetInt("BuyingNutsFromSaveMe") == 1;
    }

    public static void SaveMissionDone(int i, bool done)
    {
        // Keyed by the global mission index, the same one UpdateMissions builds as the group start
        // plus the position in the group.
        PlayerPrefs.SetInt("MissionDone" + i, done ? 1 : 0);
    }

    public static bool LoadMissionDone(int i)
    {
        return PlayerPrefs.GetInt("MissionDone" + i) == 1;
    }

    public static void SaveMissionGroup(int group)
    {
        // Reads as group 0 before it is first saved.
        PlayerPrefs.SetInt("MissionGroup", group);
    }

    public static int LoadMissionGroup()
    {
        return PlayerPrefs.GetInt("MissionGroup");
    }

    public static void SaveTotalMagicBoxes(int total)
    {
        PlayerPrefs.SetInt("TotalMagicBoxes", total);
    }

    public static int LoadTotalMagicBoxes()
    {
        return PlayerPrefs.GetInt("TotalMagicBoxes");
    }

    public static int LoadFreeBoxCount()
    {
        return PlayerPrefs.GetInt("FreeBoxCount");
    }

    public static void SaveFreeBoxCount(int count)
    {
        PlayerPrefs.SetInt("FreeBoxCount", count);
    }

    // Ticks do not fit an int pref, so they are kept as text.
    public static void SaveFreeBoxUsedTime()
    {
        // UTC ticks are 100-nanosecond units, so the saved text can be parsed back into a long and
        // compared with other tick values.
        PlayerPrefs.SetString("FreeBoxUsedTime", System.DateTime.UtcNow.Ticks.ToString());
    }

    public static long LoadFreeBoxUsedTime()
    {
        // With no stored value, the "0" default parses to 0 ticks; a stored string that is not a
        // number makes long.Parse throw.
        return long.Parse(PlayerPrefs.GetString("FreeBoxUsedTime", "0"));
    }

    public static void SaveFreeBoxResetTime()
    {
        PlayerPrefs.SetString("FreeBoxResetTime", System.DateTime.UtcNow.Ticks.ToString());
    }

    public static long LoadFreeBoxResetTime()
    {
        return long.Parse(PlayerPrefs.GetString("FreeBoxResetTime", "0"));
    }

    public static string LoadBundleVersion()
    {
        return PlayerPrefs.GetString("BundleVersion", string.Empty);
    }

    public static void SaveBundleVersion(string version)
    {
        PlayerPrefs.SetString("BundleVersion", version);
    }

    public static bool LoadTutorialDone()
    {
        return PlayerPrefs.GetInt("TutorialDone") == 1;
    }

    public static void SaveTutorialDone(bool done)
    {
        PlayerPrefs.SetInt("TutorialDone", done ? 1 : 0);
    }

    public static float LoadBestDistance()
    {
        // Defaults to 0, so FinishRun records the first finished run with any positive distance.
        return PlayerPrefs.GetFloat("BestDistance");
    }

    public static void SaveBestDistance(float distance)
    {
        PlayerPrefs.SetFloat("BestDistance", distance);
    }

    /// <summary>
    /// Every access goes to PlayerPrefs, so += reads the stored value and writes one more, as
    /// FinishRun does.
    /// </summary>
    public static int RecordsDone
    {
        get
        {
            return PlayerPrefs.GetInt("RecordsDone");
        }
        set
        {
            PlayerPrefs.SetInt("RecordsDone", value);
        }
    }
}
