using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Holds a grounded car back while no throttle is given, so it does not roll away down a slope:
    /// the body's drag moves towards drag then, and back to its own value under throttle or in the
    /// air. smooth is the share of the gap closed each physics step.
    /// </summary>
    public class VPVehicleDragHelper : VehicleBehaviour
    {
        public float drag = 0.5f;
        [Range(0f, 1f)]
        public float smooth = 0.1f;

        private float m_BodyDrag;

        public override void OnEnableVehicle()
        {
            if (vehicle.cachedRigidbody != null)
                m_BodyDrag = vehicle.cachedRigidbody.drag;
        }

        public override void OnDisableVehicle()
        {
            if (vehicle != null && vehicle.cachedRigidbody != null)
                vehicle.cachedRigidbody.drag = m_BodyDrag;
        }

        public override void FixedUpdateVehicle()
        {
            Rigidbody body = vehicle.cachedRigidbody;
            if (body == null)
                return;

            bool grounded = false;
            foreach (VehicleBase.WheelState wheel in vehicle.wheelState)
                grounded |= wheel.grounded;

            float throttle = vehicle.data.Get(Channel.Input, InputData.Throttle) / 10000f;
            float target = grounded && throttle < 0.01f ? drag : m_BodyDrag;
            body.drag = Mathf.Lerp(body.drag, target, smooth);
        }
    }
}
