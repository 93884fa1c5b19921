/*
 * Builds a small game world in the constructor and drives GenericCharacterStateController through
 * jumps, landings and a hazard hit, stepping the engine frame by frame. The constructor resets the
 * engine, sets the gameplay variables and the audio and FX pools, lays a Ground-layer edge from x
 * -50 to 50 at y 0, and activates an archer built by Rig.Archer. Each test then calls
 * TryStateChange or Recover, steps the engine, and reads the state, position, vertical force or
 * event counters. Rig holds the builders and a reflection setter that the other test classes also
 * use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using States = GenericCharacterStateController.CharacterStates;
using static Rig;

/// <summary>
/// The character's rules through GenericCharacterStateController's state machine, joined to its
/// components over a brick's ground at y 0.
/// </summary>
[Collection("Engine")]
public class ArcherTests
{
    /// <summary>
    /// previousState is not visible from outside, so this subclass exposes it for the landing test.
    /// </summary>
    class Probe : GenericCharacterStateController
    {
        public States Previous { get { return previousState; } }
    }

    readonly Probe character;
    int dying, dead;

    public ArcherTests()
    {
        // Points stored preferences at a fixed temp folder, and the engine is reset before
        // anything is built, so each test starts from a fresh world.
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", Path.Combine(Path.GetTempPath(), "archer-tests-prefs"));
        EngineHost.Reset();
        GamePlayVariables variables = new GameObject("Variables").AddComponent<GamePlayVariables>();
        variables.WorldGravity = 20f;
        // An empty curve is passed in as the jump curve, so these tests do not depend on a shaped
        // curve.
        variables.JumpVerticalForceOverTimeCurve = new AnimationCurve();

        GameObject pools = new GameObject("Pools");
        // Inactive while its pools and prefab lists are assigned; in Unity's model the components'
        // Awake and OnEnable run only on activation, so the pools start with their prefabs already
        // in place.
        pools.SetActive(false);
        PoolManager poolManager = pools.AddComponent<PoolManager>();
        poolManager.AudioPool = pools.AddComponent<AudioPool>();
        poolManager.AudioPool.objectPrefabs = new[] { Sfx(PoolableObject.Types.SFX_jump), Sfx(PoolableObject.Types.SFX_landing_jump) };
        poolManager.FxPool = pools.AddComponent<FxPool>();
        poolManager.FxPool.objectPrefabs = new[] { Sfx(PoolableObject.Types.Fx_landingSnow) };
        pools.SetActive(true);

        GameObject brick = new GameObject("Brick_A");
        brick.layer = LayerMask.NameToLayer("Ground");
        brick.AddComponent<PoolableObject>();
        brick.AddComponent<ColliderSortingLayer>();
        brick.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(-50f, 0f), new Vector2(50f, 0f) };

        character = Archer<Probe>(null);
        // A trigger on Body is what lets a plain box hazard register: Physics2D.UpdateTriggers
        // only pairs colliders when at least one of them is a trigger.
        character.transform.Find("Body").gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        // groundLayer is a private field, so it is written through reflection, cast to LayerMask
        // to match the field's type.
        Set(character.GetComponent<CharacterStayOnGround>(), "groundLayer", (LayerMask)LayerMask.GetMask("Ground"));
        character.OnCharacterIsDying.AddListener(() => dying++);
        character.OnCharacterIsDead.AddListener(() => dead++);
        character.gameObject.SetActive(true);
        // One step runs the newly activated components before the character is told to move
        // forward.
        EngineHost.Step();
        character.CharacterIsMovingForward = true;
    }

    [Fact]
    public void JumpRisesAndTheSecondJumpNeedsDoubleJumpUntilLanding()
    {
        character.TryStateChange(States.jumping);
        EngineHost.Step(5);
        Assert.True(character.transform.position.y > 1.2f);
        float force = character.CurrentVerticalForce;
        // A second jump in mid-air leaves the force unchanged while _canDoubleJump is false.
        character.TryStateChange(States.jumping);
        Assert.Equal(force, character.CurrentVerticalForce);

        Set(character, "_canDoubleJump", true);
        character.TryStateChange(States.jumping);
        Assert.Equal(8f, character.CurrentVerticalForce);
        // Two frames after the double jump the force has fallen below 8, and a third jump does not
        // restore it.
        EngineHost.Step(2);
        character.TryStateChange(States.jumping);
        Assert.True(character.CurrentVerticalForce < 8f);

        // Landing re-enables the double jump, so after a fresh jump the second one sets the force
        // back to 8.
        StepUntil(() => character.currentState == States.landing);
        character.TryStateChange(States.jumping);
        EngineHost.Step(2);
        character.TryStateChange(States.jumping);
        Assert.Equal(8f, character.CurrentVerticalForce);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LandingPutsTheFeetOnTheBrickAndRedirectsToWalkingOrStopped(bool movingForward)
    {
        character.TryStateChange(States.jumping);
        character.CharacterIsMovingForward = movingForward;
        Assert.Equal(States.jumping, character.currentState);
        StepUntil(() => character.currentState == States.landing);
        Assert.Equal(movingForward ? States.walking : States.stopped, character.Previous);
        // 0.84 is the pivot's height above the feet, so the feet rest on the brick's top at y 0.
        Assert.Equal(0.84f, character.transform.position.y, 3);
        Assert.Equal(0.84f, character.lastLandedPosY, 3);
        Assert.Equal("Brick_A", character.lastLandedBrickName);
    }

    [Fact]
    public void AHitDiesAfterTheDamageAnimationAndTheRecoveryIsInvincibleForFourSeconds()
    {
        int recovered = 0;
        character.RecoverFinishEvent.AddListener(() => recovered++);
        // Recover places the character here: x 2 and the standing height 0.84 give the expected
        // (2, 0.84, 0).
        character.reviveXPos = 2f;
        GameObject spike = Hazard();
        EngineHost.Step();
        Assert.Equal(States.dying, character.currentState);
        Assert.Equal(ReviveMenu.DeathType.HitBySpike, character.deathType);
        spike.SetActive(false);
        // Seventy frames cover the damage animation; by then OnCharacterIsDying and
        // OnCharacterIsDead have each fired exactly once.
        EngineHost.Step(70);
        Assert.Equal(new[] { 1, 1 }, new[] { dying, dead });
        character.Recover();
        Assert.Equal(new Vector3(2f, 0.84f, 0f), character.transform.position);
        Assert.True(character.IsInvincible);
        character.CharacterIsMovingForward = true;
        Assert.Equal(States.walking, character.currentState);
        // The hazard is put back onto the recovering character, but while IsInvincible is set the
        // new contact does not kill, and the character keeps walking.
        spike.transform.position = character.transform.position;
        spike.SetActive(true);
        EngineHost.Step(2);
        Assert.Equal(States.walking, character.currentState);

        StepUntil(() => recovered == 1);
        Assert.False(character.IsInvincible);
        // A pair that stays overlapping sends no second OnTriggerEnter2D. Switching the spike off
        // for one step and on again ends that pair and starts a new one, so a fresh enter arrives
        // once invincibility has ended.
        spike.SetActive(false);
        EngineHost.Step();
        spike.SetActive(true);
        EngineHost.Step();
        Assert.Equal(States.dying, character.currentState);
        Assert.Equal(2, dying);
    }

    GameObject Hazard()
    {
        GameObject spike = new GameObject("Spike");
        spike.AddComponent<HazardController>();
        spike.AddComponent<BoxCollider2D>();
        spike.transform.position = character.transform.position;
        return spike;
    }

    static void StepUntil(Func<bool> condition)
    {
        // The loop stops at 600 frames, so a condition that never comes true fails the assertion
        // instead of hanging the test.
        for (int frame = 0; frame < 600 && !condition(); frame++)
        {
            EngineHost.Step();
        }
        Assert.True(condition());
    }
}

/// <summary>
/// Builders shared by the character, shooting and world tests.
/// </summary>
static class Rig
{
    /// <summary>
    /// An inactive archer with its feet at y 0: the parts GenericCharacterStateController finds,
    /// those addParts adds, then T.
    /// </summary>
    public static T Archer<T>(Action<GameObject> addParts) where T : GenericCharacterStateController
    {
        GameObject archer = new GameObject("Archer");
        // The archer stays inactive until every part and private field is in place; the caller
        // activates it.
        archer.SetActive(false);
        // The root sits at y 0.84 and Feet at local y -0.84, which puts the feet at world y 0, on
        // the brick.
        archer.transform.position = new Vector3(0f, 0.84f, 0f);
        Transform feet = Child(archer, "Feet").transform;
        feet.localPosition = new Vector3(0f, -0.84f, 0f);
        Child(archer, "Body").AddComponent<CharacterTakeDamage>();
        Child(archer, "DarkZoneSensor").AddComponent<CharacterEnterDarkZone>();
        archer.AddComponent<PoolableObject>();
        CharacterSelectable selectable = archer.AddComponent<CharacterSelectable>();
        selectable.locked = false;
        Set(selectable, "lockGroup", new GameObject("Lock"));
        archer.AddComponent<CharacterAnticipateGroundContact>();
        // Extra parts are added before T, so they are already on the object when T is attached.
        addParts?.Invoke(archer);
        T character = archer.AddComponent<T>();
        Set(character, "_meshRenderers", new List<MeshRenderer>());
        Set(character, "spineFollowers", new SpineAnimationFollower[0]);
        Set(character, "_feetOfTheCharacter", feet.gameObject);
        character._dashSnowParticles = archer.AddComponent<ParticleSystem>();
        // Ground checks use only the feet transform.
        archer.GetComponent<CharacterStayOnGround>().groundCheckList = new[] { feet };
        return character;
    }

    /// <summary>
    /// An inactive prefab of the type, for the pools.
    /// </summary>
    public static GameObject Prefab(PoolableObject.Types type)
    {
        GameObject prefab = new GameObject(type.ToString());
        prefab.SetActive(false);
        prefab.AddComponent<PoolableObject>().PrefabType = type;
        return prefab;
    }

    public static PoolableObject Sfx(PoolableObject.Types type) => Prefab(type).AddComponent<SfxLauncher>().GetComponent<PoolableObject>();

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    public static void Set(object target, string field, object value)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        Type type = target.GetType();
        // GetField on a derived type does not return a private field declared on a base class, so
        // the walk climbs BaseType until one declares it. If no class declares the name, type
        // becomes null and the next GetField call throws.
        while (type.GetField(field, all) == null)
            type = type.BaseType;
        type.GetField(field, all).SetValue(target, value);
    }
}
