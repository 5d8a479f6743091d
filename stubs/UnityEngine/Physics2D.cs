// Stand-in for Unity's UnityEngine.Physics2D and RaycastHit2D (written from the game's calls): a per-frame step that
// moves bodies, raises trigger/collision messages and pushes dynamic bodies out of solid colliders; ray queries.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) a, (Collider2D, Collider2D) b)
            {
                return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            }
            public int GetHashCode((Collider2D, Collider2D) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
            }
        }

        // Pairs touching after the last step, true for a trigger pair.
        static Dictionary<(Collider2D, Collider2D), bool> touching = new Dictionary<(Collider2D, Collider2D), bool>(new PairComparer());
        const float Skin = 0.01f;

        static List<Collider2D> LiveColliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Component c in Engine.LivePhysical())
                if (c is Collider2D col && !c.destroyed && c.onEnabled) list.Add(col);
            return list;
        }

        // A fast body moves in sub-steps of at most this much, so it meets a wall rather than passing it (as Box2D's
        // continuous collision against static bodies does).
        const float MaxMove = 0.25f;

        // A collider's shape for one step: its centre relative to its body (or the world), half size, radius (< 0: a box).
        struct Shape { public Collider2D c; public int body; public Vector2 rel, ext; public float r; }

        public static void Step(float dt)
        {
            List<Rigidbody2D> rbs = new List<Rigidbody2D>();
            foreach (Component c in Engine.LivePhysical())
                if (c is Rigidbody2D rb && !c.destroyed && c.onEnabled) rbs.Add(rb);
            float move = 0f;
            Vector2[] pos = new Vector2[rbs.Count];
            var index = new Dictionary<Rigidbody2D, int>(ReferenceEqualityComparer.Instance);
            for (int k = 0; k < rbs.Count; k++)
            {
                // No gravity is added. In Unity, Physics2D.gravity pulls every dynamic body, with
                // gravityScale 1 by default.
                move = Math.Max(move, rbs[k].Integrate(dt).magnitude * dt);
                pos[k] = rbs[k].position;
                index[rbs[k]] = k;
            }
            int steps = Math.Max(1, (int)Math.Ceiling(move / MaxMove));

            List<Collider2D> cols = LiveColliders();
            Shape[] shapes = new Shape[cols.Count];
            for (int i = 0; i < cols.Count; i++)
            {
                Collider2D c = cols[i];
                Rigidbody2D rb = c.attachedRigidbody;
                int body = rb != null && index.TryGetValue(rb, out int k) ? k : -1;
                CircleCollider2D circle = c as CircleCollider2D;
                shapes[i] = new Shape { c = c, body = body, rel = c.worldCenter - (body >= 0 ? pos[body] : Vector2.zero), ext = c.extents, r = circle != null ? circle.worldRadius : -1f };
            }
            var now = new Dictionary<(Collider2D, Collider2D), bool>(new PairComparer());
            for (int step = 0; step < steps; step++)
            {
                for (int k = 0; k < rbs.Count; k++)
                    if (!rbs[k].isKinematic) pos[k] += rbs[k].velocity * (dt / steps);
                Resolve(shapes, rbs, pos, now);
            }
            for (int k = 0; k < rbs.Count; k++)
                if (pos[k] != rbs[k].position) rbs[k].position = pos[k];

            foreach (var p in now)
                Send(p.Key.Item1, p.Key.Item2, p.Value, touching.ContainsKey(p.Key) ? "Stay" : "Enter");
            foreach (var p in touching)
                if (!now.ContainsKey(p.Key)) Send(p.Key.Item1, p.Key.Item2, p.Value, "Exit");
            touching = now;
        }

        static void Resolve(Shape[] shapes, List<Rigidbody2D> rbs, Vector2[] pos, Dictionary<(Collider2D, Collider2D), bool> now)
        {
            for (int i = 0; i < shapes.Length; i++)
            {
                Shape a = shapes[i];
                if (a.body < 0) continue;
                Rigidbody2D ra = rbs[a.body];
                for (int j = 0; j < shapes.Length; j++)
                {
                    Shape b = shapes[j];
                    if (b.body >= 0 && j <= i || a.body == b.body) continue;
                    Rigidbody2D rb = b.body >= 0 ? rbs[b.body] : null;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    bool da = !ra.isKinematic, db = rb != null && !rb.isKinematic;
                    if (!trigger && !da && !db) continue;
                    Vector2 ca = pos[a.body] + a.rel, cb = (b.body >= 0 ? pos[b.body] : Vector2.zero) + b.rel, d = cb - ca;
                    if (Math.Abs(d.x) > a.ext.x + b.ext.x + Skin || Math.Abs(d.y) > a.ext.y + b.ext.y + Skin) continue;
                    Vector2 n; float depth;
                    Contact(ca, a.ext, a.r, cb, b.ext, b.r, out n, out depth);
                    if (depth <= (trigger ? 0f : -Skin)) continue;
                    if (!trigger)
                    {
                        // Two dynamic bodies split the overlap half and half, whatever their
                        // masses. Box2D in Unity weighs the push by mass.
                        float wa = da ? (db ? 0.5f : 1f) : 0f, wb = db ? 1f - wa : 0f;
                        if (da && depth > 0f) PushOut(ra, ref pos[a.body], -n, depth * wa);
                        if (db && depth > 0f) PushOut(rb, ref pos[b.body], n, depth * wb);
                    }
                    now[(a.c, b.c)] = trigger;
                }
            }
        }

        /// <summary>
        /// Only the approaching part of the velocity is removed, with no bounce, friction or spin.
        /// Unity's Box2D applies friction and bounciness from the physics materials.
        /// </summary>
        static void PushOut(Rigidbody2D body, ref Vector2 position, Vector2 n, float depth)
        {
            position += n * depth;
            float v = Vector2.Dot(body.velocity, n);
            if (v < 0f) body.velocity -= n * v;
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string phase)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase + "2D", b);
                Deliver(b, "OnTrigger" + phase + "2D", a);
                return;
            }
            // Only the collider is set. Unity's Collision2D also carries contact points, relative
            // velocity and the other rigidbody.
            Deliver(a, "OnCollision" + phase + "2D", new Collision2D { collider = b });
            Deliver(b, "OnCollision" + phase + "2D", new Collision2D { collider = a });
        }

        static void Deliver(Collider2D c, string message, object arg)
        {
            if (c == null) return;
            GameObject go = c.gameObject;
            go.SendMessage(message, arg);
            Rigidbody2D rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, arg);
        }

        // n points from a to b; depth is the penetration along n (negative: the gap). A radius below 0 marks a box.
        static void Contact(Vector2 ca, Vector2 ea, float ra, Vector2 cb, Vector2 eb, float rb, out Vector2 n, out float depth)
        {
            Vector2 d = cb - ca;
            if (ra >= 0f && rb >= 0f)
            {
                float r = ra + rb, m = d.magnitude;
                n = m > 1e-6f ? d / m : Vector2.up;
                depth = r - m;
                return;
            }
            if (ra >= 0f || rb >= 0f)
            {
                bool flip = ra >= 0f;
                if (flip) CircleBox(ca, ra, cb, eb, out n, out depth);
                else CircleBox(cb, rb, ca, ea, out n, out depth);
                if (flip) n = -n;
                return;
            }
            // Boxes stay axis-aligned here. Unity's 2D colliders rotate with their body.
            Vector2 e = ea + eb;
            float ox = e.x - Math.Abs(d.x), oy = e.y - Math.Abs(d.y);
            if (ox < oy) { n = new Vector2(d.x < 0f ? -1f : 1f, 0f); depth = ox; }
            else { n = new Vector2(0f, d.y < 0f ? -1f : 1f); depth = oy; }
        }

        // n points from the box to the circle.
        static void CircleBox(Vector2 c, float r, Vector2 bc, Vector2 be, out Vector2 n, out float depth)
        {
            Vector2 d = c - bc;
            Vector2 q = new Vector2(Mathf.Clamp(d.x, -be.x, be.x), Mathf.Clamp(d.y, -be.y, be.y));
            if (q != d)
            {
                Vector2 off = d - q;
                float m = off.magnitude;
                n = off / m;
                depth = r - m;
                return;
            }
            float ox = be.x - Math.Abs(d.x), oy = be.y - Math.Abs(d.y);
            if (ox < oy) { n = new Vector2(d.x < 0f ? -1f : 1f, 0f); depth = ox + r; }
            else { n = new Vector2(0f, d.y < 0f ? -1f : 1f); depth = oy + r; }
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in LiveColliders())
            {
                float t;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && RayHit(c, origin, dir, out t) && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Distance along the ray to where it enters the collider (0 when it starts inside).
        static bool RayHit(Collider2D c, Vector2 o, Vector2 dir, out float t)
        {
            Vector2 center = c.worldCenter;
            CircleCollider2D circle = c as CircleCollider2D;
            if (circle != null)
            {
                Vector2 m = o - center;
                float b = Vector2.Dot(m, dir), q = m.sqrMagnitude - circle.worldRadius * circle.worldRadius, disc = b * b - q;
                t = q <= 0f ? 0f : -b - (float)Math.Sqrt(Math.Max(disc, 0f));
                return q <= 0f || b < 0f && disc >= 0f;
            }
            Vector2 e = c.extents;
            return new Bounds(center, new Vector3(e.x * 2f, e.y * 2f, 1f)).IntersectRay(new Ray(o, dir), out t);
        }
    }
}
