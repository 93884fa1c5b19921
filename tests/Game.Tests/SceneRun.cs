using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the example host does (fresh engine, empty prefs folder, the scene loaded)
/// and plays it through the host's own commands.
/// </summary>
public static class SceneRun
{
    public static void Start(Action<string> seedPrefs = null)
    {
        EngineHost.Reset();
        UnityEngine.Random.InitState(0);
        string dir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PREFS_DIR", dir);
        seedPrefs?.Invoke(dir);
        GameScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameScene.Name);
        EngineHost.Step(2);
    }

    /// <summary>Runs host commands, one a line (see Program.Run).</summary>
    public static void Play(params string[] commands)
    {
        foreach (string c in commands) Program.Run(c);
    }

    public static GameObject Find(string path) => Program.Find(path);

    /// <summary>What the game prints while it runs.</summary>
    public static string Printed(Action run)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { run(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    public static string Text(string path) => Find(path).GetComponent<Text>().text;

    /// <summary>From the menu into a run, past the tutorial (already seen).</summary>
    public static void StartRun()
    {
        PlayerPrefs.SetInt("TUTORIAL_ALREADY_SEEN_PREF", 1);
        GamePlayVariables.Instance.TutorialAlreadySeen = true;
        GamePlayVariables.Instance.ForceTutorialDisplay = false;
        Play("click MenuUI/TitlePanel/Play", "frames 60");
    }
}
