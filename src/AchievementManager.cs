using UnityEngine;

/// <summary>
/// Reports achievement progress to the platform's game centre through Social.
/// </summary>
public class AchievementManager : SingleMonoBehaviour<AchievementManager>
{
    /// <summary>
    /// The achievements; each name is the id sent to the platform.
    /// </summary>
    public enum achievementID
    {
        group_kill,
        kill_arrow_lvl1
    }

    const string PROGRESS_PREF_PREFIX = "ACHIEVEMENT_PROGRESS_";

    /// <summary>
    /// The first use creates the manager's object when the scene has none.
    /// </summary>
    public static AchievementManager Instance
    {
        get
        {
            if (singleton == null)
            {
                new GameObject("AchievementManager").AddComponent<AchievementManager>();
            }
            return singleton;
        }
    }

    /// <summary>
    /// Reports progress out of goal as a percentage. A cumulative progress is added to the one saved
    /// for this achievement before; otherwise it stands alone.
    /// </summary>
    public void ReportAchievementProgress(achievementID id, int progress, int goal, bool cumulative)
    {
        if (cumulative)
        {
            progress += PlayerPrefs.GetInt(PROGRESS_PREF_PREFIX + id);
            PlayerPrefs.SetInt(PROGRESS_PREF_PREFIX + id, progress);
        }
        double percent = 100.0 * Mathf.Min(progress, goal) / goal;
        Social.ReportProgress(id.ToString(), percent, (bool success) => { });
    }
}
