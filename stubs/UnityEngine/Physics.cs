// Stand-in for part of the Unity engine: colliders, Rigidbody and Physics queries. Each collider is an
// axis-aligned box around its world centre; rotation is ignored.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual Vector3 halfSize { get { return Vector3.zero; } }
        internal virtual Vector3 centre { get { return transform.position; } }
        internal virtual bool hasShape { get { return true; } }

        internal bool Contains(Vector3 point) { return Within(point - centre, halfSize); }

        internal bool Overlaps(Collider other) { return Within(centre - other.centre, halfSize + other.halfSize); }

        static bool Within(Vector3 offset, Vector3 halfSize)
        {
            return Math.Abs(offset.x) < halfSize.x && Math.Abs(offset.y) < halfSize.y && Math.Abs(offset.z) < halfSize.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 halfSize { get { return size / 2; } }
        internal override Vector3 centre { get { return transform.position + center; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 halfSize { get { return new Vector3(radius, radius, radius); } }
        internal override Vector3 centre { get { return transform.position + center; } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 halfSize { get { return new Vector3(radius, height / 2, radius); } }
        internal override Vector3 centre { get { return transform.position + center; } }
    }

    /// <summary>Has no shape here: nothing hits it.</summary>
    public class MeshCollider : Collider
    {
        internal override bool hasShape { get { return false; } }
    }

    public enum RigidbodyConstraints { None = 0, FreezePosition = 14 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public RigidbodyConstraints constraints;
        Vector3 force;

        /// <summary>The force acts for the next physics step.</summary>
        public void AddForce(Vector3 force) { this.force += force; }

        internal void Step(float step)
        {
            velocity += force / mass * step;
            force = Vector3.zero;
            if (constraints != RigidbodyConstraints.FreezePosition) transform.position += velocity * step;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>The nearest hit on an enabled collider of an active object; a collider that the ray starts in is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider collider in Engine.Live<Collider>())
            {
                if (!collider.enabled || !collider.hasShape || collider.Contains(origin)) continue;
                Vector3 low = collider.centre - collider.halfSize, high = collider.centre + collider.halfSize;
                float enter = 0, exit = maxDistance;
                if (Slab(origin.x, dir.x, low.x, high.x, ref enter, ref exit) && Slab(origin.y, dir.y, low.y, high.y, ref enter, ref exit)
                    && Slab(origin.z, dir.z, low.z, high.z, ref enter, ref exit) && (!found || enter < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = collider, point = origin + dir * enter, distance = enter };
                    found = true;
                }
            }
            return found;
        }

        static bool Slab(float origin, float dir, float low, float high, ref float enter, ref float exit)
        {
            if (Math.Abs(dir) < 1e-8f) return origin >= low && origin <= high;
            float t1 = (low - origin) / dir, t2 = (high - origin) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Raycast(start, end - start, out hitInfo, Vector3.Distance(start, end));
        }
    }
}
