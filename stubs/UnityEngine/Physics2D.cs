// Stand-in for UnityEngine (Unity engine): 2D colliders, rigidbodies, shape queries and trigger/collision messages (no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A collider's world shape: a circle, a convex polygon or an open chain of segments.</summary>
    internal struct Shape2D
    {
        public int kind; // 0 circle, 1 polygon, 2 chain
        public Vector2 c;
        public float r;
        public Vector2[] p;

        public static Shape2D Circle(Vector2 c, float r) => new Shape2D { kind = 0, c = c, r = r };
        public static Shape2D Box(Vector2 center, Vector2 size, float angle)
        {
            var q = Quaternion.Euler(0, 0, angle);
            Vector2 hx = q * new Vector3(size.x / 2, 0, 0), hy = q * new Vector3(0, size.y / 2, 0);
            return new Shape2D { kind = 1, p = new[] { center - hx - hy, center + hx - hy, center + hx + hy, center - hx + hy } };
        }

        public Rect Aabb()
        {
            if (kind == 0) return new Rect(c.x - r, c.y - r, 2 * r, 2 * r);
            Vector2 mn = p[0], mx = p[0];
            foreach (var v in p) { mn = Vector2.Min(mn, v); mx = Vector2.Max(mx, v); }
            return new Rect(mn.x, mn.y, mx.x - mn.x, mx.y - mn.y);
        }

        static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 q)
        {
            var ab = b - a;
            float len = Vector2.Dot(ab, ab);
            float t = len > 0 ? Mathf.Clamp01(Vector2.Dot(q - a, ab) / len) : 0;
            return a + ab * t;
        }

        bool ContainsPoint(Vector2 q)
        {
            if (kind == 0) return (q - c).sqrMagnitude <= r * r;
            if (kind == 2) return false;
            bool pos = false, neg = false;
            for (int i = 0; i < p.Length; i++)
            {
                var a = p[i]; var b = p[(i + 1) % p.Length];
                float cr = (b.x - a.x) * (q.y - a.y) - (b.y - a.y) * (q.x - a.x);
                if (cr > 0) pos = true; else if (cr < 0) neg = true;
            }
            return !(pos && neg);
        }

        int SegmentCount => kind == 1 ? p.Length : p.Length - 1;

        /// <summary>The point of this shape nearest to q (q itself when inside).</summary>
        public Vector2 ClosestPoint(Vector2 q)
        {
            if (ContainsPoint(q)) return q;
            if (kind == 0) return c + (q - c).normalized * r;
            Vector2 best = p[0]; float bd = float.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                var v = ClosestOnSegment(p[i], p[(i + 1) % p.Length], q);
                float d = (v - q).sqrMagnitude;
                if (d < bd) { bd = d; best = v; }
            }
            return best;
        }

        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float Cross(Vector2 o, Vector2 u, Vector2 v) => (u.x - o.x) * (v.y - o.y) - (u.y - o.y) * (v.x - o.x);
            float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }

        public bool Overlaps(Shape2D o)
        {
            if (!Aabb().Overlaps(o.Aabb())) return false;
            if (kind == 0 && o.kind == 0) return (c - o.c).sqrMagnitude < (r + o.r) * (r + o.r);
            if (kind == 0) return (o.ClosestPoint(c) - c).sqrMagnitude < r * r;
            if (o.kind == 0) return (ClosestPoint(o.c) - o.c).sqrMagnitude < o.r * o.r;
            // polygons and chains: a crossing edge, or one inside the other
            for (int i = 0; i < SegmentCount; i++)
                for (int j = 0; j < o.SegmentCount; j++)
                    if (SegmentsCross(p[i], p[(i + 1) % p.Length], o.p[j], o.p[(j + 1) % o.p.Length])) return true;
            return o.ContainsPoint(p[0]) || ContainsPoint(o.p[0]);
        }

        public Shape2D Moved(Vector2 d)
        {
            var s = this;
            if (kind == 0) s.c += d;
            else { s.p = (Vector2[])p.Clone(); for (int i = 0; i < s.p.Length; i++) s.p[i] += d; }
            return s;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => go.GetComponentInParent<Rigidbody2D>();
        internal virtual Shape2D WorldShape() => Shape2D.Circle(transform.TransformPoint(offset), 0);
        internal bool Live => !destroyed && enabledFlag && go is not null && go.activeInHierarchy;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Shape2D WorldShape()
        {
            var t = transform;
            var pts = new Vector2[4];
            Vector2 h = size / 2;
            pts[0] = t.TransformPoint(offset + new Vector2(-h.x, -h.y));
            pts[1] = t.TransformPoint(offset + new Vector2(h.x, -h.y));
            pts[2] = t.TransformPoint(offset + new Vector2(h.x, h.y));
            pts[3] = t.TransformPoint(offset + new Vector2(-h.x, h.y));
            return new Shape2D { kind = 1, p = pts };
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        internal override Shape2D WorldShape()
        {
            var pts = new Vector2[points.Length];
            for (int i = 0; i < pts.Length; i++) pts[i] = transform.TransformPoint(offset + points[i]);
            return new Shape2D { kind = 2, p = pts };
        }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    /// <summary>Moves its object by velocity each fixed step, slowed by linear drag. Nothing blocks it.</summary>
    public sealed class Rigidbody2D : Component
    {
        Vector2 v;
        bool sleeping;
        public float mass = 1f;
        public float drag;
        public float angularVelocity;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;

        public Vector2 velocity { get => v; set { v = value; if (value != Vector2.zero) sleeping = false; } }
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            // In Force mode the velocity changes at once here, while Unity stores the force and
            // applies it at the next simulation step, so a velocity read straight after AddForce
            // is unchanged in Unity.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }
        public void Sleep() { sleeping = true; v = Vector2.zero; angularVelocity = 0; }
        public void WakeUp() { sleeping = false; }
        public bool IsSleeping() => sleeping;

        /// <summary>
        /// No gravity is applied and angularVelocity never turns the object, whereas a Unity
        /// Dynamic body falls by gravityScale times the global gravity and rotates by its angular
        /// velocity.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (sleeping || bodyType == RigidbodyType2D.Static) return;
            if (bodyType == RigidbodyType2D.Dynamic) v *= 1f / (1f + dt * drag);
            var d = v * dt;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) d.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) d.y = 0;
            if (d.x != 0 || d.y != 0) transform.position += (Vector3)d;
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            // Layer names are fixed in code here, while in Unity they come from the project's Tags
            // and Layers settings.
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            var game = new[] { "Map", "Character", "Item", "Gimmick", "GimmickNoHit", "GimmickGround", "LiftObject", "Hole",
                               "GroundHit", "PlayerDamage", "EnemyDamage", "PlayerTrigger", "Player" };
            for (int i = 0; i < game.Length; i++) names[8 + i] = game[i];
        }

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> contacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
        static readonly bool[,] ignored = new bool[32, 32];

        /// <summary>The layer collision matrix (the project's settings): colliders of these two layers never touch. Queries are not affected.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }

        static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.objects)
                if (!go.destroyed && (layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Collider2D col && col.Live) list.Add(col);
            return list;
        }

        static Collider2D[] Overlap(Shape2D s, int layerMask)
        {
            var r = new List<Collider2D>();
            foreach (var c in Colliders(layerMask)) if (c.WorldShape().Overlaps(s)) r.Add(c);
            return r.ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var a = OverlapCircleAll(point, radius, layerMask);
            return a.Length > 0 ? a[0] : null;
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
            => Overlap(Shape2D.Circle(point, radius), layerMask);
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
            => Overlap(Shape2D.Box(point, size, angle), layerMask);

        /// <summary>Sweeps the box along direction; each collider met is a hit at the first touch (in steps of 1/64 of the distance).</summary>
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var dir = direction.normalized;
            // An infinite distance is cut to 1000 units here, while Unity casts without that
            // limit.
            if (float.IsInfinity(distance)) distance = 1000f;
            var box = Shape2D.Box(origin, size, angle);
            var hits = new List<RaycastHit2D>();
            const int steps = 64;
            foreach (var c in Colliders(layerMask))
            {
                var cs = c.WorldShape();
                for (int i = 0; i <= steps; i++)
                {
                    float d = distance * i / steps;
                    var moved = box.Moved(dir * d);
                    if (!moved.Overlaps(cs)) continue;
                    var center = origin + dir * d;
                    // The hit point is the point of the collider nearest the box centre at first
                    // touch, not the contact point Unity reports; these hits also carry no normal
                    // or fraction.
                    var point = cs.ClosestPoint(center);
                    hits.Add(new RaycastHit2D
                    {
                        collider = c, point = point, distance = d
                    });
                    break;
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>One fixed step: rigidbodies move, then trigger and collision messages for pairs with a Rigidbody2D on either side.</summary>
        internal static void Step(float dt)
        {
            foreach (var go in Engine.objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is Rigidbody2D rb && !rb.destroyed) rb.Integrate(dt);

            var cols = Colliders(-1);
            var shapes = new Shape2D[cols.Count];
            var bodies = new Rigidbody2D[cols.Count];
            for (int i = 0; i < cols.Count; i++) { shapes[i] = cols[i].WorldShape(); bodies[i] = cols[i].attachedRigidbody; }
            var now = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    // Body types are not checked, so a pair whose only bodies are Kinematic or
                    // Static still gets OnCollision messages, which Unity by default sends only
                    // when one side is a Dynamic body.
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && (object)bodies[i] == bodies[j]) continue;
                    if (ignored[cols[i].gameObject.layer, cols[j].gameObject.layer]) continue;
                    if (!shapes[i].Overlaps(shapes[j])) continue;
                    var a = cols[i]; var b = cols[j];
                    if (a.instanceId > b.instanceId) { var t = a; a = b; b = t; }
                    now[Key(a, b)] = new KeyValuePair<Collider2D, Collider2D>(a, b);
                }
            foreach (var kv in now)
            {
                bool trigger = kv.Value.Key.isTrigger || kv.Value.Value.isTrigger;
                bool stay = contacts.ContainsKey(kv.Key);
                Send(kv.Value.Key, kv.Value.Value, trigger ? (stay ? "OnTriggerStay2D" : "OnTriggerEnter2D") : (stay ? "OnCollisionStay2D" : "OnCollisionEnter2D"), trigger);
            }
            foreach (var kv in contacts)
                if (!now.ContainsKey(kv.Key))
                {
                    bool trigger = kv.Value.Key.isTrigger || kv.Value.Value.isTrigger;
                    Send(kv.Value.Key, kv.Value.Value, trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", trigger);
                }
            contacts.Clear();
            foreach (var kv in now) contacts[kv.Key] = kv.Value;
        }

        static long Key(Collider2D a, Collider2D b) => ((long)a.instanceId << 32) ^ (uint)b.instanceId;

        static void Send(Collider2D a, Collider2D b, string message, bool trigger)
        {
            Deliver(a, b, message, trigger);
            Deliver(b, a, message, trigger);
        }

        /// <summary>To the collider's object and to its Rigidbody2D's object: the other collider, or a Collision2D.</summary>
        static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            if (self.destroyed || self.go is null || self.go.destroyed) return;
            object arg = other;
            if (!trigger)
            {
                // This Collision2D holds only the other collider, where Unity's also gives contact
                // points and relative velocity.
                arg = new Collision2D { collider = other };
            }
            var targets = new List<GameObject> { self.go };
            var body = self.attachedRigidbody;
            if (body != null && body.go != self.go) targets.Add(body.go);
            foreach (var g in targets)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, message, arg, true);
        }

        internal static void ResetAll() { contacts.Clear(); Array.Clear(ignored, 0, ignored.Length); }
    }
}
