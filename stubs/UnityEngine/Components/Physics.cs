// Stand-in for UnityEngine's Physics queries: Raycast and OverlapSphereNonAlloc against collider world bounds, IgnoreCollision pairs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"

        /// <summary>
        /// This is an internal field here, so outside code cannot set it, unlike Unity's public
        /// Physics.gravity property.
        /// </summary>
        internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly HashSet<long> ignoredPairs = new HashSet<long>();

        internal static long PairKey(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) { long t = x; x = y; y = t; }
            return (x << 32) ^ (y & 0xffffffffL);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            if (ignore) ignoredPairs.Add(PairKey(collider1, collider2));
            else ignoredPairs.Remove(PairKey(collider1, collider2));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        // Nearest hit along the ray among enabled, active colliders on the mask's layers. A ray
        // starting inside a collider does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction.magnitude <= 0f) return false;
            Vector3 dir = direction.normalized;
            bool found = false;
            // Every collider is tested as its axis-aligned world bounds box, not its real shape as
            // in Unity.
            foreach (var c in PhysicsWorld.ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t; Vector3 normal;
                if (!RayBox(origin, dir, c.bounds, out t, out normal) || t > maxDistance || (found && t >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + dir * t, normal = normal, distance = t, collider = c };
                found = true;
            }
            return found;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int n = 0;
            // Like Raycast, this tests the sphere against each collider's bounds box, so it can
            // report colliders whose real shape lies outside the sphere.
            foreach (var c in PhysicsWorld.ActiveColliders())
            {
                if (n >= results.Length) break;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                Vector3 min = b.center - b.extents, max = b.center + b.extents;
                var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if (Vector3.Distance(closest, position) <= radius) results[n++] = c;
            }
            return n;
        }

        // Slab test: entry distance and the normal of the face entered.
        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
        {
            tHit = 0f; normal = Vector3.zero;
            Vector3 min = b.center - b.extents, max = b.center + b.extents;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return false; continue; }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
                if (t2 < tFar) tFar = t2;
                if (tNear > tFar || tFar < 0f) return false;
            }
            if (axis < 0 || tNear <= 0f) return false; // parallel everywhere, or starting inside or on the box
            tHit = tNear;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }
    }
}
