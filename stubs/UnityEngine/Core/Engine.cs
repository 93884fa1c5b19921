// Stand-in for the Unity engine: the player loop (lifecycle by reflection, coroutines, Invoke, destroys)
// and the host API EngineHost (not Unity's) that drives it headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, eof;
        internal int resumeFrame;
        internal float resumeTime;
        internal Coroutine waitFor;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    internal static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static bool inFrame, inEndOfFrame;
        static double fixedAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        // ---- reflection ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        internal static void Call(Component c, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                // Any message method that returns IEnumerator is started here as a coroutine,
                // including Update, FixedUpdate and LateUpdate. Unity does not accept those three
                // as coroutines and reports a script error instead.
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            catch (ArgumentException ex) { Debug.LogException(ex); }
        }

        internal static void Message(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m != null) Call(c, m, new[] { arg });
        }

        // ---- lifecycle ----
        internal static void Wake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Message(c, "Awake");
            if (!c.destroyed && c.IsEnabled && c.go.activeInHierarchy) Enable(c);
        }
        internal static void Enable(Component c)
        {
            if (c.enabledCalled) return;
            c.enabledCalled = true;
            Message(c, "OnEnable");
        }
        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Message(c, "OnDisable");
        }

        internal static void ActivityChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }
        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c.destroyed) continue;
                if (!c.awoken) Wake(c);
                else if (c.IsEnabled) Enable(c);
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.go.activeInHierarchy) Activate(ch.go);
        }
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform ch in go.transform.children.ToArray())
                if (ch.go.activeSelf) Deactivate(ch.go);
        }

        static void Broadcast(string name)
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed || !c.IsEnabled || !c.started || !go.activeInHierarchy) continue;
                    MethodInfo m = FindMethod(c.GetType(), name);
                    if (m != null) Call(c, m, null);
                }
            }
        }
        internal static void BroadcastAll(string name, object arg)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (!c.destroyed && c.awoken) Message(c, name, arg);
        }

        static void RunStarts()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.started || c.destroyed || !c.awoken || !c.IsEnabled || !go.activeInHierarchy) continue;
                    c.started = true;
                    Message(c, "Start");
                }
            }
        }

        // ---- destroy ----
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject g) { DestroyTree(g); return; }
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            if (obj is Component c)
            {
                if (c.awoken)
                {
                    Disable(c);
                    Message(c, "OnDestroy");
                }
                Kill(c);
                c.go.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }
        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
        }
        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) Deactivate(g);
            var all = new List<GameObject>();
            Collect(g, all);
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray())
                    if (c.awoken && !c.destroyed) Message(c, "OnDestroy");
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components) Kill(c);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            g.transform.parentT?.children.Remove(g.transform);
        }
        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform ch in g.transform.children.ToArray()) Collect(ch.go, all);
        }
        static void ProcessDestroys()
        {
            Object[] due = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object o in due) DestroyNow(o);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == owner) c.done = true;
        }
        static void Advance(Coroutine co)
        {
            co.eof = false; co.waitFor = null; co.resumeTime = 0f;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true; // a coroutine waiting on this one resumes at once, as in Unity
                    foreach (Coroutine w in coroutines.ToArray()) if (w.waitFor == co && !w.done) Advance(w);
                    return;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.resumeFrame = Time.frameCount + 1;
                if (cur is WaitForSeconds ws) co.resumeTime = Time.time + ws.seconds;
                else if (cur is WaitForEndOfFrame) { co.eof = true; if (inFrame && !inEndOfFrame) co.resumeFrame = Time.frameCount; }
                else if (cur is Coroutine other && !other.done) co.waitFor = other;
                return;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.eof != endOfFrame || Time.frameCount < co.resumeFrame || Time.time < co.resumeTime) continue;
                if (co.waitFor != null && !co.waitFor.done) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }
        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || Time.time < inv.due) continue;
                invokes.Remove(inv);
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m, null);
            }
        }

        // ---- frame ----
        internal static void Frame()
        {
            inFrame = true;
            Time.BeginFrame();
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-5 && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixed = true;
                Broadcast("FixedUpdate");
                Physics2D.UpdateTriggers();
                Time.inFixed = false;
                ProcessDestroys();
            }
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            RunInvokes();
            ProcessDestroys();
            Broadcast("LateUpdate");
            // OnGUI is broadcast exactly once per frame in this stub. Unity calls it once per GUI
            // event, so it usually runs several times a frame, at least for layout and for
            // repaint.
            Broadcast("OnGUI");
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroys();
            Input.EndFrame();
            inFrame = false;
            SceneManager.LoadPending();
        }

        internal static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray()) if (go.transform.parentT == null) DestroyNow(go);
            gameObjects.Clear();
            pendingDestroys.Clear(); coroutines.Clear(); invokes.Clear();
            fixedAccumulator = 0;
            Time.Reset(); Input.Reset(); Screen.Reset();
            SceneManager.Reset(); Resources.registry.Clear(); PlayerPrefs.Unload();
            EngineHost.QuitRequested = false;
        }
    }

    /// <summary>Host API (not Unity's): drives the headless stand-in engine.</summary>
    public static class EngineHost
    {
        public static bool QuitRequested { get; internal set; }
        public static void Reset() => Engine.Reset();
        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Engine.Frame(); }
        public static void PointerDown(Vector2 screenPos) => Input.PointerDown(screenPos);
        public static void PointerMove(Vector2 screenPos) => Input.PointerMove(screenPos);
        public static void PointerUp() => Input.PointerUp();
        public static void KeyDown(KeyCode key) => Input.Key(key, true);
        public static void KeyUp(KeyCode key) => Input.Key(key, false);
        public static void SendApplicationPause(bool paused) => Engine.BroadcastAll("OnApplicationPause", paused);
        public static void RegisterResource(string path, Object obj)
        {
            if (obj is GameObject go && go.transform.parent == null)
            {
                bool was = go.activeInHierarchy;
                go.isAsset = true;
                Engine.ActivityChanged(go, was);
            }
            Resources.registry[path] = obj;
        }
    }
}
