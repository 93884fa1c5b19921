// Stand-in for the Unity engine: Object.Instantiate's copy of a GameObject tree.
// Game types: the fields Unity serializes (public / [SerializeField], non-static, non-readonly, serializable type).
// Engine stand-in types: all their fields (their "native" state). References to objects inside the tree go to the clones.
using System;
#pragma warning disable SYSLIB0050
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // A shallow copy, so lists and other reference fields stay shared with the
                // original, whereas Unity's Instantiate of an asset copies its serialized data.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, null, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, map, 0);
            root.name = src.name + "(Clone)";
            Transform t = root.transform, st = src.transform;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            if (parent == null) { t.position = st.position; t.rotation = st.rotation; }
            root.isAsset = false;
            Engine.ActivityChanged(root, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag; go.layer = src.layer; go.hideFlags = src.hideFlags; go.selfActive = src.activeSelf;
            if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
            else go.isAsset = true; // keeps the tree asleep until it is complete
            Transform t = go.transform, st = src.transform;
            t.localPos = st.localPos; t.localRot = st.localRot; t.localScl = st.localScl;
            if (st is RectTransform sr && t is RectTransform r)
            { r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.sizeDelta = sr.sizeDelta; }
            map[src] = go; map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = go;
                if (c is Behaviour b) ((Behaviour)n).on = b.on;
                go.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform ch in src.transform.children) CloneTree(ch.go, t, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(UnityEventBase); t = t.BaseType)
            {
                bool all = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!all && !IsSerialized(f)) continue;
                    object v = CloneValue(f.GetValue(src), map, all, depth);
                    if (v != Skip) f.SetValue(dst, v);
                }
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return !IsCollection(t.GetGenericArguments()[0]) && Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == engine) return true;
            if (t.Assembly == typeof(object).Assembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }
        static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static object CloneValue(object v, Dictionary<Object, Object> map, bool all, int depth)
        {
            // A null field stays null in the clone, whereas Unity's serializer gives a null field
            // of a serializable class type a new default instance.
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 10) return Skip;
            if (v is UnityEventBase ev)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                ne.CopyListeners(ev, x => map.TryGetValue(x, out Object n) ? n : x);
                return ne;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Unskip(CloneValue(a.GetValue(i), map, all, depth + 1)), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(Unskip(CloneValue(e, map, all, depth + 1)));
                return nl;
            }
            if (v is IDictionary d && all && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d) nd[Unskip(CloneValue(e.Key, map, all, depth + 1))] = Unskip(CloneValue(e.Value, map, all, depth + 1));
                return nd;
            }
            if (t.Assembly == typeof(object).Assembly || v is Delegate) return Skip;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
        static object Unskip(object v) => v == Skip ? null : v;
    }
}
