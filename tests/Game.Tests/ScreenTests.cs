/*
 * Drives the full scene from a fresh start through SceneRun and checks the end screen, the pause
 * menu and the shop: the UI text, PlayerPrefs and game variables that each one leaves behind.
 * StartWith seeds saved prefs before the scene loads and then reseeds the random generator, so
 * each run repeats the same way. DieAndCancel is the shared way to end a run: it waits for the
 * revive offer and declines it so the end screen comes up. Later assertions in each test read
 * state left by earlier commands, so the order of the Play calls matters.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static SceneRun;

/// <summary>
/// The end screen, the pause and the shop, played from the start through the example's scene.
/// </summary>
[Collection("Engine")]
public class ScreenTests
{
    /// <summary>Starts the scene on saved prefs ("i Key 1;i Other 2").</summary>
    static void StartWith(string prefs)
    {
        // The compact prefs string becomes the file's tab-separated, one-entry-per-line form: "i
        // Key 1;i Other 2" becomes "i\tKey\t1\ni\tOther\t2". Writing it in the callback puts the
        // file in the fresh prefs folder before the scene is loaded.
        SceneRun.Start(dir => File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), prefs.Replace(' ', '\t').Replace(';', '\n')));
        // Start seeds with 0, so reseeding afterwards makes these runs draw from seed 3 instead.
        Random.InitState(3);
    }

    /// <summary>
    /// Looked up on every use so that it never holds a component from a scene an earlier Start
    /// replaced.
    /// </summary>
    static ScoringModel Scoring => GameManager.singleton.GetComponent<ScoringModel>();

    static void DieAndCancel()
    {
        // Plays in 60-frame steps until the revive canvas shows, giving up after 100 steps (6000
        // frames). The cancel and the 400 frames after it bring up the end screen.
        for (int i = 0; i < 100 && !Find("ReviveCanvas").activeSelf; i++) Play("frames 60");
        Play("click ReviveCanvas/Cancel", "frames 400");
    }

    [Fact]
    public void TheEndScreenCountsTheObjectiveDoneUpToTheUnlockDoublesTheCoinsByVideoAndRetryStartsARun()
    {
        // One objective is saved as done, so the menu already shows level 2 before any run.
        StartWith("i Objective1 1;i TOTAL_COIN 100;i TUTORIAL_ALREADY_SEEN_PREF 1");
        Assert.Equal("Lvl 2", Text("ScoringUI/Level"));
        StartRun();
        // Each pass presses at (400,500), drags to (100,407), releases and waits 20 frames. It
        // stops once three enemies are killed or after 80 passes.
        for (int i = 0; i < 80 && Scoring.killRunCounter < 3; i++) Play("down 400 500", "move 100 407", "up", "frames 20");
        DieAndCancel();
        // The coins this run earned before doubling. The totals below are built from it: first the
        // saved 100 plus coins, then 100 plus twice coins.
        int coins = Scoring.currentCoin;
        Assert.True(coins > 0);
        Assert.Equal(Scoring.currentScore.ToString(), Text("EndScreen/Score"));
        // No best score was saved, so this run's score counts as a new best.
        Assert.Equal("NEW BEST: " + Scoring.currentScore, Text("EndScreen/Best"));
        Assert.Equal(Scoring.killRunCounter.ToString(), Text("EndScreen/Kills"));
        Assert.Equal("3 Kills", Text("EndScreen/Objective0/Text"));
        Assert.Equal("等级 3", Text("ScoringUI/Level"));
        Assert.True(Find("MainCamera/VikingUnlocked/Viking1").activeSelf);
        Assert.Equal((100 + coins).ToString(), Text("ScoringUI/Coin"));
        Assert.False(Find("EndScreen/Leaderboard").GetComponent<Button>().interactable);

        // Printed captures the console, where the host logs the rewarded video. The 160 frames let
        // the video play before its reward popup is confirmed.
        string shown = Printed(() => Play("click EndScreen/Doubler", "frames 160", "click EndScreen/PopUpVideoReward/Ok", "frames 200"));
        Assert.Contains("[IronSource] rewarded video", shown);
        // Example: with 40 coins earned, the end screen shows 80, and TOTAL_COIN goes from 140 to
        // 180.
        Assert.Equal((2 * coins).ToString(), Text("EndScreen/GainedCoin"));
        Assert.Equal(100 + 2 * coins, PlayerPrefs.GetInt("TOTAL_COIN"));
        // After paying out once, the doubler button is disabled.
        Assert.False(Find("EndScreen/Doubler").GetComponent<Button>().interactable);

        // Retry goes straight into a new run without the title panel, now at level 3.
        Play("click EndScreen/Retry", "frames 60");
        Assert.True(GamePlayVariables.Instance.IsGameStarted);
        Assert.False(Find("MenuUI/TitlePanel").activeSelf);
        Assert.Equal("Lvl 3", Text("ScoringUI/Level"));
    }

    [Fact]
    public void EscapeFocusLossAndTheButtonPauseTheRunWithItsObjectivesBackRestartsItAndQuitEnds()
    {
        // Ten of the twelve objectives done: the third slot holds a "next update" objective.
        StartWith("i TUTORIAL_ALREADY_SEEN_PREF 1;i Objective0 1;i Objective1 1;i Objective2 1;i Objective3 1;i Objective4 1;" +
            "i Objective5 1;i Objective6 1;i Objective7 1;i Objective8 1;i Objective9 1");
        StartRun();
        Play("key Escape");
        // Escape pauses by setting timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        // Slot 0 shows a pending objective together with its progress, here 0 of 1.
        Assert.Equal("1 Back Shots (0/1)", Text("PauseMenu/Objective0/Text"));
        Assert.Equal("Objectives", Text("PauseMenu/Objective2/Text"));
        // The distance counter is read on pause and again after 60 frames. The two values match
        // because time is stopped.
        string distance = Text("PauseMenu/Counters/Counter3");
        Assert.Equal(Scoring.distanceRunCounter.ToString(), distance);
        Play("frames 60");
        Assert.Equal(distance, Scoring.distanceRunCounter.ToString());
        Play("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Find("PauseMenu").activeSelf);

        // A second focus loss keeps the game paused. Focus coming back, followed by Resume, brings
        // time back to 1.
        Play("pause on", "pause on");
        Assert.Equal(0f, Time.timeScale);
        Play("pause off", "click PauseMenu/Resume");
        Assert.Equal(1f, Time.timeScale);

        // Back from the pause menu restarts the run: time runs again, a run is still started, and
        // its distance is back at 0.
        Play("click PauseCanvas/PauseButton", "click PauseMenu/Back", "frames 10");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GamePlayVariables.Instance.IsGameStarted);
        Assert.Equal(0, Scoring.distanceRunCounter);

        DieAndCancel();
        Assert.Equal(Scoring.currentScore.ToString(), Text("EndScreen/Score"));
        // The end screen shows the same placeholder objective as the pause menu.
        Assert.Equal("Objectives", Text("EndScreen/Objective2/Text"));
        Play("click EndScreen/Quit");
        // Quit is seen only through the host's QuitRequested flag.
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void TheShopSellsUpgradesAtTheLevelsPriceGivesVideoCoinsAndStoreItemsOnlyWhenTheStorePays()
    {
        StartWith("i TOTAL_COIN 300");
        Play("click MenuUI/TitlePanel/Shop", "frames 30");
        // With 300 coins saved, TNT level 0 costs 100, while the gold pack shows a store price
        // instead of coins.
        Assert.Equal("100", Text("ShopMenu/Cards/TntUpgrade/Price"));
        Assert.Equal("$0.99", Text("ShopMenu/Cards/GoldPack/HardPrice"));
        // Buying TNT: 300 - 100 leaves 200 coins, sets the level to 1 and raises the next price to
        // 250.
        Play("click ShopMenu/Cards/TntUpgrade", "click ShopMenu/ConfirmPopUp/Yes", "frames 120");
        Assert.Equal(1, GamePlayVariables.Instance.TntLvl);
        Assert.Equal("200", Text("ScoringUI/Coin"));
        Assert.Equal("250", Text("ShopMenu/Cards/TntUpgrade/Price"));
        Play("click ShopMenu/Cards/TripleUpgrade", "click ShopMenu/ConfirmPopUp/Yes", "frames 120");
        // The triple upgrade then costs 150: 200 - 150 leaves 50 saved.
        Assert.Equal(50, PlayerPrefs.GetInt("TOTAL_COIN"));

        // With only 50 coins the 250 upgrade is refused before any confirmation: no popup opens,
        // the coin counter's NotEnough flag is set and the level stays 1.
        Play("click ShopMenu/Cards/TntUpgrade");
        Assert.False(Find("ShopMenu/ConfirmPopUp").activeSelf);
        Assert.True(Find("ScoringUI/Coin").GetComponent<Animator>().GetBool("NotEnough"));
        Assert.Equal(1, GamePlayVariables.Instance.TntLvl);

        // A second tap while the video plays finds none available.
        string shown = Printed(() => Play("click ShopMenu/Cards/FreeCoins", "frames 30", "click ShopMenu/Cards/FreeCoins", "frames 140",
            "click ShopMenu/InfoPopUp/Ok", "frames 150"));
        // A single video reward of 300: 50 + 300 = 350.
        Assert.Equal("350", Text("ScoringUI/Coin"));
        Assert.Contains("[IronSource] rewarded video", shown);
        Assert.Contains("design Ads:Rewarded:NoAdAvailable", shown);

        // Clicking store items only starts a purchase, so nothing is granted and the coins stay at
        // 350 until the host completes it.
        Play("click ShopMenu/Cards/CoinDoubler", "frames 5", "click ShopMenu/Cards/GoldPack", "frames 5");
        Assert.False(GamePlayVariables.Instance.CoinDoublerActive);
        Assert.Equal(350, PlayerPrefs.GetInt("TOTAL_COIN"));
        UnityPurchasing.HostCompletePurchase(PurchaseManager.CoinMultiplier);
        // Completing the coin multiplier purchase marks its card as complete.
        Assert.True(Find("ShopMenu/Cards/CoinDoubler/Complete").activeSelf);
        UnityPurchasing.HostCompletePurchase(PurchaseManager.GoldPack);
        // The gold pack adds 200000 coins: 350 + 200000 = 200350.
        Assert.Equal(200350, PlayerPrefs.GetInt("TOTAL_COIN"));
    }
}
