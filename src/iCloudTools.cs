/*
 * Keeps a fixed set of integer PlayerPrefs keys in step with the Prime31 P31Prefs cloud store.
 * LoadData settles each key in both directions, and the larger value wins. SaveInCloud only pushes
 * local values that are larger than the cloud ones, then asks the store to synchronize.
 * ResetPlayerPrefs zeroes the local keys and then calls SaveInCloud. The Test methods log cloud
 * and local values side by side, run a sync, or try an authentication.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class iCloudTools
{
    public static bool LoadData()
    {
        SetBest("BEST_SCORE");
        SetBest("BEST_COMBO");
        SetBest("BEST DISTANCE");
        SetBest("BEST_RUN_COMBO");
        SetBest("BEST_RUN_DISTANCE");
        SetBest("BEST_RUN_HEAD");
        SetBest("BEST_RUN_KILL");
        SetBest("BEST_RUN_SPECIAL");

        SetBest("TNT_SHOP_LVL");
        SetBest("TRIPLE_SHOP_LVL");
        SetBest("GUIDE_SHOP_LVL");


        AdditiveSet(ScoringModel.SCORING_ACTION_JUMPSHOT_PREFIX);
        AdditiveSet(ScoringModel.SCORING_ACTION_BACKWARDSHOT_PREFIX);
        AdditiveSet(ScoringModel.SCORING_ACTION_BASE_HEAD);
        // Only entries 0 and 2 of the long-shot key array are synced.
        AdditiveSet(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[0]);
        AdditiveSet(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[2]);
        AdditiveSet(ScoringModel.SCORING_GROUPKILL_SUCCESS);
        AdditiveSet("TOTAL_KILL");
        AdditiveSet("TOTAL_DEATH");
        AdditiveSet("TOTAL_SCORE");

        // One key per objective, formed from the prefix followed by the index.
        for (int i = 0; i < ObjectivesManager.objectiveCount; i++)
        {
            AdditiveSet(ObjectivesManager.PLAYER_PREF_OBJ_PREFIX + i);
        }

        // Returns true whatever values were found.
        return true;
    }

    /// <summary>
    /// If cloud is 120 and local is 90, local becomes 120; if cloud is 50 and local is 90, cloud
    /// becomes 90; equal values write nothing.
    /// </summary>
    static void SetBest(string key)
    {
        {
            int cloudValue = Prime31.P31Prefs.getInt(key);
            int localValue = PlayerPrefs.GetInt(key);

            if (cloudValue == localValue) return;

            if (cloudValue < localValue) Prime31.P31Prefs.setInt(key, localValue);
            else PlayerPrefs.SetInt(key, cloudValue);
        }
    }

    /// <summary>
    /// Uses the same larger-value rule as SetBest; the two values are not added together.
    /// </summary>
    static void AdditiveSet(string key)
    {
        SetBest(key);
    }


    public static void SaveScoreOnTheCloud(int newBestScore)
    {
        // Writes to "bestScore", a key separate from "BEST_SCORE", and only raises it.
        int cloudValue = Prime31.P31Prefs.getInt("bestScore");
        if (cloudValue < newBestScore)
        {
            Prime31.P31Prefs.setInt("bestScore", newBestScore);
        }
    }

    public static bool SaveInCloud()
    {
        Save("BEST_SCORE");
        Save("BEST_COMBO");
        Save("BEST DISTANCE");
        Save(ScoringModel.SCORING_ACTION_JUMPSHOT_PREFIX);
        Save(ScoringModel.SCORING_ACTION_BACKWARDSHOT_PREFIX);
        Save(ScoringModel.SCORING_ACTION_BASE_HEAD);
        Save(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[0]);
        Save(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[2]);
        Save(ScoringModel.SCORING_GROUPKILL_SUCCESS);
        Save("TOTAL_KILL");
        Save("TOTAL_DEATH");
        Save("TOTAL_SCORE");
        Save("BEST_RUN_COMBO");
        Save("BEST_RUN_DISTANCE");
        Save("BEST_RUN_HEAD");
        Save("BEST_RUN_KILL");
        Save("BEST_RUN_SPECIAL");

        Save("TNT_SHOP_LVL");
        Save("TRIPLE_SHOP_LVL");
        Save("GUIDE_SHOP_LVL");

        for (int i = 0; i < ObjectivesManager.objectiveCount; i++)
        {
            Save(ObjectivesManager.PLAYER_PREF_OBJ_PREFIX + i);
        }

        return Synchronize();
    }
    /// <summary>
    /// Works one way only: the cloud value is raised, never lowered, and the local value is never
    /// changed.
    /// </summary>
    static void Save(string key)
    {
        {
            int cloudValue = Prime31.P31Prefs.getInt(key);
            int localValue = PlayerPrefs.GetInt(key);

            if (cloudValue < localValue) Prime31.P31Prefs.setInt(key, localValue);
        }
    }
    /// <summary>
    /// The store's synchronize result is not used, so SaveInCloud returns false.
    /// </summary>
    static bool Synchronize()
    {
        Prime31.P31Prefs.synchronize();

        return false;
    }



    public static bool TestICloudAccess()
    {
        // Returns the store's synchronize result directly.
        return Prime31.P31Prefs.synchronize();
    }
    public static void TestICloudkey()
    {
        TestExistenceOfKey("BEST_SCORE");
        TestExistenceOfKey("BEST_COMBO");
        TestExistenceOfKey("BEST DISTANCE");

        TestExistenceOfKey(ScoringModel.SCORING_ACTION_JUMPSHOT_PREFIX);
        TestExistenceOfKey(ScoringModel.SCORING_ACTION_BACKWARDSHOT_PREFIX);
        TestExistenceOfKey(ScoringModel.SCORING_ACTION_BASE_HEAD);
        TestExistenceOfKey(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[0]);
        TestExistenceOfKey(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[2]);
        TestExistenceOfKey(ScoringModel.SCORING_GROUPKILL_SUCCESS);

        TestExistenceOfKey("TOTAL_KILL");
        TestExistenceOfKey("TOTAL_DEATH");
        TestExistenceOfKey("TOTAL_SCORE");
        TestExistenceOfKey("TOTAL_KILL");
        TestExistenceOfKey("TOTAL_DEATH");
        TestExistenceOfKey("TOTAL_SCORE");
    }

    public static bool TestConnection()
    {
        bool res = false;

        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                res = success;
            }
        });

        return res;
    }


    static void TestExistenceOfKey(string key)
    {
        // Logs a line of the form "KEY : cloud N / local M".
        Debug.Log(key + " : cloud " + Prime31.P31Prefs.getInt(key) + " / local " + PlayerPrefs.GetInt(key));
    }




    /// <summary>
    /// Objective keys are not reset here.
    /// </summary>
    public static void ResetPlayerPrefs()
    {
        PlayerPrefs.SetInt("BEST_SCORE", 0);
        PlayerPrefs.SetInt("BEST_COMBO", 0);
        PlayerPrefs.SetInt("BEST DISTANCE", 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_ACTION_JUMPSHOT_PREFIX, 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_ACTION_BACKWARDSHOT_PREFIX, 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_ACTION_BASE_HEAD, 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[0], 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_ACTION_LONGSHOT_PREFIX[2], 0);
        PlayerPrefs.SetInt(ScoringModel.SCORING_GROUPKILL_SUCCESS, 0);
        PlayerPrefs.SetInt("TOTAL_KILL", 0);
        PlayerPrefs.SetInt("TOTAL_DEATH", 0);
        PlayerPrefs.SetInt("TOTAL_SCORE", 0);
        PlayerPrefs.SetInt("BEST_RUN_COMBO", 0);
        PlayerPrefs.SetInt("BEST_RUN_DISTANCE", 0);
        PlayerPrefs.SetInt("BEST_RUN_HEAD", 0);
        PlayerPrefs.SetInt("BEST_RUN_KILL", 0);
        PlayerPrefs.SetInt("BEST_RUN_SPECIAL", 0);
        PlayerPrefs.SetInt("TNT_SHOP_LVL", 0);
        PlayerPrefs.SetInt("TRIPLE_SHOP_LVL", 0);
        PlayerPrefs.SetInt("GUIDE_SHOP_LVL", 0);
        // Because Save only raises cloud values, cloud values above zero stay as they are.
        SaveInCloud();
    }
}
