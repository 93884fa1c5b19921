// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityAction).
// Listeners are kept as delegates; Instantiate copies those whose target is a UnityEngine.Object,
// rebound to the clone when the target lies inside the cloned tree (see Cloner).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        protected void AddCall(Delegate d) { if (d != null) calls.Add(d); }
        protected void RemoveCall(Delegate d) => calls.RemoveAll(c => c.Equals(d));
        protected Delegate[] Snapshot() => calls.ToArray();
        public void RemoveAllListeners() => calls.Clear();

        /// <summary>
        /// Listeners added at runtime are carried over to the clone here. In Unity, listeners added
        /// through AddListener are not serialized, so an instantiated copy starts without them.
        /// </summary>
        internal void CopyListeners(UnityEventBase from, Func<Object, Object> remap)
        {
            foreach (Delegate d in from.calls)
            {
                if (!(d.Target is Object target)) continue;
                Object to = remap(target);
                calls.Add(ReferenceEquals(to, target) ? d : Delegate.CreateDelegate(d.GetType(), to, d.Method));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (Delegate d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }

    /// <summary>
    /// This two-argument event has no RemoveListener, unlike Unity's UnityEvent&lt;T0, T1&gt;,
    /// which has one.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (Delegate d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
