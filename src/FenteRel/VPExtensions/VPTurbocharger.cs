using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Turbo boost while Active: the boost follows the engine load, taking spoolTime seconds to
    /// build up fully, and adds up to the specification's TurboRatio (Nm) of engine torque, passed
    /// through the engaged gear to the road while the car is on the ground.
    /// </summary>
    public class VPTurbocharger : VehicleBehaviour
    {
        public float spoolTime = 0.8f;

        private float m_Boost;
        private VPVehicleSpecification m_Specification;

        public bool Active { get; set; }

        public override void OnEnableVehicle()
        {
            m_Specification = vehicle.GetComponent<VPVehicleSpecification>();
        }

        public override void FixedUpdateVehicle()
        {
            var controller = vehicle as VPVehicleController;
            int[] vehicleData = vehicle.data.Get(Channel.Vehicle);
            float load = Active ? vehicleData[VehicleData.EngineLoad] / 1000f : 0f;
            m_Boost = Mathf.MoveTowards(m_Boost, load, Time.fixedDeltaTime / Mathf.Max(spoolTime, 0.01f));

            int gear = vehicleData[VehicleData.GearboxGear];
            bool clutched = vehicle.data.Get(Channel.Input, InputData.Clutch) >= 5000;
            Rigidbody body = vehicle.cachedRigidbody;
            bool grounded = false;
            foreach (VehicleBase.WheelState wheel in vehicle.wheelState)
                grounded |= wheel.grounded;

            if (m_Boost <= 0f || gear == 0 || clutched || !grounded || vehicleData[VehicleData.GearboxShifting] != 0
                || controller == null || m_Specification == null || body == null)
                return;

            float[] ratios = controller.gearbox.forwardGearRatios;
            if (ratios == null || ratios.Length == 0)
                return;

            float gearRatio = Mathf.Abs(ratios[Mathf.Clamp(gear - 1, 0, ratios.Length - 1)]);
            float wheelTorque = m_Specification.TurboRatio * m_Boost * gearRatio * controller.differential.gearRatio;
            float radius = Mathf.Max(vehicle.GetWheelRadius(2), 0.05f);
            body.AddForce(vehicle.cachedTransform.forward * (Mathf.Sign(gear) * wheelTorque / radius));
        }
    }
}
