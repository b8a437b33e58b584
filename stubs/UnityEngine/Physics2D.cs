// Stand-in for the Unity engine's 2D physics (Unity 4 API), plain: real ray tests against the
// enabled colliders, gravity and velocity for non-kinematic bodies, which come to rest on top of
// static box colliders. No other collision response; trigger and collision callbacks are sent by
// the host part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string>();
        static readonly string[] s_BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }

        /// <summary>Built-in names, then each project layer name gets the next free number from 8.</summary>
        public static int NameToLayer(string layerName)
        {
            // A name that is not built in gets the next free number from 8 and keeps it for later
            // calls, where Unity returns -1 for a layer name the project does not define.
            int builtIn = Array.IndexOf(s_BuiltIn, layerName);
            if (builtIn >= 0 && layerName != "") { return builtIn; }
            if (!s_Names.Contains(layerName)) { s_Names.Add(layerName); }
            return 8 + s_Names.IndexOf(layerName);
        }

        /// <summary>
        /// Each unknown name adds a new layer bit here, while Unity leaves out names that are not
        /// defined layers.
        /// </summary>
        public static int GetMask(params string[] layerNames) { return layerNames.Sum(n => 1 << NameToLayer(n)); }
        internal static void Reset() { s_Names.Clear(); }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 center;

        internal bool Active { get { return enabled && !m_Destroyed && gameObject.activeInHierarchy && gameObject.inScene; } }
        internal Vector2 WorldCenter
        {
            get
            {
                var s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(center.x * s.x, center.y * s.y);
            }
        }

        /// <summary>Left, bottom, right, top in world units.</summary>
        internal abstract Vector4 Bounds { get; }
        internal abstract bool Cast(Vector2 origin, Vector2 dir, out float distance);

        /// <summary>Ray against an axis-aligned box; a ray that starts inside hits at once.</summary>
        internal static bool CastBox(Vector4 b, Vector2 o, Vector2 d, out float distance)
        {
            float tMin = 0, tMax = float.MaxValue;
            distance = 0;
            if (!Slab(o.x, d.x, b.x, b.z, ref tMin, ref tMax) || !Slab(o.y, d.y, b.y, b.w, ref tMin, ref tMax)) { return false; }
            distance = tMin;
            return true;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-9f) { return o >= min && o <= max; }
            float t1 = (min - o) / d, t2 = (max - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2));
            tMax = Math.Min(tMax, Math.Max(t1, t2));
            return tMin <= tMax;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector4 Bounds
        {
            get
            {
                var s = transform.lossyScale;
                var c = WorldCenter;
                float hw = Math.Abs(size.x * s.x) / 2, hh = Math.Abs(size.y * s.y) / 2;
                return new Vector4(c.x - hw, c.y - hh, c.x + hw, c.y + hh);
            }
        }

        internal override bool Cast(Vector2 o, Vector2 d, out float distance) { return CastBox(Bounds, o, d, out distance); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        internal override Vector4 Bounds
        {
            get { var c = WorldCenter; float r = WorldRadius; return new Vector4(c.x - r, c.y - r, c.x + r, c.y + r); }
        }

        internal override bool Cast(Vector2 o, Vector2 d, out float distance)
        {
            var c = WorldCenter;
            float r = WorldRadius;
            Vector2 m = o - c;
            float a = d.x * d.x + d.y * d.y, b = m.x * d.x + m.y * d.y, k = m.x * m.x + m.y * m.y - r * r;
            distance = 0;
            if (k <= 0) { return true; }
            float disc = b * b - a * k;
            if (disc < 0 || b > 0) { return false; }
            distance = (-b - (float)Math.Sqrt(disc)) / a;
            return true;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        Vector2[] WorldPoints
        {
            get
            {
                var s = transform.lossyScale;
                var c = WorldCenter;
                return points.Select(p => c + new Vector2(p.x * s.x, p.y * s.y)).ToArray();
            }
        }

        internal override Vector4 Bounds
        {
            get
            {
                var w = WorldPoints;
                return new Vector4(w.Min(p => p.x), w.Min(p => p.y), w.Max(p => p.x), w.Max(p => p.y));
            }
        }

        internal override bool Cast(Vector2 o, Vector2 d, out float distance)
        {
            distance = float.MaxValue;
            var w = WorldPoints;
            for (int i = 0; i + 1 < w.Length; i++)
            {
                Vector2 e = w[i + 1] - w[i], f = w[i] - o;
                float den = d.x * e.y - d.y * e.x;
                if (Math.Abs(den) < 1e-9f) { continue; }
                float t = (f.x * e.y - f.y * e.x) / den, u = (f.x * d.y - f.y * d.x) / den;
                if (t >= 0 && u >= 0 && u <= 1) { distance = Math.Min(distance, t); }
            }
            return distance < float.MaxValue;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool isKinematic;
    }

    public static class Physics2D
    {
        /// <summary>
        /// This is a fixed field in the stub. Unity's Physics2D.gravity is a property that can be
        /// set.
        /// </summary>
        public static readonly Vector2 gravity = new Vector2(0, -9.81f);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>Every enabled collider on a layer of the mask that the ray meets, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction * (1f / direction.magnitude);
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) { continue; }
                if (c.Cast(origin, dir, out float d) && d <= distance)
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * d, distance = d });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static IEnumerable<Collider2D> Colliders()
        {
            return Host.s_Components.OfType<Collider2D>().Where(c => c.Active).ToArray();
        }

        /// <summary>One fixed step: gravity and velocity for each body, then its non-trigger colliders
        /// come to rest on top of the static box colliders they came down on or sank less than a unit into.</summary>
        internal static void Step(float dt)
        {
            var statics = Colliders().OfType<BoxCollider2D>().Where(c => !c.isTrigger && c.GetComponentInParentBody() == null).ToArray();
            foreach (var body in Host.s_Components.OfType<Rigidbody2D>().ToArray())
            {
                if (body.m_Destroyed || !body.gameObject.activeInHierarchy || !body.gameObject.inScene) { continue; }
                var own = body.GetComponentsInChildren<Collider2D>().Where(c => c.Active && !c.isTrigger).ToArray();
                var before = own.Select(c => c.Bounds.y).ToArray();
                if (!body.isKinematic) { body.velocity = body.velocity + gravity * (body.gravityScale * dt); }
                var t = body.transform;
                t.position = t.position + (Vector3)(body.velocity * dt);
                if (body.isKinematic) { continue; }
                float push = 0;
                for (int i = 0; i < own.Length; i++)
                {
                    var b = own[i].Bounds;
                    foreach (var s in statics)
                    {
                        var g = s.Bounds;
                        bool over = b.z > g.x && b.x < g.z;
                        if (over && b.y < g.w && (before[i] >= g.w - 0.05f || g.w - b.y < 1f)) { push = Math.Max(push, g.w - b.y); }
                    }
                }
                if (push > 0)
                {
                    t.position = t.position + new Vector3(0, push, 0);
                    if (body.velocity.y < 0) { body.velocity = new Vector2(body.velocity.x, 0); }
                }
            }
        }

        static Rigidbody2D GetComponentInParentBody(this Collider2D c)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var body = t.GetComponent<Rigidbody2D>();
                if (body != null) { return body; }
            }
            return null;
        }
    }
}
