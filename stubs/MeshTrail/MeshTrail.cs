// Stand-in for the MT_MeshTrail asset (snow/sand wheel trails): holders of the settings the game sets; no mesh is built.
using UnityEngine;

namespace MT_MeshTrail
{
    public class MT_SnowMeshTrailUpdater : MonoBehaviour
    {
        public enum ERaycastMode { DOWN, CUSTOM_AXIS }

        public ERaycastMode RaycastMode;
        public Vector3 RaycastCustomAxis = Vector3.down;
        public VehiclePhysics.VPWheelCollider associatedWheelCollider;
    }

    public class MT_MeshTrailRenderer : MonoBehaviour
    {
        public Vector3 Scale = Vector3.one;
    }
}
