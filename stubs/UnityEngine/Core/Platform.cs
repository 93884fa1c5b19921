// Stand-in for the Unity engine: Time, Input, Screen, Application, Cursor, QualitySettings, SleepTimeout, Debug.
// Application.platform is Android unless UNITY_PLATFORM names another (IPhonePlayer, OSXPlayer).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Frame = 1f / 60f;
        internal static double timeD, unscaledD, fixedTimeD;
        internal static bool inFixed;
        static float dt;
        static int frames;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => frames == 0 ? 0f : Frame;
        public static float time => inFixed ? (float)fixedTimeD : (float)timeD;
        public static float realtimeSinceStartup => (float)unscaledD;
        public static int frameCount => frames;

        internal static void BeginFrame()
        {
            frames++;
            // Every frame lasts exactly 1/60 s times timeScale, unlike Unity, where deltaTime is
            // the measured frame time.
            dt = Frame * timeScale;
            timeD += dt;
            unscaledD += Frame;
        }
        internal static void Reset() { timeD = unscaledD = fixedTimeD = 0; dt = 0f; frames = 0; timeScale = 1f; fixedDeltaTime = 0.02f; inFixed = false; }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, P = 112, T = 116, W = 119, Mouse0 = 323 }

    public static class Input
    {
        static bool held, down;
        static Vector2 pos;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0 is tracked, so other buttons always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetKey(KeyCode key) => keys.Contains(key) || (key == KeyCode.Mouse0 && held);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key) || (key == KeyCode.Mouse0 && down);

        internal static void PointerDown(Vector2 p) { held = true; down = true; pos = p; }
        internal static void PointerMove(Vector2 p) { pos = p; }
        internal static void PointerUp() { held = false; }
        internal static void Key(KeyCode k, bool press)
        {
            if (press) { if (keys.Add(k)) keysDown.Add(k); }
            else keys.Remove(k);
        }
        internal static void EndFrame() { down = false; keysDown.Clear(); }
        internal static void Reset() { EndFrame(); held = false; pos = Vector2.zero; keys.Clear(); }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
        internal static void Reset() { width = 1080; height = 1920; sleepTimeout = SleepTimeout.SystemSetting; }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1, IPhonePlayer = 8, Android = 11
    }

    public enum SystemLanguage
    {
        Chinese = 6, Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37
    }

    public static class Application
    {
        /// <summary>
        /// Read from the UNITY_PLATFORM environment variable, else Android, unlike Unity, which
        /// reports the real platform.
        /// </summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.Android;
        public static bool isEditor => false;
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static string identifier => "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE"), true, out SystemLanguage l) ? l : SystemLanguage.English;
        /// <summary>
        /// Only sets a flag here; Unity closes the player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// Only prints the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        class Logger : ILogger { public bool logEnabled { get; set; } = true; }

        public static ILogger unityLogger { get; } = new Logger();
        /// <summary>
        /// Always false, unlike Unity, which is true in the editor and development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        static void Write(string kind, object message)
        {
            if (unityLogger.logEnabled) Console.WriteLine(kind + (message == null ? "Null" : message.ToString()));
        }
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        public static void Break() { }
    }
}
