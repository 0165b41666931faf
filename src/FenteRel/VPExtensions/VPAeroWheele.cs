using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Wheelie of a car pulling away hard, placed at the car's front. Wheele (0..1) follows the
    /// engine load at low speed in the gears its type allows, fading out up to maxSpeed km/h; the
    /// camera and the throttle effect read it.
    /// </summary>
    public class VPAeroWheele : VehicleBehaviour
    {
        public WheeleType type = WheeleType.Forward;
        public float maxSpeed = 15f;
        public float riseRate = 3f;

        public float Wheele { get; private set; }

        public override void FixedUpdateVehicle()
        {
            int[] vehicleData = vehicle.data.Get(Channel.Vehicle);
            int gear = vehicleData[VehicleData.GearboxGear];
            float speedKph = Mathf.Abs(vehicleData[VehicleData.Speed] / 1000f * 3.6f);
            bool allowed = gear > 0 || (gear < 0 && type == WheeleType.BackAndForward);

            float target = 0f;
            if (allowed && speedKph < maxSpeed)
                target = vehicleData[VehicleData.EngineLoad] / 1000f * Mathf.InverseLerp(maxSpeed, 0f, speedKph);

            Wheele = Mathf.MoveTowards(Wheele, Mathf.Clamp01(target), riseRate * Time.fixedDeltaTime);
        }
    }
}
