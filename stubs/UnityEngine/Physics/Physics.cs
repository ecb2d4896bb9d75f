// Stand-in for Unity's Physics: overlap and raycast queries against the live colliders, and the trigger
// enter/exit messages sent after each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        // Unity's default query mask: every layer but Ignore Raycast (2).
        const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<Pair> touching = new HashSet<Pair>();

        // Forgets the touching pairs, for Engine.Reset.
        internal static void Reset() => touching.Clear();

        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
                && !(c.isTrigger && q == QueryTriggerInteraction.Ignore));

        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            OverlapSphere(position, radius, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction) =>
            Query(layerMask, queryTriggerInteraction).Where(c => c.Distance(position) <= radius).ToArray();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask) =>
            Query(layerMask, QueryTriggerInteraction.UseGlobal).Where(c => MinDistance(c, point0, point1) <= radius).ToArray();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            bool found = false;
            foreach (Collider c in Query(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                // Rays starting inside a collider do not hit it; the surface is found by sphere tracing.
                float t = 0f, d = c.Distance(origin);
                if (d <= 0f) continue;
                for (int i = 0; i < 512 && t <= maxDistance && (!found || t < hitInfo.distance); i++)
                {
                    if (d < 1e-4f)
                    {
                        hitInfo = new RaycastHit { point = origin + direction * t, distance = t };
                        found = true;
                        break;
                    }
                    t += d;
                    d = c.Distance(origin + direction * t);
                }
            }
            return found;
        }

        internal static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = ab.sqrMagnitude;
            return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        // The distance to a convex shape along a segment is convex, so a ternary search finds its minimum.
        static float MinDistance(Collider c, Vector3 a, Vector3 b)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40 && (b - a).sqrMagnitude > 1e-12f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (c.Distance(a + (b - a) * m1) < c.Distance(a + (b - a) * m2)) hi = m2; else lo = m1;
            }
            return c.Distance(a + (b - a) * ((lo + hi) / 2f));
        }

        static bool Overlaps(Collider x, Collider y)
        {
            if (x.Segment(out Vector3 a, out Vector3 b, out float r)) return MinDistance(y, a, b) < r;
            if (y.Segment(out a, out b, out r)) return MinDistance(x, a, b) < r;
            x.WorldBounds(out Vector3 min1, out Vector3 max1);
            y.WorldBounds(out Vector3 min2, out Vector3 max2);
            return BoxesMeet(min1, max1, min2, max2);
        }

        static bool BoxesMeet(Vector3 min1, Vector3 max1, Vector3 min2, Vector3 max2) =>
            min1.x < max2.x && min2.x < max1.x && min1.y < max2.y && min2.y < max1.y && min1.z < max2.z && min2.z < max1.z;

        // Called by the player loop after each fixed step: moves non-kinematic rigidbodies by their velocity, then sends OnTriggerEnter and
        // OnTriggerExit to both objects of each pair (a trigger and any other collider) that began or ended
        // touching, or OnCollisionEnter/Exit for two solid colliders one of which has a moving body.
        // A pair ends when a collider is disabled, deactivated or destroyed; only live objects are told.
        internal static void Step()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!body.isKinematic) body.transform.position += body.velocity * Time.fixedDeltaTime;
            }

            Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToArray();
            var min = new Vector3[all.Length];
            var max = new Vector3[all.Length];
            for (int i = 0; i < all.Length; i++) all[i].WorldBounds(out min[i], out max[i]);
            var now = new HashSet<Pair>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider x = all[i], y = all[j];
                    if (!x.isTrigger && !y.isTrigger && !Moving(x) && !Moving(y) || x.gameObject == y.gameObject || !BoxesMeet(min[i], max[i], min[j], max[j])) continue;
                    Rigidbody bx = x.Body;
                    if (bx != null && bx == y.Body) continue;
                    if (Overlaps(x, y)) now.Add(new Pair(x, y));
                }

            Pair[] ended = touching.Where(p => !now.Contains(p)).ToArray();
            Pair[] began = now.Where(p => !touching.Contains(p)).ToArray();
            touching = now;
            foreach (Pair p in ended) p.Send("Exit");
            foreach (Pair p in began) p.Send("Enter");
        }

        static bool Moving(Collider c) => c.Body != null && !c.Body.isKinematic;

        readonly struct Pair : IEquatable<Pair>
        {
            readonly Collider x, y;

            public Pair(Collider x, Collider y) { this.x = x; this.y = y; }

            public void Send(string phase)
            {
                bool solid = !x.isTrigger && !y.isTrigger;
                string message = (solid ? "OnCollision" : "OnTrigger") + phase;
                if (x != null && x.gameObject.activeInHierarchy) x.gameObject.SendMessageHere(message, solid ? new Collision { collider = y } : (object)y);
                if (y != null && y.gameObject.activeInHierarchy) y.gameObject.SendMessageHere(message, solid ? new Collision { collider = x } : (object)x);
            }

            public bool Equals(Pair o) => ReferenceEquals(x, o.x) && ReferenceEquals(y, o.y) || ReferenceEquals(x, o.y) && ReferenceEquals(y, o.x);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode();
        }
    }
}
