// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are registered builders, see EngineHost).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Scene active = new Scene { name = "" };
        static string pending;

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName)
        {
            if (!scenes.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
            pending = sceneName;
            // Outside a frame the load happens at once, unlike Unity, where LoadScene finishes
            // only in the next frame.
            if (!Engine.inFrame) LoadPending();
        }

        internal static void Register(string name, Action build) => scenes[name] = build;
        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            foreach (GameObject go in Engine.gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.isAsset) Engine.DestroyNow(go);
            active = new Scene { name = name };
            scenes[name]?.Invoke();
        }
        internal static void Reset() { scenes.Clear(); active = new Scene { name = "" }; pending = null; }
    }
}
