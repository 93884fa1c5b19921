/*
 * Builds the world by hand for each test: GamePlayVariables with a world speed of 10, pools
 * holding world bricks of difficulty 0 and 3, one tutorial brick and a bird enemy, and a World
 * object holding the WorldStateController, both brick spawners and a starting brick. Both spawners
 * share the same limits and add every brick they spawn to the spawned list, which the tests read
 * for position, type and order. The world object is set up while inactive, then activated and
 * stepped once, so its components start with every reference in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Types = PoolableObject.Types;
using static Rig;

/// <summary>
/// The world's rules through WorldStateController, the calls GameManager makes on it: bricks 10
/// wide are laid from a starting brick ending at x 0 up to a front limit at x 25, and pooled once
/// behind a back limit at x -16.
/// </summary>
[Collection("Engine")]
public class WorldTests
{
    readonly GamePlayVariables variables;
    readonly PoolManager pools;
    readonly WorldStateController world;
    readonly WorldBrickSpawner spawner;
    readonly List<GameObject> spawned = new List<GameObject>();

    public WorldTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", Path.Combine(Path.GetTempPath(), "world-tests-prefs"));
        EngineHost.Reset();
        variables = new GameObject("Variables").AddComponent<GamePlayVariables>();
        variables.TutorialAlreadySeen = true;
        variables.WorldSpeed = 10f;

        GameObject poolsObject = new GameObject("Pools");
        poolsObject.SetActive(false);
        pools = poolsObject.AddComponent<PoolManager>();
        pools.BrickPool = poolsObject.AddComponent<BrickPool>();
        // Two world bricks that differ only in difficulty, 0 and 3.
        pools.BrickPool.objectPrefabs = new[] { Brick(Types.Brick_World_00, 0), Brick(Types.Brick_World_00, 3) };
        pools.BrickTutorialPool = poolsObject.AddComponent<BrickTutorialPool>();
        pools.BrickTutorialPool.objectPrefabs = new[] { Brick(Types.Brick_Tutorial_00, 0) };
        pools.SpawnableElementPool = poolsObject.AddComponent<SpawnableElementPool>();
        GameObject bird = Prefab(Types.Enemy_Flying_Bird);
        bird.AddComponent<Animator>();
        bird.AddComponent<EnemyOnDamage>();
        bird.AddComponent<EnemyStateController>();
        pools.SpawnableElementPool.objectPrefabs = new[] { bird.GetComponent<PoolableObject>() };
        poolsObject.SetActive(true);

        GameObject worldObject = new GameObject("World");
        worldObject.SetActive(false);
        world = worldObject.AddComponent<WorldStateController>();
        spawner = worldObject.AddComponent<WorldBrickSpawner>();
        TutorialBrickSpawner tutorial = worldObject.AddComponent<TutorialBrickSpawner>();
        GameObject start = new GameObject("StartingBrick");
        start.transform.SetParent(worldObject.transform);
        start.AddComponent<BrickSizeCalculator>();
        // The starting brick spans x -10 to 0, so the first spawned brick starts at 0.
        start.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-10f, 0f), new Vector2(0f, 0f) };
        foreach (WorldBrickSpawner each in new[] { spawner, tutorial })
        {
            Set(each, "_frontLimit", At(25f));
            Set(each, "_backLimit", At(-16f));
            each.OnNewBrickSpawnedEvent.AddListener(spawned.Add);
        }
        Set(world, "_worldBrickSpawnerScript", spawner);
        Set(world, "_tutorialBrickSpawnerScript", tutorial);
        Set(world, "_startingBrick", start);
        worldObject.SetActive(true);
        EngineHost.Step();
    }

    static PoolableObject Brick(Types type, int difficulty)
    {
        GameObject brick = Prefab(type);
        brick.AddComponent<BrickSizeCalculator>();
        // Each brick is 10 wide, from a left edge at 0 to 10.
        brick.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(0f, 0f), new Vector2(10f, 0f) };
        // Each brick carries 7 bonus points, the value reported when it is emptied.
        brick.AddComponent<EnemiesInBrickManager>().BonusPoints = 7;
        WorldBrickDefinition definition = brick.AddComponent<WorldBrickDefinition>();
        definition.difficulty = difficulty;
        GameObject point = new GameObject("EnemyPoint");
        point.transform.SetParent(brick.transform);
        // The enemy point sits 5 into the brick and 1 up.
        point.transform.localPosition = new Vector3(5f, 1f, 0f);
        definition.spawnPoints = new[] { point.transform };
        definition.spawnableElementTypes = new[] { Types.Enemy_Flying_Bird };
        return brick.GetComponent<PoolableObject>();
    }

    static Transform At(float x)
    {
        Transform limit = new GameObject("Limit").transform;
        limit.position = new Vector3(x, 0f, 0f);
        return limit;
    }

    static float Left(GameObject brick)
    {
        // A brick's position is its left edge, because its edge points start at 0.
        return brick.transform.position.x;
    }

    [Fact]
    public void TheWorldMovesOnlyWhileStartedAndByTheBulletTimeCoefficient()
    {
        int moving = 0, stopped = 0;
        world.OnWorldIsMovingEvent.AddListener(() => moving++);
        world.OnWorldIsStoppedEvent.AddListener(() => stopped++);
        EngineHost.Step(30);
        // The world has not been started, so 30 steps leave it at x 0.
        Assert.Equal(0f, world.transform.position.x);

        variables.CurrentBulletTimeCoef = 0.5f;
        world.StartMoving();
        EngineHost.Step(60);
        // Speed 10 times coefficient 0.5 gives 5 units a second; -5 after 60 steps means 60 steps
        // make one second here.
        Assert.Equal(-5f, world.transform.position.x, 3);

        // The toggle stops the world and OnRecover starts it again. StartMoving and OnRecover each
        // raise the moving event, and the toggle raises the stopped event, giving 2 and 1.
        world.ToggleWordlMoving();
        EngineHost.Step(60);
        Assert.Equal(-5f, world.transform.position.x, 3);
        Assert.False(variables.WorldIsMoving);
        world.OnRecover();
        Assert.True(variables.WorldIsMoving);
        Assert.Equal(new[] { 2, 1 }, new[] { moving, stopped });
    }

    [Fact]
    public void SpawnedBricksFollowTheLastOneAndFitTheLevel()
    {
        // With the tutorial unseen, the tutorial spawner is the one chosen.
        variables.TutorialAlreadySeen = false;
        world.SetBrickSpawnerScript();
        world.StartBrickSpawner();
        EngineHost.Step();
        // Bricks start at 0, 10 and 20. The next one would start at 30, past the front limit at
        // 25.
        Assert.Equal(new[] { 0f, 10f, 20f }, spawned.ConvertAll(Left));
        Assert.All(spawned, brick => Assert.Equal(Types.Brick_Tutorial_00, brick.GetComponent<PoolableObject>().PrefabType));

        world.SwitchTutoToWorldBrickSpawnerScript();
        // Performance level 3 picks only the difficulty 3 brick.
        world.UpdateCurrentPerformanceLevel(3);
        world.StartMoving();
        // Moving for 120 steps makes room for exactly two world bricks, each placed 10 after the
        // one before.
        EngineHost.Step(120);
        List<GameObject> worldBricks = spawned.FindAll(brick => brick.GetComponent<PoolableObject>().PrefabType == Types.Brick_World_00);
        Assert.Equal(2, worldBricks.Count);
        for (int i = 1; i < spawned.Count; i++)
        {
            Assert.Equal(Left(spawned[i - 1]) + 10f, Left(spawned[i]), 3);
        }
        Assert.All(worldBricks, brick => Assert.Equal(3, brick.GetComponent<WorldBrickDefinition>().difficulty));
        // Each brick's bird stands at its spawn point, 5 right of the brick's left edge.
        Assert.All(worldBricks, brick => Assert.Equal(Left(brick) + 5f, brick.GetComponentInChildren<EnemyStateController>().transform.position.x, 3));
    }

    [Fact]
    public void BricksAreGivenBackOnceBehindWithTheirContentAndTheirEnemiesAreRelayed()
    {
        int deaths = 0, scorings = 0, pooled = 0;
        var bonuses = new List<int>();
        world.OnAnyEnemyDeadEvent.AddListener(() => deaths++);
        world.OnScoringForEnemyDamagedEvent.AddListener(data => scorings++);
        world.OnBrickEmptiedEvent.AddListener(bonuses.Add);
        world.SetBrickSpawnerScript();
        world.StartBrickSpawner();
        EngineHost.Step();
        // The bird in the second brick is killed directly. The world relays its death and its
        // scoring, and the emptied brick's 7 bonus points.
        EnemyStateController killed = spawned[1].GetComponentInChildren<EnemyStateController>();
        killed.OnDamagedByCharacter(new ScoringModel.ActionScoringData());
        killed.GetComponent<EnemyOnDamage>().DeathAnimationEnded();
        Assert.Equal(new[] { 1, 1 }, new[] { deaths, scorings });
        Assert.Equal(new[] { 7 }, bonuses);
        // The dead bird goes back under its pool.
        Assert.Equal("SpawnableElementPool", killed.transform.parent.name);

        GameObject first = spawned[0];
        EnemyStateController alive = first.GetComponentInChildren<EnemyStateController>();
        first.GetComponent<PoolableObject>().OnObjectPooledEvent.AddListener(() => pooled++);
        world.StartMoving();
        // After 160 steps the first brick is behind the back limit and back in BrickPool. Its
        // living bird was returned to its pool with it.
        EngineHost.Step(160);
        Assert.Equal("BrickPool", first.transform.parent.name);
        Assert.Equal("SpawnableElementPool", alive.transform.parent.name);
        EngineHost.Step(60);
        Assert.Equal(7, spawned.Count);
        // 60 steps later the pooled brick comes back as the seventh spawned, active again, after
        // being pooled only once.
        Assert.Same(first, spawned[6]);
        Assert.True(first.activeSelf);
        Assert.Equal(1, pooled);
    }

    [Fact]
    public void TheLevelEndIsReachedOnceWhenNoBrickIsLeftForTheLevel()
    {
        int ends = 0;
        world.OnLevelEndReachedEvent.AddListener(() => ends++);
        // The only brick left is difficulty 2. Two starts still end the level only once, and
        // nothing is spawned.
        pools.BrickPool.objectPrefabs = new[] { Brick(Types.Brick_World_00, 2) };
        world.SetBrickSpawnerScript();
        world.StartBrickSpawner();
        EngineHost.Step(10);
        world.StartBrickSpawner();
        EngineHost.Step(10);
        Assert.Equal(1, ends);
        Assert.Empty(spawned);
    }
}
