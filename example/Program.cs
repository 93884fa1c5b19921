/*
 * Drives the game from a text script. Main registers and loads the scene, steps two frames, then
 * reads standard input line by line, skipping blank lines and '#' lines and echoing each command
 * before passing it to Run. Run turns a command into injected input or a printed query; input
 * commands step one frame so the game reacts before the next line. Find resolves slash paths from
 * scene roots for commands that name objects. A failing command is printed and the loop goes on;
 * "quit", a quit request or end of input stops it.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of the engine: registers the game's scene, loads it, runs frames and reads
/// commands from standard input (see README).
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(GameScene.Name);
        EngineHost.Step(2);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { if (!Run(line)) break; }
            catch (Exception e) { Console.WriteLine("! " + e.GetType().Name + ": " + e.Message); }
        }
    }

    /// <summary>Runs one command; false to quit.</summary>
    public static bool Run(string line)
    {
        // Splits at the first space only, so "toggle Canvas/Sound on" gives the command "toggle"
        // and the argument "Canvas/Sound on".
        string[] w = line.Split(' ', 2);
        string arg = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "frames": EngineHost.Step(int.Parse(arg)); break;
            case "down": EngineHost.PointerDown(Point(arg)); EngineHost.Step(1); break;
            case "move": EngineHost.PointerMove(Point(arg)); EngineHost.Step(1); break;
            case "up": EngineHost.PointerUp(); EngineHost.Step(1); break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg);
                // A key press spans two frames: down in one, up in the next.
                EngineHost.KeyDown(key); EngineHost.Step(1); EngineHost.KeyUp(key); EngineHost.Step(1);
                break;
            case "click": Button.HostClick(Find(arg).GetComponent<Button>()); EngineHost.Step(1); break;
            case "gui": GUI.HostClick(arg); EngineHost.Step(1); break;
            case "alert": PaperPlaneTools.Alert.HostChoose(arg); EngineHost.Step(1); break;
            case "toggle":
                string[] t = arg.Split(' ');
                Toggle.HostSet(Find(t[0]).GetComponent<Toggle>(), t[1] == "on");
                EngineHost.Step(1);
                break;
            case "text": Console.WriteLine(Find(arg).GetComponent<Text>().text); break;
            case "active": Console.WriteLine(Find(arg).activeInHierarchy); break;
            case "pref":
                // A key saved as an int falls back to the int value as text.
                Console.WriteLine(PlayerPrefs.HasKey(arg)
                    ? PlayerPrefs.GetString(arg, PlayerPrefs.GetInt(arg, 0).ToString()) : "(none)");
                break;
            case "timescale": Console.WriteLine(Time.timeScale); break;
            // Any argument other than "off", including none, pauses.
            case "pause": EngineHost.SendApplicationPause(arg != "off"); EngineHost.Step(1); break;
            case "quit": return false;
            default: Console.WriteLine("? unknown command"); break;
        }
        return true;
    }

    static Vector2 Point(string s)
    {
        string[] p = s.Split(' ');
        // Invariant culture, so "1.5" parses the same in every locale; a missing second coordinate
        // throws, and Main prints it.
        return new Vector2(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture));
    }

    /// <summary>A game object by its path from a root, active or not ("Canvas/Menu/Play").</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in GameScene.Roots())
        {
            // Roots sharing a name are all tried, and the first one holding the rest of the path
            // wins; "Canvas/Menu/Play" splits into "Canvas" and "Menu/Play".
            if (root.name != parts[0]) continue;
            if (parts.Length == 1) return root;
            Transform child = root.transform.Find(parts[1]);
            if (child != null) return child.gameObject;
        }
        throw new ArgumentException("no object at " + path);
    }
}
