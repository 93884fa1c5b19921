/*
 * Plays runs from the title menu, with prefs written before each start that hold the tutorial flag
 * and a coin balance. Begin pins one brick prefab before Play is clicked, so the world spawns only
 * that kind. Shoot is a press, drag and release followed by a number of frames. The tests then
 * read HUD texts, saved PlayerPrefs, the bullet-time coefficient, death state and revive pricing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A run played from the title menu as a player does (tutorial already seen, one kind of brick
/// pinned): scoring, power-ups, death and revive through the scene and GameManager.
/// </summary>
[Collection("Engine")]
public class RunTests
{
    /// <summary>
    /// Drag endpoints for a press at (400, 500): FlatShot aims low and flat, HighShot steeper.
    /// </summary>
    const string FlatShot = "move 100 407", HighShot = "move 169 269";

    static GamePlayVariables Variables => GamePlayVariables.Instance;
    /// <summary>
    /// These are properties rather than fields, so each access finds the objects of the scene
    /// currently loaded, which SceneRun.Start rebuilds on every run.
    /// </summary>
    static ScoringModel Scoring => GameManager.singleton.GetComponent<ScoringModel>();
    static ArcherCharacterStateController Archer => SceneRun.Find("Archer0").GetComponent<ArcherCharacterStateController>();
    static bool Active(string path) => SceneRun.Find(path).activeInHierarchy;

    static void Begin(string brick, int coins = 0)
    {
        SceneRun.Start(dir => File.WriteAllText(Path.Combine(dir, "playerprefs.txt"),
            "i\tTUTORIAL_ALREADY_SEEN_PREF\t1\ni\tTOTAL_COIN\t" + coins + "\n"));
        Variables.onlyBrickInstantiated = PoolManager.Instance.BrickPool.objectPrefabs.First(p => p.name == brick);
        SceneRun.Play("click MenuUI/TitlePanel/Play");
    }

    static void Shoot(string move, int framesAfter) => SceneRun.Play("down 400 500", move, "up", "frames " + framesAfter);

    [Fact]
    public void KillsScoreWithTheComboCoinsAndObjectivesAndTheBestAndLevelAreKept()
    {
        Begin("Brick_Plain");
        SceneRun.Play("frames 28");
        Shoot(FlatShot, 117);
        Shoot(FlatShot, 117);
        Shoot(FlatShot, 100);

        // History0 holds the most recent entry, so the list runs from the newest kill to the
        // oldest.
        Assert.Equal(new[] { "Kill Arrow +17", "Kill Arrow +11", "Kill Arrow +10" },
            new[] { 0, 1, 2 }.Select(i => SceneRun.Text("ScoringUI/History" + i)));
        Assert.Equal(Scoring.currentScore.ToString(), SceneRun.Text("ScoringUI/Score"));
        Assert.True(Active("ScoringUI/Combo/Text") && SceneRun.Text("ScoringUI/Combo/Text") == "COMBO x3");
        Assert.Equal("4", SceneRun.Text("ScoringUI/Coin"));
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<LoopLayerManager>().CurrentMusicLayer);
        // The third kill completes the first objective, which is saved as Objective0 = 1.
        Assert.Equal("3 Kills Done", SceneRun.Text("ScoringUI/ObjectiveDone"));
        Assert.Equal(1, PlayerPrefs.GetInt("Objective0"));

        // The archer dies, the revive is cancelled and the run ends; the best score, the kill
        // count and the coin total are then saved.
        SceneRun.Play("frames 300", "click ReviveCanvas/Cancel", "frames 200");
        int score = Scoring.currentScore;
        Assert.Equal(score, PlayerPrefs.GetInt("BEST_SCORE"));
        Assert.Equal(3, PlayerPrefs.GetInt("BEST_RUN_KILL"));
        Assert.Equal(4, PlayerPrefs.GetInt("TOTAL_COIN"));
        Assert.Equal("NEW BEST: " + score, SceneRun.Text("EndScreen/Best"));

        // Retry starts the next run at level 2, with this run's score as the previous best.
        SceneRun.Play("frames 300", "click EndScreen/Retry", "frames 120");
        Assert.Equal("Lvl 2", SceneRun.Text("ScoringUI/Level"));
        Assert.Equal(score, Scoring.previousBestScore);
    }

    [Fact]
    public void ACollectedBulletTimeSlowsTheWorldForItsDurationStoppedByThePause()
    {
        Begin("Brick_PowerUps");
        SceneRun.Play("frames 10");
        // The high shot collects a bullet-time power-up: its timer shows 9 and the world slows
        // toward a coefficient of 0.5.
        Shoot(HighShot, 30);
        Assert.True(Active("PowerUpCanvas/BulletTime"));
        Assert.Equal("9", SceneRun.Text("PowerUpCanvas/BulletTime/Time"));
        Assert.InRange(Variables.CurrentBulletTimeCoef, 0.5f, 0.95f);

        SceneRun.Play("click PauseCanvas/PauseButton", "frames 120", "click PauseMenu/Resume");
        // Pausing for 120 frames leaves the timer unchanged.
        Assert.Equal("9", SceneRun.Text("PowerUpCanvas/BulletTime/Time"));
        SceneRun.Play("frames 420");
        Assert.True(Active("PowerUpCanvas/BulletTime"));
        // The coefficient holds at 0.5 while active and returns to 1 once the power-up ends.
        Assert.Equal(0.5f, Variables.CurrentBulletTimeCoef, 2);
        SceneRun.Play("frames 180");
        Assert.False(Active("PowerUpCanvas/BulletTime"));
        Assert.Equal(1f, Variables.CurrentBulletTimeCoef, 2);
    }

    [Fact]
    public void ADeathStopsTheWorldHidesTheHudAndOpensTheReviveMenu()
    {
        // A spike kills the archer within 300 frames with a balance of 0 coins, and the first
        // revive costs 600.
        Begin("Brick_Spike");
        SceneRun.Play("frames 300");
        Assert.Equal(ReviveMenu.DeathType.HitBySpike, Archer.deathType);
        Assert.True(Active("ReviveCanvas"));
        Assert.Equal("600", SceneRun.Text("ReviveCanvas/Price"));
        Assert.False(Active("PauseCanvas") || Active("PowerUpCanvas") || Active("ObjectiveCanvas"));
        Assert.False(Variables.IsGameStarted || Variables.WorldIsMoving);
        float x = SceneRun.Find("World").transform.position.x;
        SceneRun.Play("frames 60");
        // An exact position match shows that the world no longer moves after the death.
        Assert.Equal(x, SceneRun.Find("World").transform.position.x);
    }

    [Fact]
    public void AReviveIsPaidAtARisingPriceOrWatchedThenBlinksInvincibleAndCancelFinishesTheRun()
    {
        // 2000 coins minus the 600 paid leaves 1400.
        Begin("Brick_Spike", coins: 2000);
        SceneRun.Play("frames 200", "click ReviveCanvas/Pay", "frames 90");
        Assert.False(Active("ReviveCanvas"));
        Assert.Equal(1400, Scoring.TotalCoin);
        Assert.True(Archer.IsInvincible && Variables.WorldIsMoving);
        MeshRenderer mesh = SceneRun.Find("Archer0/Mesh").GetComponent<MeshRenderer>();
        var shown = new HashSet<bool>();
        // Over 12 frames the mesh is seen both enabled and disabled, which is the invincibility
        // blink.
        for (int i = 0; i < 12; i++)
        {
            SceneRun.Play("frames 1");
            shown.Add(mesh.enabled);
        }
        Assert.Equal(2, shown.Count);
        SceneRun.Play("frames 300");
        // After one paid revive the price doubles from 600 to 1200.
        Assert.Equal("1200", SceneRun.Text("ReviveCanvas/Price"));

        SceneRun.Play("click ReviveCanvas/Video", "frames 200");
        Assert.False(Active("ReviveCanvas"));
        Assert.Equal(GenericCharacterStateController.CharacterStates.walking, Archer.currentState);
        SceneRun.Play("frames 300");
        // After one paid and one watched revive the price reads 2400, and neither Video nor Pay
        // can be clicked.
        Assert.Equal("2400", SceneRun.Text("ReviveCanvas/Price"));
        Assert.False(SceneRun.Find("ReviveCanvas/Video").GetComponent<Button>().interactable);
        Assert.False(SceneRun.Find("ReviveCanvas/Pay").GetComponent<Button>().interactable);

        SceneRun.Play("click ReviveCanvas/Cancel", "frames 200");
        Assert.True(Active("EndScreen"));
        // Cancelling spends nothing, so the saved total stays at 1400.
        Assert.Equal(1400, PlayerPrefs.GetInt("TOTAL_COIN"));
    }
}
