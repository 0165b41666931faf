// Stand-in for UnityEngine's physics value types: ForceMode, RigidbodyConstraints, RigidbodyInterpolation, RaycastHit, Collision, ContactPoint, JointLimits.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1 }

    // Unity's bit layout: position X/Y/Z = 2/4/8, rotation X/Y/Z = 16/32/64.
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePosition = 14, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112
    }

    public enum RigidbodyInterpolation { None = 0, Interpolate = 1 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get; internal set; }
        // As in Unity: the transform of the collider's rigidbody when it has one, else the collider's own.
        public Transform transform { get { return collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    // Sent to OnCollisionEnter/Stay/Exit: describes the other side of the contact.
    public class Collision
    {
        internal Collider other;
        public GameObject gameObject { get { return other.gameObject; } }
        public Transform transform { get { return other.transform; } }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
    }
}
