/*
 * Counts race events (impulses, shields, full multiplies, score) and a running magic box total,
 * and marks a mission done in GameData once its counter reaches the mission's amount. Only the
 * missions of missionGroupRace are checked, and after each event the saved group moves on if all
 * of its missions are done. ResetMissionAttributes clears the per-race counters between races.
 */
using UnityEngine;

/// <summary>
/// Missions come in consecutive groups of missionsPerGroup; the saved group is the one on offer,
/// and a race counts towards the group it started with.
/// </summary>
public class Missions : MonoBehaviour
{
    [System.Serializable]
    public class Mission
    {
        public string key;
        public int amount;
    }

    public static Missions instance;

    public static Missions Instance
    {
        get
        {
            return instance;
        }
    }

    public Mission[] missions;
    public int missionsPerGroup = 3;

    /// <summary>
    /// The group whose missions count during the current race; it can stay behind the saved group
    /// when that group moves on mid-race.
    /// </summary>
    private int missionGroupRace;

    private int impulsesUsed;
    private int shieldsUsed;
    private int fullMultiplysUsed;
    private float score;
    private int totalMagicBoxes;

    public int TotalMagicBoxesObtained
    {
        get
        {
            return totalMagicBoxes;
        }
    }

    void Awake()
    {
        instance = this;
        // Boxes are opened in the menu too, before any race has set its group.
        missionGroupRace = GetMissionGroup();
        totalMagicBoxes = GameData.LoadTotalMagicBoxes();
    }

    public int GetMissionGroup()
    {
        return GameData.LoadMissionGroup();
    }

    public void SetMissionGroupRace(int group)
    {
        missionGroupRace = group;
    }

    public int GetFirstMissionInGroup()
    {
        return GetMissionGroup() * missionsPerGroup;
    }

    public bool IsMissionKeyActive(string key)
    {
        // Expects missions to hold at least (missionGroupRace + 1) * missionsPerGroup entries, or
        // the index runs past the array.
        int first = missionGroupRace * missionsPerGroup;
        for (int i = first; i < first + missionsPerGroup; i++)
        {
            if (missions[i].key == key && !GameData.LoadMissionDone(i))
            {
                return true;
            }
        }
        return false;
    }

    public void OnPlayerUsesImpulse()
    {
        impulsesUsed++;
        CompleteMissions("USE_IMPULSE", impulsesUsed);
    }

    public void OnPlayerUsesShield()
    {
        shieldsUsed++;
        CompleteMissions("USE_SHIELD", shieldsUsed);
    }

    public void OnPlayerUsesFullMultiply()
    {
        fullMultiplysUsed++;
        CompleteMissions("USE_FULLMULTIPLY", fullMultiplysUsed);
    }

    public void OnPlayerGetsMagicBox()
    {
        totalMagicBoxes++;
        // Unlike the other counters, ResetMissionAttributes never resets this total, so boxes from
        // earlier races also count towards a box mission.
        CompleteMissions("USE_MAGIC_BOX", totalMagicBoxes);
    }

    public void AddDistance(float addScore)
    {
        score += addScore;
        // Score builds up as a float and is compared with an int amount: with amount 500, a total
        // of 499.5 does not complete the mission, but 500.5 does.
        CompleteMissions("SCORE", score);
    }

    public float GetScoreMultiplyReward()
    {
        return GetMissionGroup() + 1;
    }

    public void ResetMissionAttributes()
    {
        impulsesUsed = 0;
        shieldsUsed = 0;
        fullMultiplysUsed = 0;
        score = 0;
    }

    public void ResetMissions()
    {
        for (int i = 0; i < missions.Length; i++)
        {
            GameData.SaveMissionDone(i, false);
        }
        // Only the done flags are cleared; the saved group is kept.
        GameData.SaveToDisk();
    }

    public I2.Loc.LanguageSource GetLanguageSource()
    {
        return I2.Loc.LocalizationManager.Sources[0];
    }

    /// <summary>
    /// Only the race's group is counted; the saved group moves on once all of its missions are
    /// done, which a skipped (bought) mission can also bring about.
    /// </summary>
    private void CompleteMissions(string key, float count)
    {
        int first = missionGroupRace * missionsPerGroup;
        for (int i = first; i < first + missionsPerGroup; i++)
        {
            // The done check stops a mission from being saved and announced more than once.
            if (missions[i].key == key && !GameData.LoadMissionDone(i) && count >= missions[i].amount)
            {
                GameData.SaveMissionDone(i, true);
                GameData.SaveToDisk();
                GUIController.instance.UpdateInfoMissions(true);
            }
        }

        int group = GetMissionGroup();
        bool groupDone = true;
        for (int i = group * missionsPerGroup; i < (group + 1) * missionsPerGroup; i++)
        {
            if (!GameData.LoadMissionDone(i))
            {
                groupDone = false;
            }
        }
        // The group moves on only when a whole next group exists: with 9 missions and 3 a group,
        // group 1 moves to 2 because 3 * 3 = 9 fits, but group 2 stays because 12 is more than 9.
        if (groupDone && (group + 2) * missionsPerGroup <= missions.Length)
        {
            GameData.SaveMissionGroup(group + 1);
            GameData.SaveToDisk();
        }
    }
}
