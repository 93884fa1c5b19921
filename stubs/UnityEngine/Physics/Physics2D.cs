// Stand-in for UnityEngine.Physics2D and UnityEngine.RaycastHit2D: overlap and ray queries over the live colliders,
// and the fixed step's trigger enter/exit messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        // Trigger pairs overlapping after the last step, keyed by the two instance ids.
        static Dictionary<long, (Collider2D a, Collider2D b)> _pairs = new Dictionary<long, (Collider2D, Collider2D)>();

        static IEnumerable<(Collider2D c, Shape s)> Query(int layerMask)
        {
            foreach (Collider2D c in Collider2D.all.ToArray())
                if (c.IsLive(out _) && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return (c, c.WorldShape());
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var area = new Shape(Shape.Kind.Circle, null, point, radius);
            var found = new List<Collider2D>();
            foreach (var (c, s) in Query(layerMask)) if (area.Overlaps(s)) found.Add(c);
            return found.ToArray();
        }

        // The nearest hit along the ray.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 to = origin + direction.normalized * Math.Min(distance, 1e6f);
            RaycastHit2D hit = default;
            float nearest = float.MaxValue;
            foreach (var (c, s) in Query(layerMask))
                if (s.Cast(origin, to, out float t) && t < nearest)
                {
                    nearest = t;
                    hit = new RaycastHit2D { collider = c, point = Vector2.Lerp(origin, to, t) };
                }
            return hit;
        }

        /// <summary>Fixed step of the physics, called by the engine after the FixedUpdate calls: sends OnTriggerEnter2D /
        /// OnTriggerExit2D (other collider as argument) to both objects of each pair of colliders that start / stop
        /// overlapping, of which at least one is a trigger.</summary>
        internal static void UpdateTriggers()
        {
            Collider2D.all.RemoveAll(c => c.destroyed);
            var live = new List<(Collider2D c, Shape s, Rigidbody2D rb)>();
            foreach (Collider2D c in Collider2D.all)
                if (c.IsLive(out Rigidbody2D body)) live.Add((c, c.WorldShape(), body));

            var now = new Dictionary<long, (Collider2D a, Collider2D b)>();
            for (int i = 0; i < live.Count; i++)
            {
                var (a, sa, ra) = live[i];
                if (!a.isTrigger) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    var (b, sb, rb) = live[j];
                    if (j == i || (j < i && b.isTrigger) || sa.min.x > sb.max.x || sb.min.x > sa.max.x || sa.min.y > sb.max.y || sb.min.y > sa.max.y) continue;
                    // Colliders of one object or one body never meet each other.
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb) || !sa.Overlaps(sb)) continue;
                    var (x, y) = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[((long)x.GetInstanceID() << 32) | (uint)y.GetInstanceID()] = (x, y);
                }
            }

            var before = _pairs;
            _pairs = now;
            foreach (var kv in now)
                if (!before.ContainsKey(kv.Key)) Send("OnTriggerEnter2D", kv.Value.a, kv.Value.b);
            foreach (var kv in before)
                if (!now.ContainsKey(kv.Key)) Send("OnTriggerExit2D", kv.Value.a, kv.Value.b);
        }

        static void Send(string message, Collider2D a, Collider2D b)
        {
            if (a.gameObject != null) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b.gameObject != null) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
