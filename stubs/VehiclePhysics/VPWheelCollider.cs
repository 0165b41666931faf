// Stand-in for Vehicle Physics Pro's VPWheelCollider: plain stand-in, a wheel's size and suspension settings and the
// contact state the vehicle's drive model writes each step.
using UnityEngine;

namespace VehiclePhysics
{
    public class VPWheelCollider : MonoBehaviour
    {
        internal const float DefaultRadius = 0.35f;

        public Transform wheelTransform;   // the visual wheel
        public Transform caliperTransform;
        public float radius = DefaultRadius;
        public float suspensionDistance = 0.2f;
        public float suspensionAnchor = 0.5f;
        public float groundPenetration;

        public RaycastHit visualHit { get; internal set; }  // ground below the wheel, from the last step
        public float angularVelocity { get; internal set; } // rad/s

        public Transform cachedTransform { get { return transform; } }
        public VehicleBase vehicle { get { return GetComponentInParent<VehicleBase>(); } }
    }
}
