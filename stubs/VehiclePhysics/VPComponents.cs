// Stand-in for Vehicle Physics Pro's VPStandardInput, VPVisualEffects and VPCameraController: plain stand-ins.
using UnityEngine;

namespace VehiclePhysics
{
    // Writes its external values into the vehicle's input channel each step. Throttle near standstill with no
    // forward gear requested selects first gear (drive), so the car drives off.
    public class VPStandardInput : VehicleBehaviour
    {
        public float externalThrottle;
        public float externalHandbrake;

        public override void FixedUpdateVehicle()
        {
            int[] input = vehicle.data.Get(Channel.Input);
            float throttle = Mathf.Clamp01(externalThrottle);
            input[InputData.Throttle] = (int)(throttle * 10000f);
            input[InputData.Brake] = 0;
            input[InputData.Handbrake] = (int)(Mathf.Clamp01(externalHandbrake) * 10000f);
            if (throttle > 0f && input[InputData.Gear] <= 0 && Mathf.Abs(vehicle.data.Get(Channel.Vehicle, VehicleData.Speed)) < 500)
            {
                input[InputData.Gear] = 1;
                input[InputData.AutomaticGear] = 4;
            }
        }
    }

    // Turns the steering wheel model with the steering input: degreesOfRotation is the lock-to-lock angle.
    public class VPVisualEffects : VehicleBehaviour
    {
        public Transform steeringWheel;
        public float degreesOfRotation;

        Transform m_Wheel;
        Quaternion m_Rest;

        public override void UpdateVehicle()
        {
            if (steeringWheel == null) return;
            if (steeringWheel != m_Wheel) { m_Wheel = steeringWheel; m_Rest = steeringWheel.localRotation; }
            float steer = vehicle.data.Get(Channel.Input, InputData.Steering) / 10000f;
            steeringWheel.localRotation = m_Rest * Quaternion.AngleAxis(-steer * degreesOfRotation * 0.5f, Vector3.forward);
        }
    }

    // The package's orbit/follow camera; the game only switches it on and off and places it.
    public class VPCameraController : MonoBehaviour { }
}
