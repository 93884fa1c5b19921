/*
 * Builds a minimal world by hand instead of loading the scene: a GamePlayVariables with set
 * gravity and force values, pools holding the arrow prefab and two sound prefabs, and a lone bow
 * whose lost arrows are counted. Arrows are fired either by Shoot, which moves the bow and calls
 * ArcherReleaseBow directly, or by Drag, a pointer press, move and release fed to the host. Zone
 * boxes on named layers and an Enemy with head and body hit boxes set up the collisions. Results
 * are read from the controllers' events and from the arrows found in the scene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using T = PoolableObject.Types;
using static Rig;

/// <summary>
/// Shooting and enemies: the shot area's drag through ArcherBowStateController, arrows from the
/// ProjectilePool through ArrowWeaponController into enemies' hit boxes, the ground and the off
/// limits, and an enemy's death through EnemiesInBrickManager.
/// </summary>
[Collection("Engine")]
public class ShootingTests
{
    readonly ArcherBowScript bow;
    int lost;

    public ShootingTests()
    {
        // xUnit creates a new instance for each test, so this whole setup, from the engine reset
        // on, runs again before every test.
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", Path.Combine(Path.GetTempPath(), "shooting-tests-prefs"));
        EngineHost.Reset();
        GamePlayVariables variables = new GameObject("Variables").AddComponent<GamePlayVariables>();
        variables.WorldGravity = 20f;
        variables.iPadRatioForceCoef = 1f;
        variables.forceMultiplier = new Vector2(300f, 300f);
        variables.maxBowForce = 30f;

        GameObject pools = new GameObject("Pools");
        // Components added to an inactive object do not Awake until it is activated, so the pools
        // only start once every prefab list is set.
        pools.SetActive(false);
        PoolManager poolManager = pools.AddComponent<PoolManager>();
        poolManager.AudioPool = pools.AddComponent<AudioPool>();
        poolManager.AudioPool.objectPrefabs = new[] { Sfx(T.SFX_bend_bow), Sfx(T.SFX_shot_classic) };
        poolManager.SpawnableElementPool = pools.AddComponent<SpawnableElementPool>();
        poolManager.SpawnableElementPool.objectPrefabs = new PoolableObject[0];
        poolManager.ProjectilePool = pools.AddComponent<ProjectilePool>();
        GameObject arrow = Prefab(T.Arrow);
        // The body is kinematic, so Unity's own gravity and forces do not move the arrow.
        arrow.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        arrow.AddComponent<TrailRenderer>();
        arrow.AddComponent<Animator>();
        arrow.AddComponent<ArcherArrowCustomPhysic>();
        Child(arrow, "Sprite").AddComponent<SpriteRenderer>();
        GameObject detector = Child(arrow, "Detector");
        detector.AddComponent<ArrowCollisionDetector>();
        detector.AddComponent<CircleCollider2D>().isTrigger = true;
        arrow.AddComponent<ArrowWeaponController>();
        poolManager.ProjectilePool.objectPrefabs = new[] { arrow.GetComponent<PoolableObject>() };
        pools.SetActive(true);

        bow = new GameObject("Bow").AddComponent<ArcherBowScript>();
        bow.bowPlayerCanShoot = true;
        // Counts the arrows the bow reports lost. It is shared by each test through the instance.
        bow.OnArrowLostEvent.AddListener(() => lost++);
    }

    [Fact]
    public void AReleaseUnderTheMinimumDelayDoesNotFireAndMultipleShotFiresTheVolley()
    {
        GameObject inputs = new GameObject("Inputs");
        inputs.SetActive(false);
        MobileInputs mobileInputs = inputs.AddComponent<MobileInputs>();
        // The private input areas are set by reflection while the object is inactive, before its
        // components start.
        Set(mobileInputs, "_shotArea", Child(inputs, "Shot", typeof(RectTransform)).AddComponent<MobileJoyPad.ShotArea>());
        Set(mobileInputs, "_tapArea", Child(inputs, "Tap", typeof(RectTransform)).AddComponent<MobileJoyPad.TapArea>());
        Set(new GameObject("InputManager").AddComponent<InputManager>(), "mobileInputs", mobileInputs);
        inputs.SetActive(true);
        ArcherBowStateController archer = Archer();
        int fired = 0;
        archer.OnProjectileFiredEvent.AddListener(() => fired++);

        // A drag is a press at (300,900), a move to (200,800) and a release, spread over six
        // steps.
        Drag();
        Assert.Equal(1, fired);
        // A second drag right after the first does not fire, because the minimum delay since the
        // last shot has not passed.
        Drag();
        Assert.Equal(1, fired);

        // After 60 steps the delay has passed, so the next drag fires.
        EngineHost.Step(60);
        archer.IsMultipleShotActive = true;
        Drag();
        Assert.Equal(2, fired);
        ProjectileGroup volley = UnityEngine.Object.FindObjectOfType<ProjectileGroup>();
        // The multiple shot fires one group of three arrows, each with a different vertical force.
        Assert.Equal(3, volley.arrows.Count);
        Assert.Equal(3, volley.arrows.Select(a => a.GetComponent<ArcherArrowCustomPhysic>().AppliedVerticalForce).Distinct().Count());
    }

    [Fact]
    public void HeadAndBodyHitsScoreApartAndTheEnemyDiesAtZeroHitPointsReportedOnce()
    {
        EnemiesInBrickManager brick = new GameObject("Brick").AddComponent<EnemiesInBrickManager>();
        EnemyStateController enemy = Enemy(brick);
        // An off-limit wall at x 9, beyond the enemy at x 6, catches any arrow that passes the
        // enemy.
        Zone("OffLimit", new Vector3(9f, 0f, 0f), new Vector2(1f, 10f));
        List<bool> hits = new List<bool>();
        int emptied = 0, dead = 0, reported = 0;
        enemy.OnEnemyDamagedEvent.AddListener(data => hits.Add(data.isHeadshot));
        brick.OnBrickEmptiedEvent.AddListener(b => emptied++);
        enemy.OnEnemyDeadRegisterEvent.AddListener(e => reported++);
        enemy.OnEnemyDeadEvent.AddListener(() => dead++);

        // Three shots straight right at the enemy: y 1.5 meets the head box, y 0 the body. With 2
        // hit points the enemy dies on the second hit, and the third arrow flies on to the wall,
        // where it is lost.
        foreach (float y in new[] { 1.5f, 0f, 0f })
        {
            Shoot(new Vector2(20f, 0f), y);
            EngineHost.Step(30);
        }
        Assert.Equal(new[] { true, false }, hits);
        Assert.Equal(1, dead);
        // The brick is not emptied right away; 30 more steps are needed.
        Assert.Equal(0, emptied);
        Assert.Equal(1, lost);

        EngineHost.Step(30);
        Assert.Equal(1, emptied);
        Assert.False(enemy.gameObject.activeSelf);
        // The end of the death animation is called directly, and only then is the death
        // registered.
        enemy.GetComponent<EnemyOnDamage>().DeathAnimationEnded();
        Assert.Equal(1, reported);
    }

    [Theory]
    [InlineData("Ground")]
    [InlineData("OffLimit")]
    public void AnArrowIsLostOnTheGroundWhereItSticksAndOffLimitsWhereItIsPooled(string layer)
    {
        ProjectilesInBrickManager brick = new GameObject("Brick").AddComponent<ProjectilesInBrickManager>();
        // A zone 20 wide at y -3, made a child of the brick.
        Zone(layer, new Vector3(0f, -3f, 0f), new Vector2(20f, 1f)).transform.SetParent(brick.transform);

        for (int i = 0; i < 2; i++)
        {
            // Two shots straight down, each lost when it reaches the zone.
            Shoot(new Vector2(0f, -20f), 0f);
            EngineHost.Step(30);
        }
        Assert.Equal(2, lost);
        // On the ground both arrows stay active, stuck in place. Off limits they are already back
        // in the pool, so none is found.
        Assert.Equal(layer == "Ground" ? 2 : 0, Arrows().Length);
        // Removing the brick's projectiles pools the stuck arrows too.
        brick.RemoveProjectilesInBrick();
        Assert.Empty(Arrows());
    }

    [Fact]
    public void AnArrowOnAHazardShrinksItsTrailBeforeItIsPooledAndThatPoolingSparesItsNextFlight()
    {
        ProjectilesInBrickManager brick = new GameObject("Brick").AddComponent<ProjectilesInBrickManager>();
        GameObject spike = Zone("Ground", new Vector3(0f, -3f, 0f), new Vector2(20f, 1f));
        // The ground zone also carries a hazard, which delays the arrow's pooling.
        spike.AddComponent<HazardWeaponCollision>();
        spike.transform.SetParent(brick.transform);

        Shoot(new Vector2(0f, -20f), 0f);
        ArrowWeaponController arrow = Arrows().Single();
        // Steps until the arrow stops flying, at most 60 steps, then 5 more. The arrow is still
        // active because its delayed pooling is not yet due.
        for (int i = 0; i < 60 && arrow.isFlying; i++) EngineHost.Step();
        EngineHost.Step(5);
        Assert.True(arrow.gameObject.activeSelf);

        // Pooled with its brick, it flies again before the hazard's delayed pooling is due.
        brick.RemoveProjectilesInBrick();
        // Fired again from y 5 toward the right. The pool hands back the same arrow.
        Shoot(new Vector2(20f, 0f), 5f);
        Assert.Same(arrow, Arrows().Single());
        EngineHost.Step(40);
        // 40 steps on, past when the hazard's pooling would have been due, the arrow is still
        // active and flying.
        Assert.True(arrow.gameObject.activeSelf && arrow.isFlying);
    }

    static GameObject Zone(string layer, Vector3 position, Vector2 size)
    {
        GameObject zone = new GameObject(layer);
        // The object is named after its layer, and that layer has to exist in the project's layer
        // list.
        zone.layer = LayerMask.NameToLayer(layer);
        zone.transform.position = position;
        zone.AddComponent<BoxCollider2D>().size = size;
        return zone;
    }

    static ArrowWeaponController[] Arrows() => UnityEngine.Object.FindObjectsOfType<ArrowWeaponController>();

    void Shoot(Vector2 force, float y)
    {
        bow.transform.position = new Vector3(0f, y, 0f);
        // Only the force and the bow's height vary between shots; every other argument is fixed.
        bow.ArcherReleaseBow(force, Vector2.zero, Vector2.zero, Vector2.one, 100f, 0f, 0f, 0f, false, false, false);
    }

    static EnemyStateController Enemy(EnemiesInBrickManager brick)
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.SetActive(false);
        // At x 6, with the head box 1.5 above the body box, so shots at y 0 and y 1.5 each hit
        // only one box.
        enemy.transform.position = new Vector3(6f, 0f, 0f);
        enemy.AddComponent<PoolableObject>();
        enemy.AddComponent<SpriteRenderer>();
        EnemyStateController controller = enemy.AddComponent<EnemyStateController>();
        // 2 hit points, set by reflection on a private field.
        Set(controller, "maxHitPoints", 2);
        // The Death clip fires DeathAnimationEnded at its time of 1.
        Animator.HostAddClipEvent(enemy.GetComponent<Animator>(), "Death", 1f, "DeathAnimationEnded");
        foreach (bool head in new[] { true, false })
        {
            GameObject hitBox = Child(enemy, head ? "Head" : "Body");
            hitBox.transform.localPosition = new Vector3(0f, head ? 1.5f : 0f, 0f);
            hitBox.AddComponent<BoxCollider2D>();
            hitBox.AddComponent<EnemyBodyTakeDamage>();
            hitBox.AddComponent<EnemyWeakPointScore>().headHitBox = head;
        }
        enemy.SetActive(true);
        // The enemy is registered with the brick only after it has been activated.
        brick.RegisterEnemy(controller);
        return controller;
    }

    static void Drag()
    {
        EngineHost.PointerDown(new Vector2(300f, 900f));
        EngineHost.Step();
        EngineHost.PointerMove(new Vector2(200f, 800f));
        EngineHost.Step(3);
        EngineHost.PointerUp();
        EngineHost.Step(2);
    }

    /// <summary>
    /// The archer of Rig.Archer with its bow, in the air.
    /// </summary>
    static ArcherBowStateController Archer()
    {
        // Assigned inside the setup callback so that it can be handed to the bow state once the
        // archer is built.
        ArcherTrajectoryPrediction prediction = null;
        ArcherCharacterStateController character = Archer<ArcherCharacterStateController>(archer =>
        {
            Set(archer.AddComponent<ArcherDualAnimation>(), "upperBody", Child(archer, "Upper").transform);
            archer.AddComponent<ArcherBowScript>();
            prediction = archer.AddComponent<ArcherTrajectoryPrediction>();
            Set(prediction, "predictionPointPrefab", new GameObject("Point"));
        });
        ArcherBowStateController bowState = character.GetComponent<ArcherBowStateController>();
        Set(bowState, "archerTrajectoryPredictionScript", prediction);
        // Activated and stepped once before touch input and shooting are allowed.
        character.gameObject.SetActive(true);
        EngineHost.Step();
        character.ControllerPlayerCanInputTouch = true;
        character.ControllerPlayerCanShoot = true;
        return bowState;
    }

}
