// Stand-in for Unity's Collider: a shape in world space (built from the transform's position, rotation and
// scale) that Physics uses for triggers, overlaps and raycasts.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Signed distance from a world point to the shape's surface (negative inside).
        internal virtual float Distance(Vector3 p) => float.PositiveInfinity;

        // A swept sphere (segment a-b with radius r) for spheres and capsules; false for boxes.
        internal virtual bool Segment(out Vector3 a, out Vector3 b, out float r) { a = b = default; r = 0f; return false; }

        internal virtual void WorldBounds(out Vector3 min, out Vector3 max)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
            max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
        }

        internal Vector3 WorldPoint(Vector3 local) => transform.position + transform.rotation * Vector3.Scale(local, transform.lossyScale);

        internal Vector3 AbsScale { get { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            WorldBounds(out Vector3 min, out Vector3 max);
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
        }

        internal bool Live => enabled && this != null && gameObject.activeInHierarchy;

        internal Rigidbody Body => GetComponentInParent<Rigidbody>();
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = AbsScale;
            a = b = WorldPoint(center);
            r = radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
            return true;
        }

        internal override float Distance(Vector3 p) { Segment(out Vector3 a, out _, out float r); return (p - a).magnitude - r; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override bool Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = AbsScale;
            float axisScale = direction == 0 ? s.x : direction == 1 ? s.y : s.z;
            float sideScale = direction == 0 ? Math.Max(s.y, s.z) : direction == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
            r = radius * sideScale;
            float half = Math.Max(0f, height * axisScale / 2f - r);
            // The axis turns with the transform here, also for CharacterController, unlike Unity,
            // whose CharacterController stays upright on world Y.
            Vector3 axis = transform.rotation * (direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward);
            Vector3 c = WorldPoint(center);
            a = c - axis * half;
            b = c + axis * half;
            return true;
        }

        internal override float Distance(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            return (p - Physics.ClosestOnSegment(p, a, b)).magnitude - r;
        }
    }

    // Unity's CharacterController is an upright capsule collider.
    public class CharacterController : CapsuleCollider
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        Vector3 HalfSize => Vector3.Scale(size, AbsScale) / 2f;

        internal override float Distance(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - WorldPoint(center));
            Vector3 h = HalfSize;
            float qx = Math.Abs(l.x) - h.x, qy = Math.Abs(l.y) - h.y, qz = Math.Abs(l.z) - h.z;
            float outside = new Vector3(Math.Max(qx, 0f), Math.Max(qy, 0f), Math.Max(qz, 0f)).magnitude;
            return outside + Math.Min(Math.Max(qx, Math.Max(qy, qz)), 0f);
        }

        internal override void WorldBounds(out Vector3 min, out Vector3 max)
        {
            Quaternion q = transform.rotation;
            Vector3 h = HalfSize, x = q * new Vector3(h.x, 0f, 0f), y = q * new Vector3(0f, h.y, 0f), z = q * new Vector3(0f, 0f, h.z);
            var e = new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
            Vector3 c = WorldPoint(center);
            min = c - e;
            max = c + e;
        }
    }
}
