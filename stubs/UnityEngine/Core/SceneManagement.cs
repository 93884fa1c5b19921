// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are registered builders, see EngineHost).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => buildIndex >= 0;
        public bool IsValid() => buildIndex >= 0;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static int pending = -1;

        public static int sceneCountInBuildSettings => scenes.Count;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName)
        {
            int i = scenes.FindIndex(s => s.name == sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            else LoadScene(i);
        }
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= scenes.Count) { Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded."); return; }
            pending = sceneBuildIndex;
            if (!Engine.inFrame) LoadPending();
        }

        internal static void Register(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }
        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            foreach (GameObject go in Engine.gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.isAsset) Engine.DestroyNow(go);
            active = new Scene { name = scenes[index].name, buildIndex = index };
            scenes[index].build?.Invoke();
        }
        internal static void Reset() { scenes.Clear(); active = new Scene { name = "", buildIndex = -1 }; pending = -1; }
    }
}
