using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The run's score, coins and counters, and the records kept in PlayerPrefs.
/// Each hit on an enemy scores the scoring step of the current combo level, times 2 for a head
/// shot, times the jump, backward and quick shot multipliers that apply, times the distance
/// multiplier (close, normal or long shot), times (1 + consecutive hits x comboFactor). It also
/// wins the coins of the combo level (comboBonusLevels, doubled by the coin doubler). Consecutive
/// hits grow with each hit and fall to 0 when a projectile is lost; the combo level is the highest
/// index of comboLevels they reach. While the world moves, each scoreOnTimeTic adds a point and a
/// meter.
/// </summary>
public class ScoringModel : MonoBehaviour
{
    #region Keys

    /// <summary>
    /// Language file keys of the parts of an action's feedback. Those of actions with a total
    /// counter are also the PlayerPrefs key of that total.
    /// </summary>
    public const string SCORING_ACTION_BASE_KILL = "SCORING_ACTION_BASE_KILL";
    public const string SCORING_ACTION_BASE_HEAD = "SCORING_ACTION_BASE_HEAD";
    public const string SCORING_ACTION_JUMPSHOT_PREFIX = "SCORING_ACTION_JUMPSHOT_PREFIX";
    public const string SCORING_ACTION_BACKWARDSHOT_PREFIX = "SCORING_ACTION_BACKWARDSHOT_PREFIX";
    public const string SCORING_ACTION_QUICKSHOT_PREFIX = "SCORING_ACTION_QUICKSHOT_PREFIX";
    public const string SCORING_ACTION_WEAPON_ARROW_SUFFIX = "SCORING_ACTION_WEAPON_ARROW_SUFFIX";
    public const string SCORING_GROUPKILL_SUCCESS = "SCORING_GROUPKILL_SUCCESS";

    /// <summary>
    /// One per GamePlayVariables.longshotDistanceSteps: close shot, normal shot (no prefix), long shot.
    /// </summary>
    public static readonly string[] SCORING_ACTION_LONGSHOT_PREFIX = { "SCORING_ACTION_CLOSESHOT_PREFIX", "", "SCORING_ACTION_LONGSHOT_PREFIX" };

    const string BEST_SCORE = "BEST_SCORE";
    const string BEST_RUN_KILL = "BEST_RUN_KILL";
    const string BEST_RUN_HEAD = "BEST_RUN_HEAD";
    const string BEST_RUN_SPECIAL = "BEST_RUN_SPECIAL";
    const string BEST_RUN_DISTANCE = "BEST_RUN_DISTANCE";
    const string BEST_RUN_COMBO = "BEST_RUN_COMBO";
    const string TOTAL_KILL = "TOTAL_KILL";
    const string TOTAL_DEATH = "TOTAL_DEATH";
    const string TOTAL_SCORE = "TOTAL_SCORE";
    const string TOTAL_COIN = "TOTAL_COIN";

    const float HEADSHOT_MULTIPLIER = 2f;

    #endregion

    /// <summary>
    /// What a projectile knows of its hit; the projectile fills it and reuses it shot after shot.
    /// </summary>
    public class ActionScoringData
    {
        public Vector3 projectileInitialPos;
        /// <summary>
        /// Where the score feedback shows: above the enemy hit.
        /// </summary>
        public Vector3 projectileFinalPos;
        public Vector3 enemyPos;
        public bool jumpShot;
        public bool quickShot;
        public bool backwardShot;
        public bool isHeadshot;
        public bool TntShot;
        public bool isMultiple;
        /// <summary>
        /// The weapon's name, already translated.
        /// </summary>
        public string actionWeaponSuffix;
    }

    /// <summary>
    /// A change of the run's score: actionScore is 0 for time points and group kill bonuses.
    /// </summary>
    public class ScoreUpdate
    {
        public int currentScore;
        public int actionScore;
        public Vector3 position;
        public bool isHeadshot;
        /// <summary>
        /// Language file keys of the action: the base (kill or head) then each special prefix.
        /// </summary>
        public List<string> actionKeys = new List<string>();
        public string actionWeaponSuffix;
    }

    #region Events

    [HideInInspector]
    public UnityEvent<ScoreUpdate> OnScoringUpdateEvent = new UnityEvent<ScoreUpdate>();

    /// <summary>
    /// Coins won, and the world position they come from.
    /// </summary>
    [HideInInspector]
    public UnityEvent<int, Vector3> OnCoinUpdateEvent = new UnityEvent<int, Vector3>();

    /// <summary>
    /// The new number of consecutive hits.
    /// </summary>
    [HideInInspector]
    public IntUnityEvent OnScoreComboUpdateEvent = new IntUnityEvent();

    /// <summary>
    /// The new combo level (0 without combo).
    /// </summary>
    [HideInInspector]
    public IntUnityEvent OnComboMultiplierChangedEvent = new IntUnityEvent();

    /// <summary>
    /// A group kill's bonus points.
    /// </summary>
    [HideInInspector]
    public IntUnityEvent OnScoreBonusPointsEvent = new IntUnityEvent();

    #endregion

    #region Run counters

    public int currentScore;
    public int currentCoin;
    /// <summary>
    /// The best score as it was when the run started.
    /// </summary>
    public int previousBestScore;
    public int killRunCounter;
    public int headRunCounter;
    public int specialRunCounter;
    public int distanceRunCounter;
    /// <summary>
    /// The most consecutive hits of the run.
    /// </summary>
    public int comboRunCounter;
    public int jumpRunCounter;
    public int quickRunCounter;
    public int reverseRunCounter;
    public int closeRunCounter;
    public int longRunCounter;
    public int groupKillRunCounter;

    #endregion

    #region Records

    public int bestScore { get { return PlayerPrefs.GetInt(BEST_SCORE); } }
    public int killBestRunCounter { get { return PlayerPrefs.GetInt(BEST_RUN_KILL); } }
    public int headBestRunCounter { get { return PlayerPrefs.GetInt(BEST_RUN_HEAD); } }
    public int specialBestRunCounter { get { return PlayerPrefs.GetInt(BEST_RUN_SPECIAL); } }
    public int distanceBestRunCounter { get { return PlayerPrefs.GetInt(BEST_RUN_DISTANCE); } }
    public int comboBestRunCounter { get { return PlayerPrefs.GetInt(BEST_RUN_COMBO); } }

    public int headTotalCounter
    {
        get { return PlayerPrefs.GetInt(SCORING_ACTION_BASE_HEAD); }
        set { PlayerPrefs.SetInt(SCORING_ACTION_BASE_HEAD, value); }
    }

    public int TotalCoin
    {
        get { return PlayerPrefs.GetInt(TOTAL_COIN); }
        set { PlayerPrefs.SetInt(TOTAL_COIN, value); }
    }

    #endregion

    private bool isRunning;
    private float timeSinceLastTic;
    private int consecutiveShots;
    private int comboLevel;

    /// <summary>
    /// Consecutive hits without a lost projectile; setting it raises the combo update and, when the
    /// combo level changes, the multiplier change.
    /// </summary>
    public int CurrentConsecutiveShots
    {
        get { return consecutiveShots; }
        set
        {
            if (value == consecutiveShots)
            {
                return;
            }
            consecutiveShots = value;
            comboRunCounter = Mathf.Max(comboRunCounter, value);
            OnScoreComboUpdateEvent.Invoke(value);

            int newComboLevel = StepIndex(value, GamePlayVariables.Instance.comboLevels);
            if (newComboLevel != comboLevel)
            {
                comboLevel = newComboLevel;
                OnComboMultiplierChangedEvent.Invoke(comboLevel);
            }
        }
    }

    public void OnGameStart()
    {
        currentScore = 0;
        currentCoin = 0;
        killRunCounter = 0;
        headRunCounter = 0;
        specialRunCounter = 0;
        distanceRunCounter = 0;
        comboRunCounter = 0;
        jumpRunCounter = 0;
        quickRunCounter = 0;
        reverseRunCounter = 0;
        closeRunCounter = 0;
        longRunCounter = 0;
        groupKillRunCounter = 0;
        CurrentConsecutiveShots = 0;
        previousBestScore = bestScore;
        timeSinceLastTic = 0;
        isRunning = true;
        OnScoringUpdateEvent.Invoke(new ScoreUpdate { currentScore = 0 });
    }

    /// <summary>
    /// Ends the run: the records it beat and the totals are saved.
    /// </summary>
    public void OnGameOver()
    {
        isRunning = false;
        SaveBest(BEST_SCORE, currentScore);
        SaveBest(BEST_RUN_KILL, killRunCounter);
        SaveBest(BEST_RUN_HEAD, headRunCounter);
        SaveBest(BEST_RUN_SPECIAL, specialRunCounter);
        SaveBest(BEST_RUN_DISTANCE, distanceRunCounter);
        SaveBest(BEST_RUN_COMBO, comboRunCounter);
        AddToTotal(TOTAL_SCORE, currentScore);
        AddToTotal(TOTAL_DEATH, 1);
    }

    void Update()
    {
        if (!isRunning || !GamePlayVariables.Instance.WorldIsMoving)
        {
            return;
        }
        timeSinceLastTic += Time.deltaTime;
        if (timeSinceLastTic >= GamePlayVariables.Instance.scoreOnTimeTic)
        {
            timeSinceLastTic -= GamePlayVariables.Instance.scoreOnTimeTic;
            currentScore++;
            distanceRunCounter++;
            OnScoringUpdateEvent.Invoke(new ScoreUpdate { currentScore = currentScore });
        }
    }

    /// <summary>
    /// Scores a hit on an enemy; hits outside a run are ignored.
    /// </summary>
    public void ProcessScoringAction(ActionScoringData actionScoringData)
    {
        if (!isRunning)
        {
            return;
        }
        GamePlayVariables variables = GamePlayVariables.Instance;
        CurrentConsecutiveShots++;

        ScoreUpdate scoreUpdate = new ScoreUpdate();
        scoreUpdate.position = actionScoringData.projectileFinalPos;
        scoreUpdate.isHeadshot = actionScoringData.isHeadshot;
        scoreUpdate.actionWeaponSuffix = actionScoringData.actionWeaponSuffix;

        float points = variables.scoringSteps[Mathf.Min(comboLevel, variables.scoringSteps.Count - 1)];
        if (actionScoringData.isHeadshot)
        {
            points *= HEADSHOT_MULTIPLIER;
            headRunCounter++;
            scoreUpdate.actionKeys.Add(SCORING_ACTION_BASE_HEAD);
        }
        else
        {
            scoreUpdate.actionKeys.Add(SCORING_ACTION_BASE_KILL);
        }

        if (actionScoringData.jumpShot)
        {
            points *= variables.jumpshotMultiplier;
            jumpRunCounter++;
            AddToTotal(SCORING_ACTION_JUMPSHOT_PREFIX, 1);
            scoreUpdate.actionKeys.Add(SCORING_ACTION_JUMPSHOT_PREFIX);
        }
        if (actionScoringData.backwardShot)
        {
            points *= variables.backwardshotMultiplier;
            reverseRunCounter++;
            AddToTotal(SCORING_ACTION_BACKWARDSHOT_PREFIX, 1);
            scoreUpdate.actionKeys.Add(SCORING_ACTION_BACKWARDSHOT_PREFIX);
        }
        if (actionScoringData.quickShot)
        {
            points *= variables.quickShotMultiplier;
            quickRunCounter++;
            scoreUpdate.actionKeys.Add(SCORING_ACTION_QUICKSHOT_PREFIX);
        }

        // The first distance step is a close shot, the last a long shot.
        float distance = Vector3.Distance(actionScoringData.projectileInitialPos, actionScoringData.enemyPos);
        int distanceStep = StepIndex(distance, variables.longshotDistanceSteps);
        points *= variables.longshotMultipliers[distanceStep];
        if (distanceStep == 0 || distanceStep == variables.longshotDistanceSteps.Length - 1)
        {
            if (distanceStep == 0)
            {
                closeRunCounter++;
            }
            else
            {
                longRunCounter++;
            }
            AddToTotal(SCORING_ACTION_LONGSHOT_PREFIX[distanceStep], 1);
            scoreUpdate.actionKeys.Add(SCORING_ACTION_LONGSHOT_PREFIX[distanceStep]);
        }
        // A special shot has a key besides its base one.
        if (scoreUpdate.actionKeys.Count > 1)
        {
            specialRunCounter++;
        }

        points *= 1 + CurrentConsecutiveShots * variables.comboFactor;
        scoreUpdate.actionScore = Mathf.RoundToInt(points);
        currentScore += scoreUpdate.actionScore;
        scoreUpdate.currentScore = currentScore;

        int coins = Mathf.RoundToInt(variables.comboBonusLevels[Mathf.Min(comboLevel, variables.comboBonusLevels.Count - 1)]);
        if (variables.CoinDoublerActive)
        {
            coins *= 2;
        }
        currentCoin += coins;
        OnCoinUpdateEvent.Invoke(coins, actionScoringData.projectileFinalPos);

        OnScoringUpdateEvent.Invoke(scoreUpdate);
    }

    /// <summary>
    /// A projectile that hit nothing ends the combo.
    /// </summary>
    public void OnProjectileLost()
    {
        CurrentConsecutiveShots = 0;
    }

    /// <summary>
    /// A kill of any kind, counted apart from the hit that made it.
    /// </summary>
    public void allKillCounterUp()
    {
        killRunCounter++;
        AddToTotal(TOTAL_KILL, 1);
    }

    /// <summary>
    /// A brick whose enemies were all killed gives its bonus points, if it has any: a group kill.
    /// </summary>
    public void OnBrickEmptiedBonusPoints(int bonusPoints)
    {
        if (bonusPoints <= 0)
        {
            return;
        }
        currentScore += bonusPoints;
        groupKillRunCounter++;
        AddToTotal(SCORING_GROUPKILL_SUCCESS, 1);
        OnScoreBonusPointsEvent.Invoke(bonusPoints);
        OnScoringUpdateEvent.Invoke(new ScoreUpdate { currentScore = currentScore });
    }

    /// <summary>
    /// The saved records and totals, by key.
    /// </summary>
    public Dictionary<string, object> statsToDictionary()
    {
        string[] keys = { BEST_SCORE, BEST_RUN_KILL, BEST_RUN_HEAD, BEST_RUN_SPECIAL, BEST_RUN_DISTANCE, BEST_RUN_COMBO,
            TOTAL_KILL, TOTAL_DEATH, TOTAL_SCORE, TOTAL_COIN, SCORING_ACTION_BASE_HEAD, SCORING_ACTION_JUMPSHOT_PREFIX,
            SCORING_ACTION_BACKWARDSHOT_PREFIX, SCORING_ACTION_LONGSHOT_PREFIX[0], SCORING_ACTION_LONGSHOT_PREFIX[2],
            SCORING_GROUPKILL_SUCCESS };
        Dictionary<string, object> stats = new Dictionary<string, object>();
        foreach (string key in keys)
        {
            stats.Add(key, PlayerPrefs.GetInt(key));
        }
        return stats;
    }

    /// <summary>
    /// The highest index whose step the value reaches (0 when it reaches none).
    /// </summary>
    public static int StepIndex(float value, IList<int> steps)
    {
        int index = 0;
        for (int i = 0; i < steps.Count; i++)
        {
            if (value >= steps[i])
            {
                index = i;
            }
        }
        return index;
    }

    static void SaveBest(string key, int value)
    {
        if (value > PlayerPrefs.GetInt(key))
        {
            PlayerPrefs.SetInt(key, value);
        }
    }

    static void AddToTotal(string key, int value)
    {
        PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) + value);
    }
}
