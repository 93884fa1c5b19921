using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AdsManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Pause, revive and the interstitial through GameManager's own listeners and calls: a GameManager
/// wired by its OnEnable (its scene setup in SingletonAwake is skipped, and it stays disabled so its
/// Start and Update, which need input and music, do not run; its coroutines still do), with a
/// still archer whose state changes are refused.
/// </summary>
[Collection("Engine")]
public class HudTests
{
    class Run : GameManager { protected override void SingletonAwake() { } }

    class StillArcher : ArcherCharacterStateController
    {
        protected override bool CheckIfAbortOnStateCondition(CharacterStates newState) { return true; }
    }

    readonly GamePlayVariables variables;
    readonly ScoringModel scoring;
    readonly ScoringViewManager view;
    readonly PauseHandler pause;
    readonly PauseMenu pauseMenu;
    readonly ReviveMenu revive;
    readonly Text price, kills;
    readonly Button pay, video;

    public HudTests()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", Path.Combine(Path.GetTempPath(), "hud-tests-prefs"));
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        variables = new GameObject("Variables").AddComponent<GamePlayVariables>();
        variables.noFallGroundActivated = true;
        variables.performanceTimeSteps = new int[0];

        GameObject rig = new GameObject("Rig");
        rig.SetActive(false);
        StillArcher archer = rig.AddComponent<StillArcher>();
        archer.characterStayOnGroundScript = rig.GetComponent<CharacterStayOnGround>();
        ArcherBowStateController bow = rig.GetComponent<ArcherBowStateController>();
        typeof(ArcherCharacterStateController).GetProperty("ArcherBowStateController").SetValue(archer, bow);
        Set(bow, "archerBowScript", rig.AddComponent<ArcherBowScript>());

        view = Ui<ScoringViewManager>("Hud");
        view.coinText = Ui<Text>("Coins");
        view.animator = view.coinAnimator = Ui<Animator>("HudAnimator");
        pause = Ui<Button>("Pause").gameObject.AddComponent<PauseHandler>();
        pauseMenu = Ui<PauseMenu>("PauseMenu");
        kills = Ui<Text>("Kills");
        Set(pauseMenu, "_objectiveList", new List<Objective>());
        Set(pauseMenu, "_runCounterTexts", new List<Text> { kills });
        Set(pause, "pauseMenu", pauseMenu);
        revive = Ui<ReviveMenu>("Revive");
        Set(revive, "_priceText", price = Ui<Text>("Price"));
        Set(revive, "_payButton", pay = Ui<Button>("Pay"));
        Set(revive, "_videoButton", video = Ui<Button>("Video"));
        Set(revive, "_cancelButton", Ui<Button>("Cancel"));

        GameObject game = new GameObject("GameManager");
        game.SetActive(false);
        Run run = game.AddComponent<Run>();
        game.AddComponent<GameManagerCheatMode>();
        scoring = game.AddComponent<ScoringModel>();
        Set(run, "scoringModel", scoring);
        Set(run, "performanceLevelScript", game.GetComponent<PerformanceLevel>());
        Set(run, "scoringViewManager", view);
        Set(run, "pauseHandler", pause);
        Set(run, "pauseMenu", pauseMenu);
        Set(run, "m_viking", archer);
        Set(run, "worldStateController", rig.AddComponent<WorldStateController>());
        Set(run, "noFallGround", rig.AddComponent<NoFallGround>());
        Set(run, "cameraFollowPlayer", rig.AddComponent<CameraFollowPlayer>());
        Set(run, "parallaxController", Ui<ParallaxController>("Parallax"));
        Set(run, "pauseCanvasGO", new GameObject("PauseCanvas"));
        Set(run, "powerUpCanvasGO", new GameObject("PowerUpCanvas"));
        game.SetActive(true);
        run.enabled = false;
    }

    [Fact]
    public void ThePauseButtonStopsTimeAndShowsTheRunCountersUntilPressedAgain()
    {
        scoring.allKillCounterUp();
        pause.OnClickButton();
        Assert.True(pause.inPause);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pauseMenu.gameObject.activeSelf);
        Assert.Equal("1", kills.text);

        pause.OnClickButton();
        Assert.False(pause.inPause);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(pauseMenu.gameObject.activeSelf);
    }

    [Fact]
    public void ARevivePaysThePriceWhichDoublesOrOneVideoPerRun()
    {
        AdsManager.Initialize();
        EngineHost.Step(60);
        scoring.TotalCoin = 1000;
        revive.StartReviveMenu(ReviveMenu.DeathType.HitByEnemy);
        Assert.Equal("600", price.text);
        revive.OnClickPay();
        Assert.Equal(400, scoring.TotalCoin);
        EngineHost.Step(90);
        Assert.False(revive.gameObject.activeSelf);
        Assert.True(variables.IsGameStarted);
        Assert.Equal("0", view.coinText.text);

        revive.gameObject.SetActive(true);
        revive.StartReviveMenu(ReviveMenu.DeathType.FallToDeath);
        Assert.Equal("1200", price.text);
        Assert.False(pay.interactable);
        revive.OnClickPay();
        Assert.Equal(400, scoring.TotalCoin);
        Assert.True(revive.gameObject.activeSelf);

        revive.OnClickVideo();
        EngineHost.Step(200);
        Assert.False(revive.gameObject.activeSelf);
        Assert.Equal(2400, variables.currentRevivePrice);

        revive.gameObject.SetActive(true);
        revive.StartReviveMenu(ReviveMenu.DeathType.HitBySpike);
        Assert.False(video.interactable);
    }

    [Fact]
    public void TheInterstitialOfARetryIsSkippedWhenAdsAreRemoved()
    {
        AdsManager.Initialize();
        EngineHost.Step(60);
        GameObject go = new GameObject("EndScreen");
        go.SetActive(false);
        go.AddComponent<Animator>();
        go.AddComponent<Canvas>();
        EndScreen end = go.AddComponent<EndScreen>();
        foreach (string button in new[] { "leaderboardButton", "retryButton", "quitButton", "shopButton", "doublerCoinButton" })
        {
            Set(end, button, Ui<Button>(button));
        }
        Set(end, "_shopUICanvas", Ui<Canvas>("Shop"));
        go.SetActive(true);

        variables.NoAdsActive = true;
        end.StartEndScreenAnimation();
        end.OnClickRestart();
        Assert.True(IronSource.Agent.isInterstitialReady());

        variables.NoAdsActive = false;
        end.StartEndScreenAnimation();
        end.OnClickRestart();
        Assert.False(IronSource.Agent.isInterstitialReady());
        EngineHost.Step(200);
        Assert.InRange(AdsManager.timeSinceLastInterstitial, 0f, 2f);
    }

    static T Ui<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); ; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
    }
}
