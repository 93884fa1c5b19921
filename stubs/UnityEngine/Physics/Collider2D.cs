// Stand-in for UnityEngine.Collider2D and its kinds BoxCollider2D, CircleCollider2D, EdgeCollider2D: shapes in world
// space (from the transform's position, rotation and scale) that Physics2D tests for triggers and queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        public bool isTrigger { get; set; }

        protected void Awake() { if (!all.Contains(this)) all.Add(this); }
        protected void OnDestroy() { all.Remove(this); }

        // Whether the physics sees this collider now; rb is its body.
        internal bool IsLive(out Rigidbody2D rb)
        {
            rb = null;
            if (destroyed || !enabled || !gameObject.activeInHierarchy) return false;
            rb = GetComponentInParent<Rigidbody2D>();
            return true;
        }

        internal virtual Shape WorldShape() => new Shape(Shape.Kind.Polygon, new Vector2[0], Vector2.zero, 0f);

        // Maps a point of collider space to world space.
        internal Vector2[] ToWorld(params Vector2[] local)
        {
            Transform t = transform;
            Vector3 p = t.position, s = t.lossyScale;
            Quaternion r = t.rotation;
            var w = new Vector2[local.Length];
            for (int i = 0; i < local.Length; i++)
                w[i] = p + r * new Vector3(local[i].x * s.x, local[i].y * s.y, 0f);
            return w;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape WorldShape()
        {
            Vector2 h = size * 0.5f;
            // The box is always centred on its transform: this stub has no offset or edgeRadius,
            // which Unity's BoxCollider2D has.
            return new Shape(Shape.Kind.Polygon, ToWorld(new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y)), Vector2.zero, 0f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            // Centred on the transform, with no offset as Unity's CircleCollider2D has.
            return new Shape(Shape.Kind.Circle, null, ToWorld(Vector2.zero)[0], radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points { get => (Vector2[])_points.Clone(); set => _points = (Vector2[])value.Clone(); }
        public int pointCount => _points.Length;

        /// <summary>
        /// The edge is a bare polyline here; Unity's edgeRadius, which would thicken it, is absent.
        /// </summary>
        internal override Shape WorldShape() => new Shape(Shape.Kind.Edge, ToWorld(_points), Vector2.zero, 0f);
    }

    // A collider's shape in world space: a circle, a convex polygon or a polyline (edge), with its bounding box.
    internal sealed class Shape
    {
        public enum Kind { Circle, Polygon, Edge }

        public readonly Kind kind;
        public readonly Vector2[] pts;
        public readonly Vector2 center, min, max;
        public readonly float radius;

        public Shape(Kind kind, Vector2[] pts, Vector2 center, float radius)
        {
            this.kind = kind; this.pts = pts; this.center = center; this.radius = radius;
            if (kind == Kind.Circle) { min = center - Vector2.one * radius; max = center + Vector2.one * radius; return; }
            min = pts.Length > 0 ? pts[0] : Vector2.zero; max = min;
            foreach (Vector2 p in pts) { min = Vector2.Min(min, p); max = Vector2.Max(max, p); }
        }

        public bool Contains(Vector2 p)
        {
            if (kind == Kind.Circle) return (p - center).sqrMagnitude <= radius * radius;
            if (kind == Kind.Edge || pts.Length < 3) return false;
            int sign = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                Vector2 a = pts[i], b = pts[(i + 1) % pts.Length];
                float c = Cross(b - a, p - a);
                if (c == 0f) continue;
                if (sign == 0) sign = Math.Sign(c); else if (Math.Sign(c) != sign) return false;
            }
            return true;
        }

        public bool Overlaps(Shape o)
        {
            if (min.x > o.max.x || o.min.x > max.x || min.y > o.max.y || o.min.y > max.y) return false;
            if (kind > o.kind) return o.Overlaps(this);
            switch (kind)
            {
                case Kind.Circle:
                    if (o.kind == Kind.Circle) return (o.center - center).sqrMagnitude < (radius + o.radius) * (radius + o.radius);
                    if (o.Contains(center)) return true;
                    foreach (var (a, b) in o.Segments()) if (SegmentDistance(center, a, b) < radius) return true;
                    return false;
                case Kind.Polygon:
                    if (o.kind == Kind.Polygon) return !Separated(this, o) && !Separated(o, this);
                    foreach (var (a, b) in o.Segments())
                    {
                        if (Contains(a)) return true;
                        foreach (var (c, d) in Segments()) if (SegmentHit(a, b, c, d, out _)) return true;
                    }
                    return false;
                default:
                    return false; // edges do not meet edges
            }
        }

        // Segments of the outline (closed for polygons).
        public IEnumerable<(Vector2, Vector2)> Segments()
        {
            int n = kind == Kind.Polygon ? pts.Length : pts.Length - 1;
            for (int i = 0; i < n; i++) yield return (pts[i], pts[(i + 1) % pts.Length]);
        }

        // First hit of the segment from 'from' to 'to' (t in 0..1 along it).
        public bool Cast(Vector2 from, Vector2 to, out float t)
        {
            t = float.MaxValue;
            Vector2 d = to - from;
            if (kind != Kind.Edge && Contains(from)) { t = 0f; return true; }
            if (kind == Kind.Circle)
            {
                Vector2 f = from - center;
                float a = Vector2.Dot(d, d), b = 2f * Vector2.Dot(f, d), c = Vector2.Dot(f, f) - radius * radius, disc = b * b - 4f * a * c;
                if (a == 0f || disc < 0f) return false;
                float h = (-b - (float)Math.Sqrt(disc)) / (2f * a);
                if (h < 0f || h > 1f) return false;
                t = h;
                return true;
            }
            foreach (var (a, b) in Segments())
                if (SegmentHit(from, to, a, b, out float h) && h < t) t = h;
            return t <= 1f;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float l = ab.sqrMagnitude, t = l == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / l);
            return (p - (a + ab * t)).magnitude;
        }

        // Whether segment p→q crosses segment a→b; t is the place along p→q.
        static bool SegmentHit(Vector2 p, Vector2 q, Vector2 a, Vector2 b, out float t)
        {
            Vector2 r = q - p, s = b - a;
            float den = Cross(r, s);
            t = 0f;
            if (den == 0f) return false;
            t = Cross(a - p, s) / den;
            float u = Cross(a - p, r) / den;
            return t >= 0f && t <= 1f && u >= 0f && u <= 1f;
        }

        // Separating-axis test over the edge normals of a.
        static bool Separated(Shape a, Shape b)
        {
            foreach (var (p, q) in a.Segments())
            {
                Vector2 n = new Vector2(-(q - p).y, (q - p).x);
                float amin = float.MaxValue, amax = float.MinValue, bmin = float.MaxValue, bmax = float.MinValue;
                foreach (Vector2 v in a.pts) { float d = Vector2.Dot(n, v); amin = Math.Min(amin, d); amax = Math.Max(amax, d); }
                foreach (Vector2 v in b.pts) { float d = Vector2.Dot(n, v); bmin = Math.Min(bmin, d); bmax = Math.Max(bmax, d); }
                if (amax <= bmin || bmax <= amin) return true;
            }
            return false;
        }
    }
}
