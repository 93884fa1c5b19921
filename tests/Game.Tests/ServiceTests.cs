/*
 * Runs the full scene through SceneRun and checks the services around gameplay: the options menu
 * with its mixer and saved settings, the cloud mirror of the prefs with the debug menu's load and
 * reset, the ad test panel and the editor ad agent, debug cheats, HUD pieces, and the analytics a
 * run logs. Seen is the common seed: it marks the tutorial as seen and writes both the local and
 * the cloud prefs files. StartDebug is the same launch with GAME_DEBUG set. Many checks read
 * console output through SceneRun.Printed, where ad, store and analytics calls show up as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AdsManagement;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Options, cloud save, ads, debug menu and cheats, HUD pieces and analytics, played from the
/// scene's title menu as the example host does.
/// </summary>
[Collection("Engine")]
public class ServiceTests
{
    static void Seen(string dir, string prefs = "", string cloud = "")
    {
        // The tutorial line always comes first. Callers append their own lines in the same
        // "i\tKey\tvalue\n" form, each ending in a newline.
        File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), "i\tTUTORIAL_ALREADY_SEEN_PREF\t1\n" + prefs);
        // The cloud file is always written, empty by default. Its lines have no type column, for
        // example "BEST_SCORE\t300\n".
        File.WriteAllText(Path.Combine(dir, "cloud-prefs.txt"), cloud);
    }

    static void StartDebug(Action<string> seed)
    {
        // Set only around Start and cleared in finally, so a start that throws does not leave
        // debug mode on for later tests.
        Environment.SetEnvironmentVariable("GAME_DEBUG", "1");
        try { SceneRun.Start(seed); }
        finally { Environment.SetEnvironmentVariable("GAME_DEBUG", null); }
    }

    /// <summary>
    /// Looked up on each use, so it is always the archer of the scene currently loaded.
    /// </summary>
    static Transform Archer => UnityEngine.Object.FindObjectOfType<ArcherCharacterStateController>().transform;

    /// <summary>
    /// Uses activeInHierarchy, so an object under an inactive parent counts as hidden.
    /// </summary>
    static bool Active(string path) => SceneRun.Find(path).activeInHierarchy;

    static float Volume(string name)
    {
        // The mixer is a private field of MenuOptions read by reflection. If the field name
        // changes, GetField returns null and this line throws.
        AudioMixer mixer = (AudioMixer)typeof(MenuOptions).GetField("_audioMixer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MenuOptions.Instance);
        // A parameter the mixer cannot read falls back to 0.
        return mixer.GetFloat(name, out float volume) ? volume : 0f;
    }

    [Fact]
    public void OptionsSetTheMixerAndTheSavedSettingsAndReplayTheTutorial()
    {
        SceneRun.Start(d => Seen(d));
        SceneRun.Play("click MenuUI/TitlePanel/Options", "frames 10");
        // MenuOptions hides these itself, on every platform: haptics, iCloud sync and clear data
        // in Awake, rate and restore in Start.
        Assert.All(new[] { "Haptics", "iCloudSync", "ClearData", "Rate", "Restore" }, c => Assert.False(Active("OptionsMenu/List/" + c)));
        Assert.False(SceneRun.Find("OptionsMenu/List/Tutorial").GetComponent<Toggle>().isOn);
        SceneRun.Play("toggle OptionsMenu/List/Haptics off");
        Assert.True(GamePlayVariables.Instance.HapticEnable);

        // The list scrolls to the last entry tapped.
        SceneRun.Play("toggle OptionsMenu/List/Music off", "toggle OptionsMenu/List/Sound off", "toggle OptionsMenu/List/Tutorial on");
        // The list's position follows the last entry tapped, here Tutorial, which puts it at y
        // 200.
        Assert.Equal(new Vector2(0f, 200f), SceneRun.Find("OptionsMenu/List").GetComponent<RectTransform>().anchoredPosition);
        SceneRun.Play("key Escape", "frames 60");
        // -80 is the level both channels take when music and sound are switched off.
        Assert.Equal(new[] { -80f, -80f }, new[] { Volume("musicVol"), Volume("sfxVol") });
        // Both saved flags are 0, so their sum is 0.
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC_ENABLE") + PlayerPrefs.GetInt("SFX_ENABLE"));
        Assert.False(Active("OptionsMenu"));

        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 10");
        // The replay-tutorial toggle makes the next Play show the tutorial even though the prefs
        // mark it as seen.
        Assert.True(Active("TutorialCanvas"));

        // The Restore button, hidden, would ask the store on Apple's platforms.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
        // The hidden button cannot be clicked through the host, so its onClick is invoked
        // directly. The platform variable is cleared in finally.
        try { Assert.Contains("[Store] RestoreTransactions", SceneRun.Printed(SceneRun.Find("OptionsMenu/List/Restore").GetComponent<Button>().onClick.Invoke)); }
        finally { Environment.SetEnvironmentVariable("UNITY_PLATFORM", null); }

        // Relaunched with music and sound off, the mixer is lowered from the start.
        SceneRun.Start(d => Seen(d, "i\tMUSIC_ENABLE\t0\ni\tSFX_ENABLE\t0\n"));
        // The scene is started again with new prefs, and the mixer is read right after loading,
        // without opening the options menu.
        Assert.Equal(new[] { -80f, -80f }, new[] { Volume("musicVol"), Volume("sfxVol") });
    }

    [Fact]
    public void InvertedOptionsJumpOnTheLeftAndShootAlongTheDragWhichTheHelperShows()
    {
        SceneRun.Start(d => Seen(d));
        SceneRun.Play("click MenuUI/TitlePanel/Options", "frames 10", "toggle OptionsMenu/List/InvertTapArea on",
            "toggle OptionsMenu/List/InvertShootDirection on", "toggle OptionsMenu/List/ShootHelper on", "click OptionsMenu/Back", "frames 60");
        // On a screen half the canvas's reference size, the helper's marks are scaled up to it.
        Screen.SetResolution(960, 540, true);
        try
        {
            // Reloading the scene makes it start at the new resolution. The options saved above
            // carry over through the same prefs folder.
            UnityEngine.SceneManagement.SceneManager.LoadScene(GameScene.Name);
            EngineHost.Step(2);
            SceneRun.StartRun();
            // With the tap area inverted, a press on the left at x 50 makes the archer jump above
            // y 1 within 10 frames.
            SceneRun.Play("down 50 250", "frames 10");
            Assert.True(Archer.position.y > 1f);
            SceneRun.Play("up", "frames 60", "down 750 250", "move 800 300");
            Assert.True(Active("TouchFeedback"));
            // The helper's dot is checked in canvas units, not in the pointer's screen pixels.
            Assert.Equal(new Vector2(1500f, 500f), SceneRun.Find("TouchFeedback/Dot").GetComponent<RectTransform>().anchoredPosition);
        }
        finally { Screen.SetResolution(1920, 1080, true); }
        SceneRun.Play("up", "frames 20");
        Vector3 arrow = UnityEngine.Object.FindObjectOfType<ArrowWeaponController>().transform.position;
        // With the shoot direction inverted, the arrow follows the drag from (750,250) to
        // (800,300) and ends up past x 1 and y 2.
        Assert.True(arrow.x > 1f && arrow.y > 2f);
    }

    [Fact]
    public void CloudSaveRaisesTheCloudOnPauseAndTheDebugLoadAndResetWorkAgainstIt()
    {
        // Local prefs hold 500 and 7, the cloud holds 300 and 9. After the pause the cloud holds
        // 500 and 9, each the higher of its two values.
        StartDebug(d => Seen(d, "i\tBEST_SCORE\t500\ni\tTOTAL_KILL\t7\n", "BEST_SCORE\t300\nTOTAL_KILL\t9\n"));
        SceneRun.StartRun();
        SceneRun.Play("click PauseCanvas/PauseButton");
        Assert.Equal(500, Prime31.P31Prefs.getInt("BEST_SCORE"));
        Assert.Equal(9, Prime31.P31Prefs.getInt("TOTAL_KILL"));
        SceneRun.Play("click DebugMenu/LoadData");
        // LoadData copies the cloud's 9 kills back into the local prefs.
        Assert.Equal(9, PlayerPrefs.GetInt("TOTAL_KILL"));

        // Reset clears only the local prefs. The cloud keeps 500, which TestNetwork logs next to
        // the local 0 and which LoadData then brings back.
        SceneRun.Play("click DebugMenu/ResetPrefs");
        Assert.Equal(0, PlayerPrefs.GetInt("BEST_SCORE") + PlayerPrefs.GetInt("TOTAL_KILL"));
        Assert.Equal(500, Prime31.P31Prefs.getInt("BEST_SCORE"));
        Assert.Contains("BEST_SCORE : cloud 500 / local 0", SceneRun.Printed(() => SceneRun.Play("click DebugMenu/TestNetwork")));
        SceneRun.Play("click DebugMenu/LoadData");
        Assert.Equal(500, PlayerPrefs.GetInt("BEST_SCORE"));
        Assert.True(iCloudTools.TestICloudAccess());
    }

    [Fact]
    public void TheAdTestPanelShowsAnInterstitialAndTogglesTheBanner()
    {
        SceneRun.Start();
        // The ads manager is initialized by the scene start alone, with no command issued.
        Assert.True(AdsManager.isInitialized);
        SceneRun.Play("frames 60", "gui Show Interstitial", "frames 200", "gui Show Banner", "frames 60");
        Assert.InRange(AdsManager.timeSinceLastInterstitial, 0f, 3f);
        Assert.True(AdsManager.haveVisibleBanner);
        SceneRun.Play("gui Hide banner");
        Assert.False(AdsManager.haveVisibleBanner);
    }

    [Fact]
    public void TheEditorAgentShowsItsAdsFromResourcesAndReportsThem()
    {
        SceneRun.Start();
        var events = new List<AdEvent>();
        EditorAdAgent agent = EditorAdAgent.singleton;
        // Each show call creates a clone of an ad prefab, and Close presses one of its buttons and
        // checks that the clone is gone.
        Assert.True(agent.Initialize());
        agent.ShowInterstitial(events.Add);
        EngineHost.Step(40);
        Close("EditorIniterstitial(Clone)", "Close");
        agent.ShowRewardedVideo(events.Add);
        EngineHost.Step(40);
        Close("EditorRewardedVideo(Clone)", "Skip");
        // Skipping the rewarded video leaves timeSinceLastRewardedVideo at -1 and reports no
        // reward.
        Assert.Equal(-1f, agent.timeSinceLastRewardedVideo);
        agent.ShowRewardedVideo(events.Add);
        EngineHost.Step(40);
        Close("EditorRewardedVideo(Clone)", "Close");
        agent.ShowBannerTop(events.Add);
        agent.ShowBannerBottom(events.Add);
        // While the top banner is up, asking for the bottom one creates nothing.
        Assert.Null(GameObject.Find("EditorPhoneBannerBottom(Clone)"));
        agent.HideBanner();
        EngineHost.Step(1);
        Assert.Null(GameObject.Find("EditorPhoneBannerTop(Clone)"));
        AdEvent o = AdEvent.Opened, c = AdEvent.Closed;
        // Expected order: interstitial opened and closed; skipped video opened and closed with no
        // reward; watched video opened, closed, then Rewarded; top banner opened, then closed by
        // HideBanner.
        Assert.Equal(new[] { o, c, o, c, o, c, AdEvent.Rewarded, o, c }, events);
    }

    static void Close(string ad, string button)
    {
        // HostClick presses the button directly, and one step lets the ad close before the check.
        Button.HostClick(GameObject.Find(ad).transform.Find(button).GetComponent<Button>());
        EngineHost.Step(1);
        Assert.Null(GameObject.Find(ad));
    }

    [Fact]
    public void DebugMenuShowsStatsGivesPowerUpsAndSetsTheLevelAndCheatKeysStopTheWorldAndTime()
    {
        StartDebug(d => Seen(d));
        // T switches time between stopped and normal speed, even on the title menu.
        SceneRun.Play("key T");
        Assert.Equal(0f, Time.timeScale);
        SceneRun.Play("key T");
        Assert.Equal(1f, Time.timeScale);
        SceneRun.StartRun();
        // W switches the world's movement during a run.
        SceneRun.Play("key W");
        Assert.False(GamePlayVariables.Instance.WorldIsMoving);
        SceneRun.Play("key W");
        Assert.True(GamePlayVariables.Instance.WorldIsMoving);

        SceneRun.Play("click PauseCanvas/PauseButton");
        // In debug mode the pause button opens the debug menu as well.
        Assert.True(Active("DebugMenu"));
        Assert.Contains("TOTAL_KILL : 0", SceneRun.Text("DebugMenu/Stats"));
        // LogPrefs prints each pref on its own line, so the stat is matched between newlines.
        Assert.Contains("\nTOTAL_KILL : 0\n", SceneRun.Printed(() => SceneRun.Play("click DebugMenu/LogPrefs")));
        SceneRun.Play("click DebugMenu/Tnt");
        Assert.True(Active("PowerUpCanvas/Tnt"));
        SceneRun.Find("DebugMenu/Level").GetComponent<Slider>().value = 3f;
        // Moving the slider updates its label right away, before SetLevel.
        Assert.Equal("3", SceneRun.Text("DebugMenu/LevelText"));
        SceneRun.Play("click DebugMenu/SetLevel", "click PauseMenu/Back", "frames 30");
        // The slider's 3 shows as "Lvl 4" once the run resumes.
        Assert.Equal("Lvl 4", SceneRun.Text("ScoringUI/Level"));
    }

    [Fact]
    public void HudPiecesFollowTheGame()
    {
        StartDebug(d => Seen(d));
        SceneRun.Play("frames 40", "click MenuUI/TitlePanel/Shop");
        // In a debug run, after 40 frames, the HUD shows 60.00 FPS.
        Assert.Equal("60.00 FPS", SceneRun.Text("ScoringUI/Fps"));
        Assert.True(SceneRun.Find("MeshUI").GetComponent<Animator>().GetBool("Clicked"));
        SceneRun.Play("click ShopMenu/Back", "frames 60");
        // Bricks without enemies: nothing ends the run.
        GamePlayVariables.Instance.onlyBrickInstantiated = Resources.Load<GameObject>("Prefabs/Brick_PowerUps").GetComponent<PoolableObject>();
        SceneRun.StartRun();
        AudioSource[] layers = SceneRun.Find("Music").GetComponents<AudioSource>();
        // At the start of a run only the first of the four music layers is audible.
        Assert.Equal(new[] { 1f, 0f, 0f, 0f }, layers.Select(l => l.volume));

        // Parallax scrolls with the world; a combo of 3 brings the next music layer in.
        Transform parallax = SceneRun.Find("Parallax/Far/Layer0").transform;
        float x = parallax.position.x;
        SceneRun.Play("click PauseCanvas/PauseButton");
        // The combo field is fed "3" as if it had been edited. After 200 frames the second layer
        // has replaced the first.
        SceneRun.Find("DebugMenu/Combo").GetComponent<InputField>().onEndEdit.Invoke("3");
        SceneRun.Play("click DebugMenu/Back", "frames 200");
        Assert.Equal(new[] { 0f, 1f, 0f, 0f }, layers.Select(l => l.volume));
        // Over the same frames the far parallax layer moved more than 5 units left with the world.
        Assert.True(parallax.position.x < x - 5f);
        SceneRun.Play("key W");
        x = parallax.position.x;
        SceneRun.Play("frames 30");
        // Once W has stopped the world, the layer keeps exactly the same x.
        Assert.Equal(x, parallax.position.x);

        // The end screen's unlock shows the archer to unlock in front of the camera.
        SceneRun.Find("EndScreen").GetComponent<EndScreen>().VikingUnlockedAppear();
        // VikingUnlockedAppear is called directly, and 70 steps let the archer to unlock appear.
        EngineHost.Step(70);
        Assert.True(Active("MainCamera/VikingUnlocked/Viking" + GamePlayVariables.Instance.CharacterToUnlockIndex));
    }

    [Fact]
    public void ARunSendsItsAnalyticsAndTheRetryShowsTheInterstitialUnlessAdsAreRemoved()
    {
        SceneRun.Start(d => Seen(d));
        // Every brick is the plain one here, and each run below is waited on until the revive
        // offer shows.
        GamePlayVariables.Instance.onlyBrickInstantiated = Resources.Load<GameObject>("Prefabs/Brick_Plain").GetComponent<PoolableObject>();
        string text = SceneRun.Printed(() =>
        {
            SceneRun.StartRun();
            // A pause and a resume give the focusLost event, logged with 0 deaths.
            SceneRun.Play("pause on", "click PauseMenu/Resume");
            for (int run = 0; run < 2; run++)
            {
                // Waits up to 40 steps of 30 frames for each run's revive offer.
                for (int i = 0; i < 40 && !Active("ReviveCanvas"); i++) SceneRun.Play("frames 30");
                SceneRun.Play("click ReviveCanvas/Cancel", "frames 400", "click EndScreen/Retry", "frames 200"); // the interstitial plays to its end
                // Set after the first retry, so only that retry can show an interstitial.
                GamePlayVariables.Instance.NoAdsActive = true;
            }
        });
        // Each fragment only has to appear somewhere in the captured log. The counts below use
        // Split, where n matches give n + 1 pieces.
        Assert.All(new[] { "design Game:start", "CustomEvent focusLost {deaths=0}", "design GameOver:DeathType:", "CustomEvent gameOver {kills=",
            "resource Source 0 Coins Reward:endOfGame", "design Ads:Interstitial:Opened" }, e => Assert.Contains(e, text));
        // Two runs ended; the second retry, ads removed, showed none.
        Assert.Equal(new[] { 2, 1 }, new[] { "CustomEvent gameOver", "Ads:Interstitial:Opened" }.Select(e => text.Split(e).Length - 1));
    }
}
