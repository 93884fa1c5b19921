using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The scrolling world. While it moves, this object (and so the brick spawners on it or under it,
/// with their bricks) goes along WorldMoveDirection at WorldSpeed, scaled by the bullet-time
/// coefficient. It chooses and starts the brick spawner, and relays what happens in the bricks:
/// enemies damaged and killed, power-ups collected, bricks emptied, and the end of the level.
/// </summary>
public class WorldStateController : MonoBehaviour
{
    [SerializeField] private WorldBrickSpawner _worldBrickSpawnerScript;
    [SerializeField] private TutorialBrickSpawner _tutorialBrickSpawnerScript;

    /// <summary>
    /// The brick already in the scene that the first spawned brick follows.
    /// </summary>
    [SerializeField] private GameObject _startingBrick;

    [HideInInspector]
    public UnityEvent OnWorldInitializedEvent = new UnityEvent();

    [HideInInspector]
    public UnityEvent OnWorldIsMovingEvent = new UnityEvent();

    [HideInInspector]
    public UnityEvent OnWorldIsStoppedEvent = new UnityEvent();

    [HideInInspector]
    public UnityEvent OnAnyEnemyDeadEvent = new UnityEvent();

    /// <summary>
    /// Raised once, when the spawner has no brick left to lay.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnLevelEndReachedEvent = new UnityEvent();

    [HideInInspector]
    public UnityEvent<ScoringModel.ActionScoringData> OnScoringForEnemyDamagedEvent = new UnityEvent<ScoringModel.ActionScoringData>();

    /// <summary>
    /// The bonus points of a brick whose enemies have all been killed.
    /// </summary>
    [HideInInspector]
    public IntUnityEvent OnBrickEmptiedEvent = new IntUnityEvent();

    [HideInInspector]
    public GameObjectUnityEvent OnPowerUpCollectedEvent = new GameObjectUnityEvent();

    private WorldBrickSpawner _brickSpawnerScript;
    private bool _levelEndReached;

    /// <summary>
    /// The elements already listened to; pooled ones come back in other bricks.
    /// </summary>
    private HashSet<EnemyStateController> _elementsListened = new HashSet<EnemyStateController>();

    void Start()
    {
        foreach (WorldBrickSpawner spawner in new WorldBrickSpawner[] { _worldBrickSpawnerScript, _tutorialBrickSpawnerScript })
        {
            spawner.OnNewBrickSpawnedEvent.AddListener(OnNewBrickSpawned);
            spawner.OnNoBrickLeftEvent.AddListener(OnNoBrickLeft);
        }
        OnWorldInitializedEvent.Invoke();
    }

    void Update()
    {
        GamePlayVariables variables = GamePlayVariables.Instance;
        if (variables.WorldIsMoving)
        {
            transform.position += variables.WorldMoveDirection * variables.WorldSpeed * Time.deltaTime * variables.CurrentBulletTimeCoef;
        }
    }

    public void StartMoving()
    {
        GamePlayVariables.Instance.WorldIsMoving = true;
        OnWorldIsMovingEvent.Invoke();
    }

    public void StopMoving()
    {
        GamePlayVariables.Instance.WorldIsMoving = false;
        OnWorldIsStoppedEvent.Invoke();
    }

    public void ToggleWordlMoving()
    {
        if (GamePlayVariables.Instance.WorldIsMoving)
            StopMoving();
        else
            StartMoving();
    }

    /// <summary>
    /// The tutorial's spawner when the tutorial is to be played, the world's otherwise.
    /// </summary>
    public void SetBrickSpawnerScript()
    {
        if (!GamePlayVariables.Instance.TutorialAlreadySeen || GamePlayVariables.Instance.ForceTutorialDisplay)
            _brickSpawnerScript = _tutorialBrickSpawnerScript;
        else
            _brickSpawnerScript = _worldBrickSpawnerScript;
    }

    public void StartBrickSpawner()
    {
        _brickSpawnerScript.StartSpawning(_startingBrick);
    }

    /// <summary>
    /// The world's spawner carries on after the tutorial's last brick.
    /// </summary>
    public void SwitchTutoToWorldBrickSpawnerScript()
    {
        _tutorialBrickSpawnerScript.StopSpawning();
        _worldBrickSpawnerScript.StartSpawning(_tutorialBrickSpawnerScript.LastBrick);
        _brickSpawnerScript = _worldBrickSpawnerScript;
    }

    public void UpdateCurrentPerformanceLevel(int performanceLevel)
    {
        _worldBrickSpawnerScript.CurrentPerformanceLevel = performanceLevel;
    }

    /// <summary>
    /// The player is back on their feet: the world moves again.
    /// </summary>
    public void OnRecover()
    {
        StartMoving();
    }

    void OnNewBrickSpawned(GameObject brick)
    {
        EnemiesInBrickManager enemiesInBrick = brick.GetComponent<EnemiesInBrickManager>();
        if (enemiesInBrick != null)
        {
            // A pooled brick comes back with its listener.
            enemiesInBrick.OnBrickEmptiedEvent.RemoveListener(OnBrickEmptied);
            enemiesInBrick.OnBrickEmptiedEvent.AddListener(OnBrickEmptied);
        }

        foreach (EnemyStateController element in brick.GetComponentsInChildren<EnemyStateController>())
        {
            if (!_elementsListened.Add(element))
                continue;

            if (WorldBrickFactory.IsPowerUp(element.gameObject))
            {
                // A power-up shot down is collected; it goes back to the pool when its animation ends.
                element.OnEnemyDeadEvent.AddListener(() => OnPowerUpCollectedEvent.Invoke(element.gameObject));
                element.OnEnemyDeadRegisterEvent.AddListener(PoolManager.Instance.SpawnableElementPool.PoolObject);
            }
            else
            {
                element.OnEnemyDamagedEvent.AddListener(OnScoringForEnemyDamagedEvent.Invoke);
                element.OnEnemyDeadEvent.AddListener(OnAnyEnemyDeadEvent.Invoke);
            }
        }
    }

    void OnBrickEmptied(GameObject brick)
    {
        OnBrickEmptiedEvent.Invoke(brick.GetComponent<EnemiesInBrickManager>().BonusPoints);
    }

    void OnNoBrickLeft()
    {
        if (!_levelEndReached)
        {
            _levelEndReached = true;
            OnLevelEndReachedEvent.Invoke();
        }
    }
}
