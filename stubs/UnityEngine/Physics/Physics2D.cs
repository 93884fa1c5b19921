// Stand-in for UnityEngine.Physics2D and UnityEngine.RaycastHit2D: overlap and ray queries over the live colliders,
// and the fixed step: body motion, then trigger enter/stay/exit messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;

        // Trigger pairs overlapping after the last step, keyed by the two instance ids.
        static Dictionary<long, (Collider2D a, Collider2D b)> _pairs = new Dictionary<long, (Collider2D, Collider2D)>();

        static IEnumerable<(Collider2D c, Shape s)> Query(int layerMask)
        {
            foreach (Collider2D c in Collider2D.all.ToArray())
                if (c.IsLive(out _) && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                    yield return (c, c.WorldShape());
        }

        static Collider2D[] Overlap(Shape area, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var (c, s) in Query(layerMask)) if (area.Overlaps(s)) found.Add(c);
            return found.ToArray();
        }

        static Shape Circle(Vector2 p, float r) => new Shape(Shape.Kind.Circle, null, p, r);

        static Shape Box(Vector2 p, Vector2 size, float angle)
        {
            Quaternion q = Quaternion.Euler(0f, 0f, angle);
            Vector2 h = size * 0.5f;
            Vector2 P(float x, float y) => (Vector2)(q * new Vector3(x, y, 0f)) + p;
            return new Shape(Shape.Kind.Polygon, new[] { P(-h.x, -h.y), P(h.x, -h.y), P(h.x, h.y), P(-h.x, h.y) }, Vector2.zero, 0f);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => Overlap(Circle(point, radius), layerMask);
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => First(OverlapCircleAll(point, radius, layerMask));
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => Overlap(Box(point, size, angle), layerMask);
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => First(OverlapBoxAll(point, size, angle, layerMask));

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var found = new List<Collider2D>();
            foreach (var (c, s) in Query(layerMask)) if (s.Contains(point)) found.Add(c);
            return found.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => First(OverlapPointAll(point, layerMask));

        static Collider2D First(Collider2D[] a) => a.Length > 0 ? a[0] : null;

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float len = Math.Min(distance, 1e6f);
            Vector2 to = origin + direction.normalized * len;
            var hits = new List<RaycastHit2D>();
            foreach (var (c, s) in Query(layerMask))
                if (s.Cast(origin, to, out float t, out Vector2 n))
                    hits.Add(new RaycastHit2D { collider = c, point = Vector2.Lerp(origin, to, t), normal = n, distance = t * len, fraction = t });
            hits.Sort((x, y) => x.fraction.CompareTo(y.fraction));
            return hits.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        /// <summary>Fixed step of the physics, called by the engine after the FixedUpdate calls: moves the bodies by their
        /// velocity, then sends OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D (other collider as argument) to both
        /// objects of each pair of overlapping colliders of which at least one is a trigger.</summary>
        internal static void UpdateTriggers()
        {
            float dt = Time.fixedDeltaTime;
            Rigidbody2D.all.RemoveAll(r => r.destroyed);
            foreach (Rigidbody2D rb in Rigidbody2D.all.ToArray())
            {
                if (!rb.simulated || rb.bodyType == RigidbodyType2D.Static || !rb.gameObject.activeInHierarchy) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += gravity * rb.gravityScale * dt;
                if (rb.velocity != Vector2.zero) rb.position += rb.velocity * dt;
                if (rb.angularVelocity != 0f) rb.rotation += rb.angularVelocity * dt;
            }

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
                Send(before.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D", kv.Value.a, kv.Value.b);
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
