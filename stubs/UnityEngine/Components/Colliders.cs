// Stand-in for UnityEngine's Collider, CapsuleCollider, MeshCollider, WheelCollider and PhysicMaterial: shapes reduced to world-space boxes.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { ComponentLoop.Ensure(); }

        // The shape's box in local space; a bare collider is a point at its centre.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.zero; }

        public Bounds bounds
        {
            // enabled is ignored, so a disabled collider still reports its full box; Unity gives
            // empty bounds for a disabled collider or one on an inactive GameObject.
            get { Vector3 c, s; LocalBox(out c, out s); return WorldBox(transform, c, s); }
        }

        // World-space axis-aligned bounds of a local box's eight corners.
        internal static Bounds WorldBox(Transform t, Vector3 c, Vector3 s)
        {
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(c.x + s.x * ((i & 1) == 0 ? -0.5f : 0.5f),
                    c.y + s.y * ((i & 2) == 0 ? -0.5f : 0.5f), c.z + s.z * ((i & 4) == 0 ? -0.5f : 0.5f));
                Vector3 p = t.TransformPoint(corner);
                if (i == 0) { min = p; max = p; continue; }
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1; // 0 = X, 1 = Y, 2 = Z

        internal override void LocalBox(out Vector3 c, out Vector3 size)
        {
            float d = radius * 2f, h = Mathf.Max(height, d);
            c = center;
            size = new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override void LocalBox(out Vector3 c, out Vector3 size)
        {
            if (sharedMesh == null) { base.LocalBox(out c, out size); return; }
            Bounds b = sharedMesh.bounds;
            c = b.center; size = b.size;
        }
    }

    public class WheelCollider : Collider { }

    public class PhysicMaterial : Object { }
}
