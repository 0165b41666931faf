/*
 * Pauses the vehicle and makes its rigidbody kinematic 0.5 s after the component is enabled,
 * leaving it idle until a driver enters.
 */
using VehiclePhysics;

namespace FenteRel.ThirdPersonController.Integrations.EVP
{
    public class VehicleDisabler : VehicleBehaviour
    {
        public override void OnEnableComponent()
        {
            Invoke("DisableRoutine", 0.5f);
        }

        private void DisableRoutine()
        {
            GetComponent<VPVehicleController>().paused = true;
            vehicle.cachedRigidbody.isKinematic = true;
        }
    }
}
