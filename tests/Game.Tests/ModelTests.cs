/*
 * Exercises the scoring, power-up, performance and ads models directly, without the menu. The
 * constructor sends prefs to a temporary folder, resets the engine, clears PlayerPrefs and creates
 * a GamePlayVariables. That object has scoring steps 10 and 20, combo thresholds 0 and 3 with
 * bonuses 1 and 2, and a comboFactor of 0, and each test adds its own values on top. Events are
 * captured by listeners into lists, and EngineHost.Step advances frames for the time-based models.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AdsManagement;
using UnityEngine;
using Xunit;
using Types = PoolableObject.Types;

[Collection("Engine")]
public class ModelTests
{
    readonly GamePlayVariables variables;

    public ModelTests()
    {
        // Set before the reset, so every prefs read and write in these tests uses the temporary
        // folder.
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-prefs"));
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        variables = new GameObject("GamePlayVariables").AddComponent<GamePlayVariables>();
        variables.scoringSteps = new List<int> { 10, 20 };
        variables.comboLevels = new List<int> { 0, 3 };
        variables.comboBonusLevels = new List<float> { 1, 2 };
        variables.comboFactor = 0;
    }

    /// <summary>
    /// Places the enemy `distance` units along x; the flags select the shot kinds.
    /// </summary>
    static ScoringModel.ActionScoringData Hit(float distance, bool head = false, bool jump = false, bool backward = false, bool quick = false)
    {
        return new ScoringModel.ActionScoringData { enemyPos = new Vector3(distance, 0, 0), isHeadshot = head, jumpShot = jump, backwardShot = backward, quickShot = quick };
    }

    [Fact]
    public void AHitScoresItsStepTimesItsShotMultipliers()
    {
        ScoringModel model = new GameObject("GameManager").AddComponent<ScoringModel>();
        model.OnGameStart();
        var scores = new List<int>();
        model.OnScoringUpdateEvent.AddListener(update => scores.Add(update.actionScore));
        // Expected scores in order: a plain hit at 8 scores 10, a headshot 20, jump, backward and
        // quick 15 each, a hit at 1 scores 15 and a hit at 20 scores 20.
        var hits = new[] { Hit(8), Hit(8, head: true), Hit(8, jump: true), Hit(8, backward: true), Hit(8, quick: true), Hit(1), Hit(20) };
        foreach (var hit in hits)
        {
            model.ProcessScoringAction(hit);
            // Losing the projectile after each hit stops a combo from building, so each score
            // reflects only that hit's own shot kind.
            model.OnProjectileLost();
        }
        Assert.Equal(new[] { 10, 20, 15, 15, 15, 15, 20 }, scores);
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1 }, new[] { model.headRunCounter, model.jumpRunCounter, model.reverseRunCounter, model.quickRunCounter, model.closeRunCounter, model.longRunCounter });
        Assert.Equal(5, model.specialRunCounter);
    }

    [Fact]
    public void ConsecutiveHitsRaiseTheComboLevelUntilAProjectileIsLost()
    {
        ScoringModel model = new GameObject("GameManager").AddComponent<ScoringModel>();
        model.OnGameStart();
        var levels = new List<int>();
        var scores = new List<int>();
        model.OnComboMultiplierChangedEvent.AddListener(levels.Add);
        model.OnScoringUpdateEvent.AddListener(update => scores.Add(update.actionScore));
        // The third consecutive hit reaches combo threshold 3, giving level 1 and bonus 2 (score
        // 20). The loss drops the level to 0, so the next hit scores 10 again.
        for (int i = 0; i < 3; i++)
        {
            model.ProcessScoringAction(Hit(8));
        }
        model.OnProjectileLost();
        model.ProcessScoringAction(Hit(8));

        Assert.Equal(new[] { 10, 10, 20, 10 }, scores);
        Assert.Equal(new[] { 1, 0 }, levels);
        // Coins follow each hit's combo bonus: 1, 1, 2, 1.
        Assert.Equal(1 + 1 + 2 + 1, model.currentCoin);
        Assert.Equal(3, model.comboRunCounter);
    }

    [Fact]
    public void APowerUpEndsAfterItsLevelsDurationAndStartsOverWhenCollectedAgain()
    {
        // Durations are listed per level, and TntLvl selects the level that TNT uses.
        variables.powerUpsDuration = new[] { 1f, 2f };
        variables.TntLvl = 1;
        PowerUpsModel model = new GameObject("GameManager").AddComponent<PowerUpsModel>();
        var log = new List<string>();
        model.ActivatePowerUpEffectRequestedEvent.AddListener(type => log.Add("on"));
        model.OnPowerUpEffectUpdatedEvent.AddListener(type => log.Add("again"));
        model.OnPowerUpEffectTerminatedEvent.AddListener(type => log.Add("off " + type));

        model.AddPowerUp(Types.PowerUp_TNT);
        EngineHost.Step(90);
        // Collecting again while the power-up is active fires the updated event instead of a
        // second activation, and the timer restarts. As a result, the single terminated event
        // arrives only after 130 frames counted from this second collection.
        model.AddPowerUp(Types.PowerUp_TNT);
        EngineHost.Step(90);
        Assert.Equal(new[] { "on", "again" }, log);
        EngineHost.Step(40);
        Assert.Equal(new[] { "on", "again", "off PowerUp_TNT" }, log);
    }

    [Fact]
    public void ThePerformanceLevelRisesWithTimeAndKillsThroughItsSteps()
    {
        // Time steps 0, 10 and 30; each kill is worth 5 performance points.
        variables.performanceTimeSteps = new[] { 0, 10, 30 };
        variables.PerformancePointsForEnemyKill = 5;
        GameObject gameManager = new GameObject("GameManager");
        ScoringModel scoring = gameManager.AddComponent<ScoringModel>();
        PerformanceLevel performance = gameManager.AddComponent<PerformanceLevel>();
        var levels = new List<int>();
        performance.CurrentPerformanceLevelUpdatedEvent.AddListener(levels.Add);
        // The performance level advances only once the game counts as started.
        variables.IsGameStarted = true;

        EngineHost.Step(300);
        // 300 frames alone leave the level at 0. One kill then raises it to 1 and fires the event
        // once.
        Assert.Equal(0, performance.CurrentPerformanceLevel);
        scoring.allKillCounterUp();
        EngineHost.Step(1);
        Assert.Equal(1, performance.CurrentPerformanceLevel);
        Assert.Equal(new[] { 1 }, levels);
    }

    [Fact]
    public void ARewardedVideoReportsOpenedThenClosedThenRewarded()
    {
        AdsManager.Initialize();
        // Lets 60 frames pass after initialization before asking for a video.
        EngineHost.Step(60);
        var events = new List<AdEvent>();
        AdsManager.ShowRewardedVideo(events.Add);
        EngineHost.Step(240);
        Assert.Equal(new[] { AdEvent.Opened, AdEvent.Closed, AdEvent.Rewarded }, events);
        // The timer restarts when the video ends, so it is still under 2 seconds.
        Assert.InRange(AdsManager.timeSinceLastRewardedVideo, 0f, 2f);
    }
}
