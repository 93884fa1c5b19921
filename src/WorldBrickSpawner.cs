using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Lays the world's bricks one after the other. While spawning, a new brick is placed after the
/// last one as soon as the last one's end has come before the front limit; a brick whose end has
/// gone behind the back limit goes back to its pool with its content. The bricks become children
/// of this object, which moves with the world. This spawner picks its bricks by the performance
/// level; TutorialBrickSpawner replaces the choice.
/// </summary>
public class WorldBrickSpawner : MonoBehaviour
{
    [SerializeField] private Transform _frontLimit;
    [SerializeField] private Transform _backLimit;

    /// <summary>
    /// Each new brick, once placed and filled.
    /// </summary>
    [HideInInspector]
    public GameObjectUnityEvent OnNewBrickSpawnedEvent = new GameObjectUnityEvent();

    /// <summary>
    /// Raised when a brick is needed and none is allowed; spawning stops there.
    /// </summary>
    [HideInInspector]
    public UnityEvent OnNoBrickLeftEvent = new UnityEvent();

    [HideInInspector]
    public int CurrentPerformanceLevel;

    /// <summary>
    /// Each brick type spawned by this spawner, once.
    /// </summary>
    protected List<PoolableObject.Types> SpawnedBricks = new List<PoolableObject.Types>();

    protected WorldBrickFactory brickFactory = new WorldBrickFactory();

    private List<GameObject> _bricksInWorld = new List<GameObject>();
    private bool _isSpawning;

    /// <summary>
    /// The brick the next one is placed after.
    /// </summary>
    public GameObject LastBrick { get; private set; }

    /// <summary>
    /// True while spawning and the last brick ends before the front limit.
    /// </summary>
    protected bool CanSpawn
    {
        get { return _isSpawning && BrickEnds(LastBrick)[1].x < _frontLimit.position.x; }
    }

    void Start()
    {
        CurrentPerformanceLevel = GamePlayVariables.Instance.StartingPerformanceLevel;
    }

    void Update()
    {
        while (CanSpawn)
        {
            SelectAndSpawnBrick();
        }

        for (int i = _bricksInWorld.Count - 1; i >= 0; i--)
        {
            GameObject brick = _bricksInWorld[i];
            if (BrickEnds(brick)[1].x < _backLimit.position.x)
            {
                _bricksInWorld.RemoveAt(i);
                PoolBrick(brick);
            }
        }
    }

    /// <summary>
    /// Starts spawning after the given brick.
    /// </summary>
    public void StartSpawning(GameObject lastBrick)
    {
        LastBrick = lastBrick;
        _isSpawning = true;
    }

    /// <summary>
    /// No more bricks are spawned; those already spawned still go back to the pool once behind.
    /// </summary>
    public void StopSpawning()
    {
        _isSpawning = false;
    }

    /// <summary>
    /// The world spawner has no phases; the tutorial's has.
    /// </summary>
    public virtual void SetPhase(int phase)
    {
    }

    public virtual void SelectAndSpawnBrick()
    {
        if (CanSpawn)
        {
            GameObject newBrick = brickFactory.SpawnBrick(CurrentPerformanceLevel, SpawnedBricks.Count == 0);
            if (newBrick == null)
            {
                StopSpawning();
                OnNoBrickLeftEvent.Invoke();
                return;
            }
            PlaceBrickInWorld(newBrick);
            brickFactory.InitBrickContent(newBrick);
            PoolableObject.Types brickType = newBrick.GetComponent<PoolableObject>().PrefabType;
            if (!SpawnedBricks.Contains(brickType))
                SpawnedBricks.Add(brickType);
            OnNewBrickSpawnedEvent.Invoke(newBrick);
        }
    }

    /// <summary>
    /// Puts the brick's left end on the last brick's right end, keeping its own height, and makes it
    /// the last brick.
    /// </summary>
    protected void PlaceBrickInWorld(GameObject newBrick)
    {
        newBrick.transform.SetParent(transform);
        float shift = BrickEnds(LastBrick)[1].x - BrickEnds(newBrick)[0].x;
        newBrick.transform.position += new Vector3(shift, 0f, 0f);
        _bricksInWorld.Add(newBrick);
        LastBrick = newBrick;
    }

    /// <summary>
    /// The brick's left and right ends in world space.
    /// </summary>
    Vector3[] BrickEnds(GameObject brick)
    {
        BrickSizeCalculator calculator = brick.GetComponentInChildren<BrickSizeCalculator>();
        Vector2[] ends = calculator.CalculateBrickExtremities();
        return new Vector3[] { calculator.transform.TransformPoint(ends[0]), calculator.transform.TransformPoint(ends[1]) };
    }

    /// <summary>
    /// A brick goes back, with its stuck projectiles and remaining elements, to the pool that holds
    /// its type: the tutorial's or the world's.
    /// </summary>
    void PoolBrick(GameObject brick)
    {
        ProjectilesInBrickManager projectiles = brick.GetComponent<ProjectilesInBrickManager>();
        if (projectiles != null)
            projectiles.RemoveProjectilesInBrick();
        brickFactory.ClearBrickContent(brick);

        PoolableObject.Types brickType = brick.GetComponent<PoolableObject>().PrefabType;
        AbstractObjectPool pool = PoolManager.Instance.BrickPool;
        if (System.Array.Exists(PoolManager.Instance.BrickTutorialPool.objectPrefabs, prefab => prefab.PrefabType == brickType))
            pool = PoolManager.Instance.BrickTutorialPool;
        pool.PoolObject(brick);
    }
}
