using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using States = GenericCharacterStateController.CharacterStates;

/// <summary>
/// Aiming and shooting, jumping and the world, played from the title menu through the example's
/// scene (tutorial already seen, one kind of brick pinned) as the host does.
/// </summary>
[Collection("Engine")]
public class PlayTests
{
    const string FlatShot = "move 100 407", Unlocked = "i\tObjective0\t1\ni\tObjective1\t1\ni\tObjective2\t1\n";

    static ScoringModel Scoring => GameManager.singleton.GetComponent<ScoringModel>();

    static void Begin(string brick, string prefs = "", string archer = null)
    {
        SceneRun.Start(dir => File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "i\tTUTORIAL_ALREADY_SEEN_PREF\t1\n" + prefs));
        Random.InitState(5);
        if (brick != null)
        {
            Pin(brick);
        }
        if (archer != null)
        {
            SceneRun.Play("click Characters/" + archer + "/Stone");
        }
        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 60");
    }

    static void Pin(string brick) =>
        GamePlayVariables.Instance.onlyBrickInstantiated = PoolManager.Instance.BrickPool.objectPrefabs.First(p => p.name == brick);

    static void Shoot(string move, int framesAfter) => SceneRun.Play("down 400 500", move, "up", "frames " + framesAfter);

    static ArcherCharacterStateController Archer(string name = "Archer0") => SceneRun.Find(name).GetComponent<ArcherCharacterStateController>();

    static SpriteRenderer[] Points(bool hidden = false) =>
        SceneRun.Find("ScoringUI/TrajectoryDots/Archer0").GetComponentsInChildren<SpriteRenderer>(hidden);

    static float HighestFeet(string archer, int frames)
    {
        float y = 0f;
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Step();
            y = Mathf.Max(y, Archer(archer).transform.position.y);
        }
        return y;
    }

    [Fact]
    public void ADragDrawsTheBowWithItsPreviewAndArrowsOrStonesKillByKind()
    {
        Begin("Brick_Plain");
        SceneRun.Play("frames 1", "down 400 500", "move 169 269", "frames 3");
        SpriteRenderer[] high = Points();
        Assert.Equal(GamePlayVariables.Instance.predictionPointsNumber, high.Length);
        float highY = high[5].transform.position.y;
        SceneRun.Play(FlatShot, "frames 1");
        Assert.True(Points()[5].transform.position.y < highY - 1f);

        // The flat shot head-shots the bird; a shot from a jump misses above it and the next one,
        // under a second later and from afar, kills the next bird.
        SceneRun.Play("up", "frames 115");
        Assert.Empty(Points());
        Assert.Equal(new[] { 1, 1 }, new[] { Scoring.headRunCounter, Scoring.killRunCounter });
        SceneRun.Play("key Space");
        Shoot(FlatShot, 40);
        Shoot(FlatShot, 60);
        Assert.Equal(new[] { 1, 1, 1, 1, 2 },
            new[] { Scoring.headRunCounter, Scoring.jumpRunCounter, Scoring.quickRunCounter, Scoring.longRunCounter, Scoring.killRunCounter });
        Assert.DoesNotContain(Object.FindObjectsOfType<ArrowWeaponController>(), a => a.isFlying);

        // The second archer throws stones: over a bird, then back at it.
        Begin("Brick_Plain", Unlocked, "Archer1");
        SceneRun.Play("frames 129", "key Space", "frames 50");
        Shoot("move 700 440", 0);
        Assert.IsType<TrollStoneWeaponController>(Object.FindObjectOfType<ArrowWeaponController>());
        SceneRun.Play("frames 60");
        Assert.Equal(new[] { 1, 1 }, new[] { Scoring.reverseRunCounter, Scoring.killRunCounter });
    }

    [Fact]
    public void ATapJumpsOverAGapAFallKillsUnlessTheReviveFloorHoldsAndOnlyTheSecondArcherDoubleJumps()
    {
        Begin("Brick_Gap", "i\tTOTAL_COIN\t1000\n");
        SceneRun.Play("frames 74", "down 1700 500", "up");
        Assert.Equal(States.jumping, Archer().currentState);
        Assert.True(HighestFeet("Archer0", 60) > 3f);
        Assert.Equal(0f, Archer().transform.position.y, 2);
        Assert.Equal("Brick_Gap(Clone)", Archer().lastLandedBrickName);
        SceneRun.Play("frames 100");
        Assert.Equal(ReviveMenu.DeathType.FallToDeath, Archer().deathType);

        // Revived, the floor carries the archer over the gaps for a while, then is gone.
        SceneRun.Play("click ReviveCanvas/Pay", "frames 300");
        Assert.Equal(States.walking, Archer().currentState);
        Assert.Equal(0f, Archer().transform.position.y, 2);
        SceneRun.Play("frames 400");
        Assert.Equal(States.dying, Archer().currentState);

        // A second tap in the air: ignored by the first archer, a double jump for the second.
        Begin("Brick_PowerUps");
        SceneRun.Play("key Space", "frames 6", "key Space");
        Assert.True(HighestFeet("Archer0", 40) < 3.5f);
        Begin("Brick_PowerUps", Unlocked, "Archer1");
        SceneRun.Play("key Space", "frames 6", "key Space");
        Assert.True(HighestFeet("Archer1", 40) > 4f);
        // Its jump left is refused once it falls to death.
        Begin("Brick_Gap", Unlocked, "Archer1");
        for (int i = 0; i < 300 && Archer("Archer1").currentState != States.falling_to_death; i++) EngineHost.Step();
        SceneRun.Play("key Space");
        Assert.Equal(States.falling_to_death, Archer("Archer1").currentState);
    }

    [Fact]
    public void TheWorldSpawnsBricksByPerformanceDarkZonesChangeTheHudAndPayAGroupKillAndSpitsAttack()
    {
        Begin(null);
        List<GameObject> spawned = new List<GameObject>();
        Object.FindObjectOfType<WorldBrickSpawner>().OnNewBrickSpawnedEvent.AddListener(spawned.Add);
        GamePlayVariables.Instance.runTime = 80f;
        SceneRun.Play("frames 130");
        Assert.NotEmpty(spawned);
        Assert.All(spawned, brick => Assert.True(brick.GetComponent<WorldBrickDefinition>().difficulty >= 2));

        // Two birds over a dark zone, both shot: the zone darkens the HUD, the camera and the
        // music until the group kill pays its bonus and lightens them again.
        Begin("Brick_Dark");
        Shoot("move 169 346", 24);
        Shoot("move 169 300", 12);
        Assert.True(SceneRun.Find("Archer0/Sensor").GetComponent<CharacterEnterDarkZone>().isInDarkZone);
        AudioSource darkMusic = SceneRun.Find("Music/DarkZone").GetComponent<AudioSource>();
        Camera camera = SceneRun.Find("MainCamera").GetComponent<Camera>();
        Color idle = camera.backgroundColor;
        SceneRun.Play("frames 20");
        Assert.True(darkMusic.volume > 0f && camera.backgroundColor.b < idle.b);
        Assert.NotEqual(Color.white, SceneRun.Find("ScoringUI/Score").GetComponent<UnityEngine.UI.Text>().color);
        Assert.NotEqual(Color.white, Points(true)[0].color);
        SceneRun.Play("frames 40");
        Assert.Equal(new[] { 2, 1 }, new[] { Scoring.killRunCounter, Scoring.groupKillRunCounter });
        SceneRun.Play("frames 150");
        Assert.Equal(0f, darkMusic.volume);
        Assert.Equal(Color.white, SceneRun.Find("ScoringUI/Score").GetComponent<UnityEngine.UI.Text>().color);
        Assert.Equal(Color.white, Points(true)[0].color);

        // Side by side dark zones, not cleared: the dark lasts into the second one.
        Begin("Brick_Dark");
        SceneRun.Play("frames 240");
        Assert.True(SceneRun.Find("Archer0/Sensor").GetComponent<CharacterEnterDarkZone>().isInDarkZone);
        Assert.True(SceneRun.Find("Music/DarkZone").GetComponent<AudioSource>().volume > 0f);
        Assert.True(SceneRun.Find("MainCamera").GetComponent<Camera>().backgroundColor.b < idle.b);

        // A dark brick cleared before the archer reaches it darkens all the same, and leaving it
        // lightens all again.
        Begin("Brick_PowerUps");
        idle = SceneRun.Find("MainCamera").GetComponent<Camera>().backgroundColor;
        Pin("Brick_Dark");
        Object.FindObjectOfType<WorldBrickSpawner>().OnNewBrickSpawnedEvent.AddListener(brick => Pin("Brick_PowerUps"));
        SceneRun.Play("frames 379");
        Shoot("move 169 346", 24);
        Shoot("move 169 300", 100);
        Assert.Equal(1, Scoring.groupKillRunCounter);
        Assert.False(SceneRun.Find("Archer0/Sensor").GetComponent<CharacterEnterDarkZone>().isInDarkZone);
        SceneRun.Play("frames 40");
        darkMusic = SceneRun.Find("Music/DarkZone").GetComponent<AudioSource>();
        Assert.True(darkMusic.volume > 0f);
        SceneRun.Play("frames 240");
        Assert.Equal(0f, darkMusic.volume);
        Assert.Equal(idle, SceneRun.Find("MainCamera").GetComponent<Camera>().backgroundColor);
        Assert.Equal(Color.white, SceneRun.Find("ScoringUI/Score").GetComponent<UnityEngine.UI.Text>().color);

        // Spits fly at the archer from their bricks: one shot down, the next one kills.
        Begin("Brick_Spit");
        Assert.Contains(Object.FindObjectsOfType<EnemySpiterProjectileWeaponController>(), spit => spit.transform.position.x < 12f);
        Shoot("move 100 460", 40);
        Assert.DoesNotContain(Object.FindObjectsOfType<EnemySpiterProjectileWeaponController>(), spit => spit.transform.position.x < 5f);
        Assert.Equal(States.walking, Archer().currentState);
        SceneRun.Play("frames 150");
        Assert.Equal(ReviveMenu.DeathType.HitByEnemy, Archer().deathType);
        Assert.True(SceneRun.Find("ReviveCanvas").activeSelf);
    }
}
