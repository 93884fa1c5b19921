// Stands in for Unity's Animator: bools and triggers are kept and readable; clips are timers the host attaches
// (HostAddClipEvent) whose end calls a method on the GameObject, as the engine calls animation events.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private sealed class ClipEvent
        {
            public string key, method;
            public float length;
            public object arg;
        }

        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly List<ClipEvent> _clips = new List<ClipEvent>();
        private readonly List<ClipEvent> _running = new List<ClipEvent>();

        /// <summary>Host API (not Unity's): when <paramref name="trigger"/> is set as a trigger, set true as a bool or
        /// entered by Play(state), the animator calls <paramref name="methodName"/> (with <paramref name="arg"/> if given)
        /// on its GameObject after <paramref name="length"/> seconds of scaled time.</summary>
        public static void HostAddClipEvent(Animator animator, string trigger, float length, string methodName, object arg = null)
        {
            animator._clips.Add(new ClipEvent { key = trigger, length = length, method = methodName, arg = arg });
        }

        // Unity ignores parameters of an animator that is not playing (inactive or disabled).
        private bool Playing => enabled && gameObject.activeInHierarchy;

        public void SetTrigger(string name)
        {
            if (!Playing) return;
            _bools[name] = !Enter(name);
        }

        public void ResetTrigger(string name)
        {
            if (Playing) _bools[name] = false;
        }

        public void SetBool(string name, bool value)
        {
            if (!Playing) return;
            _bools[name] = value;
            if (value) Enter(name);
        }

        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;

        public void SetInteger(string name, int value)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            if (Playing) Enter(stateName);
        }

        // Starts (or restarts) the clips attached to key; true when a clip consumed it.
        private bool Enter(string key)
        {
            _running.RemoveAll(c => c.key == key);
            bool any = false;
            foreach (ClipEvent c in _clips)
            {
                if (c.key != key) continue;
                _running.Add(new ClipEvent { key = c.key, method = c.method, arg = c.arg, length = c.length });
                any = true;
            }
            return any;
        }

        private void Update()
        {
            if (_running.Count == 0) return;
            List<ClipEvent> due = new List<ClipEvent>();
            foreach (ClipEvent c in _running)
            {
                c.length -= Time.deltaTime;
                if (c.length <= 0f) due.Add(c);
            }
            foreach (ClipEvent c in due)
            {
                if (!_running.Remove(c)) continue;
                gameObject.SendMessage(c.method, c.arg, SendMessageOptions.RequireReceiver);
            }
        }

        // As in Unity, a disabled animator forgets its state and parameters.
        private void OnDisable()
        {
            _bools.Clear();
            _running.Clear();
        }
    }
}
