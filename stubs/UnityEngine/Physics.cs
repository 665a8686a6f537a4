// Stands in for UnityEngine's 2D physics: colliders, Rigidbody2D, Physics2D point queries and trigger enter messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal Vector2 offset;
        internal override void Added() => Driver.colliders.Add(this);
        internal bool Live => !dead && isActiveAndEnabled;

        internal virtual Vector2[] Shape() => new Vector2[0];
        internal virtual bool Inside(Vector2 local) => false;

        Vector2 ToLocal(Vector2 p)
        {
            var t = transform;
            Vector2 d = p - (Vector2)t.position, s = t.lossyScale;
            float a = -t.eulerAngles.z * Mathf.Deg2Rad, c = MathF.Cos(a), n = MathF.Sin(a);
            if (s.x == 0 || s.y == 0) return new Vector2(float.NaN, float.NaN);
            return new Vector2((d.x * c - d.y * n) / s.x, (d.x * n + d.y * c) / s.y);
        }

        internal bool OverlapPoint(Vector2 point) => Inside(ToLocal(point) - offset);

        internal (Vector2 min, Vector2 max) Bounds()
        {
            var t = transform;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (var q in Shape())
            {
                Vector2 w = t.TransformPoint(q + offset);
                min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
                max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
            }
            return (min, max);
        }

        internal Vector2 SpriteSize()
        {
            var sr = GetComponent<SpriteRenderer>();
            if (!sr || !sr.sprite) return Vector2.one;
            var o = sr.sprite.Outline();
            offset = (o[0] + o[2]) / 2;
            return o[2] - o[0];
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override void Added() { base.Added(); size = SpriteSize(); }
        internal override bool Inside(Vector2 l) => Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
        internal override Vector2[] Shape()
        {
            float x = size.x / 2, y = size.y / 2;
            return new[] { new Vector2(-x, -y), new Vector2(x, y), new Vector2(-x, y), new Vector2(x, -y) };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        internal float radius { get; set; } = 0.5f;
        internal override void Added() { base.Added(); var s = SpriteSize(); radius = Math.Max(s.x, s.y) / 2; }
        internal override bool Inside(Vector2 l)
        {
            var s = transform.lossyScale;
            float k = Math.Max(Math.Abs(s.x), Math.Abs(s.y)), x = l.x * s.x / k, y = l.y * s.y / k;
            return x * x + y * y <= radius * radius;
        }
        internal override Vector2[] Shape()
        {
            var s = transform.lossyScale;
            float rx = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) / Math.Abs(s.x), ry = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) / Math.Abs(s.y);
            return new[] { new Vector2(-rx, -ry), new Vector2(rx, ry), new Vector2(-rx, ry), new Vector2(rx, -ry) };
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> paths = new();

        internal override void Added()
        {
            base.Added();
            var sr = GetComponent<SpriteRenderer>();
            paths.Add(sr && sr.sprite ? sr.sprite.Outline() : new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) });
        }

        public int pathCount
        {
            get => paths.Count;
            set { while (paths.Count < value) paths.Add(new Vector2[0]); if (paths.Count > value) paths.RemoveRange(value, paths.Count - value); }
        }
        public Vector2[] GetPath(int index) => (Vector2[])paths[index].Clone();
        public void SetPath(int index, Vector2[] points) => paths[index] = (Vector2[])points.Clone();

        internal override Vector2[] Shape()
        {
            var r = new List<Vector2>();
            foreach (var p in paths) r.AddRange(p);
            return r.ToArray();
        }

        internal override bool Inside(Vector2 l)
        {
            bool inside = false;
            foreach (var p in paths)
                for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
                    if ((p[i].y > l.y) != (p[j].y > l.y) && l.x < (p[j].x - p[i].x) * (l.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                        inside = !inside;
            return inside;
        }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public sealed class Rigidbody2D : Component
    {
        internal Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public RigidbodyType2D bodyType { get; set; }
        internal override void Added() => Driver.bodies.Add(this);

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += Physics2D.gravity * gravityScale * dt;
            var t = transform;
            t.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) t.rotation = Quaternion.Euler(0, 0, angularVelocity * dt) * t.rotation;
        }
    }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~4;
        internal static readonly Vector2 gravity = new Vector2(0, -9.81f);
        static readonly HashSet<long> touching = new();

        public static Collider2D[] OverlapPointAll(Vector2 point) => OverlapPointAll(point, DefaultRaycastLayers);
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            var r = new List<Collider2D>();
            foreach (var c in Driver.colliders)
                if (c.Live && (layerMask & 1 << c.go.layer) != 0 && c.OverlapPoint(point)) r.Add(c);
            return r.ToArray();
        }

        internal static void Simulate(float dt)
        {
            var moving = Driver.bodies.FindAll(b => !b.dead && b.go.activeInHierarchy && b.bodyType != RigidbodyType2D.Static);
            foreach (var b in moving) b.Integrate(dt);
            if (moving.Count == 0 && touching.Count == 0) return;
            var now = new HashSet<long>();
            var live = Driver.colliders.FindAll(c => c.Live);
            var boxes = new Dictionary<Collider2D, (Vector2 min, Vector2 max)>();
            foreach (var b in moving)
            {
                foreach (var c in b.GetComponentsInChildren<Collider2D>())
                {
                    if (!c.Live || c.GetComponentInParent<Rigidbody2D>() != b) continue;
                    foreach (var o in live)
                    {
                        // Only pairs with at least one trigger are checked, so solid colliders
                        // pass through each other and get no OnCollisionEnter2D. Unity's physics
                        // resolves such contacts and sends collision messages.
                        if (o == c || !(c.isTrigger || o.isTrigger) || o.GetComponentInParent<Rigidbody2D>() == b) continue;
                        var x = Box(boxes, c);
                        var y = Box(boxes, o);
                        // Overlap is judged only by world-space bounding boxes, so a circle or
                        // polygon counts as touching anywhere inside its box. Unity tests the
                        // exact shapes.
                        if (x.min.x > y.max.x || y.min.x > x.max.x || x.min.y > y.max.y || y.min.y > x.max.y) continue;
                        long key = Math.Min(c.id, o.id) * (1L << 32) + Math.Max(c.id, o.id);
                        if (!now.Add(key) || touching.Contains(key)) continue;
                        Enter(c, o, b);
                        Enter(o, c, o.GetComponentInParent<Rigidbody2D>());
                    }
                }
            }
            // Pairs that stop overlapping are just dropped from the set, and OnTriggerStay2D and
            // OnTriggerExit2D are never sent. Unity sends both.
            touching.Clear();
            touching.UnionWith(now);
        }

        static (Vector2 min, Vector2 max) Box(Dictionary<Collider2D, (Vector2, Vector2)> cache, Collider2D c) =>
            cache.TryGetValue(c, out var b) ? b : cache[c] = c.Bounds();

        static void Enter(Collider2D self, Collider2D other, Rigidbody2D body)
        {
            if (self.dead || other.dead) return;
            self.go.Message("OnTriggerEnter2D", other);
            if (body && body.go != self.go) body.go.Message("OnTriggerEnter2D", other);
        }

        internal static void Reset() => touching.Clear();
    }
}
