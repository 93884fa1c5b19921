using UnityEngine;

/// <summary>
/// The difficulty of the run. While a game runs, the player's performance points are the seconds
/// run, plus PerformancePointsForEnemyKill per kill, plus PerformancePointsForVikingDeath (a loss)
/// per revive; the level is the highest index of GamePlayVariables.performanceTimeSteps whose value
/// they reach, never below StartingPerformanceLevel.
/// </summary>
[RequireComponent(typeof(ScoringModel))]
public class PerformanceLevel : MonoBehaviour
{
    /// <summary>
    /// Raised with the new level each time it changes.
    /// </summary>
    [HideInInspector]
    public IntUnityEvent CurrentPerformanceLevelUpdatedEvent = new IntUnityEvent();

    public int CurrentPerformanceLevel { get; private set; }

    private ScoringModel scoringModel;

    /// <summary>
    /// Points added by the debug menu's forced level.
    /// </summary>
    private float forcedPoints;

    void Awake()
    {
        CurrentPerformanceLevel = GamePlayVariables.Instance.StartingPerformanceLevel;
    }

    void Start()
    {
        scoringModel = GetComponent<ScoringModel>();
    }

    void Update()
    {
        if (!GamePlayVariables.Instance.IsGameStarted)
        {
            return;
        }
        SetLevel(Mathf.Max(GamePlayVariables.Instance.StartingPerformanceLevel,
            ScoringModel.StepIndex(PerformancePoints(), GamePlayVariables.Instance.performanceTimeSteps)));
    }

    /// <summary>
    /// Debug: jumps to this level; the points are moved to its step so the level holds from there.
    /// </summary>
    public void ForcedChangeCurrentLevel(int newLevel)
    {
        forcedPoints += GamePlayVariables.Instance.performanceTimeSteps[newLevel] - PerformancePoints();
        SetLevel(newLevel);
    }

    float PerformancePoints()
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        return variables.runTime + forcedPoints
            + scoringModel.killRunCounter * variables.PerformancePointsForEnemyKill
            + variables.reviveCount * variables.PerformancePointsForVikingDeath;
    }

    void SetLevel(int level)
    {
        if (level != CurrentPerformanceLevel)
        {
            CurrentPerformanceLevel = level;
            CurrentPerformanceLevelUpdatedEvent.Invoke(level);
        }
    }
}
