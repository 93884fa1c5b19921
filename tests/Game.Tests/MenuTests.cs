/*
 * Drives the scene with SceneRun command strings and inspects the resulting objects. PlayerPrefs
 * files are written into the directory passed to SceneRun.Start, so a later launch can read what
 * an earlier one saved. Until advances frames one at a time until a condition holds, and Shoot
 * makes one fixed drag on the touch surface.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Starting a run from the title menu (the tutorial the first time), the character selection and
/// the texts, played through the scene as the example host does.
/// </summary>
[Collection("Engine")]
public class MenuTests
{
    /// <summary>
    /// Path.Combine throws on a null first argument, so UNITY_PREFS_DIR must be set before this
    /// property is read.
    /// </summary>
    static string PrefsFile => Path.Combine(Environment.GetEnvironmentVariable("UNITY_PREFS_DIR"), "playerprefs.txt");

    /// <summary>
    /// Each prefs line is tab-separated: a type letter, a key and a value.
    /// </summary>
    static void Prefs(string dir, string lines) => File.WriteAllText(Path.Combine(dir, "playerprefs.txt"), lines);

    static void Until(Func<bool> done)
    {
        // The loop is capped at 3000 frames so a condition that is never met fails the assertion
        // instead of hanging; a condition already true steps no frames.
        for (int i = 0; i < 3000 && !done(); i++) EngineHost.Step(1);
        Assert.True(done());
    }

    /// <summary>
    /// Presses at (400, 500), drags to (169, 269), releases, then lets 40 frames pass.
    /// </summary>
    static void Shoot() => SceneRun.Play("down 400 500", "move 169 269", "up", "frames 40");

    /// <summary>
    /// Names are matched by prefix because pooled instances carry suffixes such as "(Clone)".
    /// </summary>
    static bool Bricks(string name) => Object.FindObjectsOfType<PoolableObject>().Any(p => p.name.StartsWith(name));

    [Fact]
    public void TheFirstStartPlaysEveryTutorialPhaseThenARealRun()
    {
        // No prefs file is written, so the tutorial flag is absent and Play enters the tutorial.
        SceneRun.Start();
        TutorialManager tutorial = Object.FindObjectOfType<TutorialManager>();
        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 160");
        Assert.True(tutorial.InTutorial && SceneRun.Find("TutorialCanvas").activeSelf);
        Assert.Equal((int)Phases.START, tutorial.currentTutorialPhase);
        // While the tutorial runs, only tutorial bricks exist.
        Assert.True(Bricks("Brick_Tutorial") && !Bricks("Brick_Plain"));
        SceneRun.Play("click TutorialCanvas/Next", "frames 70", "click TutorialCanvas/Next", "frames 30");
        Assert.Equal((int)Phases.ARROW_TEST_START, tutorial.currentTutorialPhase);
        // Three shots move the phase on from ARROW_TEST_START to ARROWS_SHOTS.
        Shoot(); Shoot(); Shoot();
        SceneRun.Play("frames 90");
        Assert.Equal((int)Phases.ARROWS_SHOTS, tutorial.currentTutorialPhase);
        Transform bird = Object.FindObjectOfType<FlyingBirdStateController>().transform;
        // Waits until the bird has flown in below x 9.35, where the fixed drag meets it.
        Until(() => bird.position.x < 9.35f);
        Shoot();
        Until(() => tutorial.currentTutorialPhase == (int)Phases.ENEMY_KILLED);
        // From ENEMY_KILLED, Next and two Space presses (two jumps) reach JUMP_TEST_DONE.
        SceneRun.Play("frames 190", "click TutorialCanvas/Next", "frames 30", "key Space", "frames 60", "key Space", "frames 160");
        Assert.Equal((int)Phases.JUMP_TEST_DONE, tutorial.currentTutorialPhase);

        // Hit by the spike: Next recovers, the spike comes round again and a jump clears it.
        Transform spike = Object.FindObjectOfType<HazardController>().transform;
        // Waits until the spike reaches x 0.9, so that it hits the archer.
        Until(() => spike.position.x < 0.9f);
        SceneRun.Play("frames 100", "click TutorialCanvas/Next");
        // Waits for the spike to go back beyond x 20, then to come within 2.75, which is the point
        // at which a jump clears it.
        Until(() => spike.position.x > 20f);
        Until(() => spike.position.x < 2.75f);
        SceneRun.Play("key Space");
        Until(() => tutorial.currentTutorialPhase == (int)Phases.JUMPED_OVER_OBSTACLE);
        SceneRun.Play("frames 100", "click TutorialCanvas/Next");
        Assert.Equal((int)Phases.END, tutorial.currentTutorialPhase);
        // The tutorial's end saves this flag; later launches read it to skip the tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_ALREADY_SEEN_PREF"));
        // 320 frames let the canvas close and run bricks spawn.
        SceneRun.Play("frames 320");
        Assert.False(SceneRun.Find("TutorialCanvas").activeSelf);
        Assert.True(Bricks("Brick_Plain") || Bricks("Brick_PowerUps"));
    }

    [Fact]
    public void SkipEndsTheTutorialIntoARunAndTheNextLaunchStartsARunAtOnce()
    {
        SceneRun.Start();
        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 160", "click TutorialCanvas/Skip", "frames 320");
        Assert.False(Object.FindObjectOfType<TutorialManager>().InTutorial);
        Assert.False(SceneRun.Find("TutorialCanvas").activeSelf);
        Assert.True(Bricks("Brick_Plain") || Bricks("Brick_PowerUps"));

        // Copies the prefs this run saved into the next launch, so the tutorial flag carries over.
        string saved = File.ReadAllText(PrefsFile);
        SceneRun.Start(dir => Prefs(dir, saved));
        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 160");
        Assert.False(SceneRun.Find("TutorialCanvas").activeSelf);
        // A phase of 0 shows the tutorial never started.
        Assert.Equal(0, Object.FindObjectOfType<TutorialManager>().currentTutorialPhase);
        Assert.True(Bricks("Brick_Plain") && !Bricks("Brick_Tutorial"));
    }

    [Fact]
    public void ALockedArcherShowsItsObjectiveCountAndAnUnlockedOneStaysChosenAcrossARestart()
    {
        SceneRun.Start();
        Assert.True(SceneRun.Find("Characters/Archer1/Lock").activeSelf);
        // The lock shows the count 3, and clicking the locked stone leaves the cursor on Archer0.
        Assert.Equal("3", SceneRun.Text("Characters/Archer1/Lock/Count"));
        SceneRun.Play("click Characters/Archer1/Stone");
        Assert.True(SceneRun.Find("Characters/Archer0/Cursor").activeSelf);
        Assert.False(SceneRun.Find("Characters/Archer1/Cursor").activeSelf);

        // With both objective keys and the tutorial flag set, Archer1 is unlocked and its stone is
        // linked to Archer0's stone for up/down navigation.
        SceneRun.Start(dir => Prefs(dir, "i\tObjective0\t1\ni\tObjective1\t1\ni\tTUTORIAL_ALREADY_SEEN_PREF\t1\n"));
        Button stone0 = SceneRun.Find("Characters/Archer0/Stone").GetComponent<Button>();
        Button stone1 = SceneRun.Find("Characters/Archer1/Stone").GetComponent<Button>();
        Assert.False(SceneRun.Find("Characters/Archer1/Lock").activeSelf);
        Assert.Same(stone1, stone0.navigation.selectOnUp);
        Assert.Same(stone0, stone1.navigation.selectOnDown);
        SceneRun.Play("click Characters/Archer1/Stone");
        Assert.True(SceneRun.Find("Characters/Archer1/Cursor").activeSelf);
        Assert.False(SceneRun.Find("Characters/Archer0/Cursor").activeSelf);

        // Back from the pause menu restarts the scene straight into a run with the same archer.
        SceneRun.Play("click MenuUI/TitlePanel/Play", "frames 60", "click PauseCanvas/PauseButton", "click PauseMenu/Back", "frames 60");
        // After the restart, the archer chosen before it is selected and active, the other is
        // inactive, and the camera follows the chosen one.
        var archers = Object.FindObjectOfType<CharacterSelect>().characters;
        Assert.True(archers[1].Selected && archers[1].gameObject.activeInHierarchy);
        Assert.False(archers[0].gameObject.activeSelf);
        Assert.Same(archers[1].gameObject, Object.FindObjectOfType<CameraFollowPlayer>().CameraTargetToFollow);
    }

    [Fact]
    public void EveryKeyedTextShowsItsValueFromTheLanguageFile()
    {
        // Builds a key-to-value map from the English file, skipping lines that lack '=' or start
        // with '#'. Each value is everything after the first '=', so values may contain '='.
        // ToDictionary throws if a key appears twice.
        var file = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Language.en.txt"))
            .Where(l => l.Contains('=') && !l.StartsWith("#")).ToDictionary(l => l.Split('=')[0], l => l.Substring(l.IndexOf('=') + 1));
        SceneRun.Start();
        // Opening the shop and the options makes their texts active, so they are checked too.
        SceneRun.Play("click MenuUI/TitlePanel/Shop", "frames 30", "click MenuUI/TitlePanel/Options", "frames 30");
        // FindObjectsOfTypeAll also returns inactive objects, so the text check is limited to
        // shown ones. The next assertion requires every key, shown or not, to exist in the file.
        TranslationByKey[] shown = Resources.FindObjectsOfTypeAll<TranslationByKey>().Where(t => t.isActiveAndEnabled).ToArray();
        Assert.Contains(shown, t => t.key == "Play");
        Assert.All(shown, t => Assert.Equal(file[t.key], t.GetComponent<Text>().text));
        Assert.All(Resources.FindObjectsOfTypeAll<TranslationByKey>(), t => Assert.True(file.ContainsKey(t.key), t.key));
    }
}
