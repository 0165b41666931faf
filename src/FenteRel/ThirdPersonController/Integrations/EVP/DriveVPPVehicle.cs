/*
 * Ability that lets the character enter and drive a VehiclePhysics vehicle. CanStartAbility
 * raycasts forward for a vehicle carrying a DriveRig and caches both. AbilityStarted then hands
 * control over: it parents and poses the character on the rig and enables the vehicle and its
 * camera. AbilityStopped reverses this. Pressing the ability's input while driving stops it, and a
 * short cooldown then blocks re-entry.
 */
using Opsive.ThirdPersonController;
using Opsive.ThirdPersonController.Abilities;
using Opsive.ThirdPersonController.Input;
using RootMotion.FinalIK;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.ThirdPersonController.Integrations.EVP
{
    public class DriveVPPVehicle : Ability
    {
        [Tooltip("The layer of the vehicle")] [SerializeField]
        private LayerMask m_VehicleLayer = 0;
        [SerializeField] [Tooltip("The distance away from the vehicle that the character can enter the car")] private float m_EnterDistance = 0.75f;
        [Tooltip("Left hand poser for hand hierarchy matching")] [SerializeField]
        private Poser m_leftHandPoser;
        [Tooltip("Right hand poser for hand hierarchy matching")] [SerializeField]
        private Poser m_rightHandPoser;
        
        /// <summary>
        /// Cleared on exit and set again 0.1 s later by AllowAbilityStart, so CanStartAbility fails
        /// in between.
        /// </summary>
        private bool m_CanStartAbility = true;
        private Rigidbody m_Rigidbody;
        private PlayerInput m_PlayerInput;
        private CameraHandler m_CameraHandler;
        private CameraController m_CameraController;
        private VPCameraController m_VPCameraController;
        private VPVehicleController m_VPVehicleController;
        private DriveRig m_driveRig;


        protected override void Awake()
        {
            base.Awake();

            m_Rigidbody = GetComponent<Rigidbody>();
            m_PlayerInput = GetComponent<PlayerInput>();
            var camera = Opsive.ThirdPersonController.Utility.FindCamera(gameObject);
            m_CameraHandler = camera.GetComponent<CameraHandler>();
            m_CameraController = camera.GetComponent<CameraController>();
            // Assumes the camera has a VPCameraController among its parents. That controller
            // starts disabled and reset to the origin until a drive begins.
            m_VPCameraController = camera.GetComponentInParent<VPCameraController>();
            m_VPCameraController.enabled = false;
            m_VPCameraController.transform.position = Vector3.zero;
            m_VPCameraController.transform.rotation = Quaternion.identity;
        }

        public override bool CanStartAbility() { 
            
            if (!m_CanStartAbility)
                return false;
            
            if (!m_Controller.Grounded)
                return false;
            
            RaycastHit hit;
            // Casts from the character position offset by the capsule center, straight ahead for
            // m_EnterDistance, hitting only m_VehicleLayer. With the default of 0.75, a vehicle 1
            // m ahead is out of reach.
            if (Physics.Raycast(m_Transform.position + m_Controller.CapsuleCollider.center, m_Transform.forward, out hit, m_EnterDistance, m_VehicleLayer.value)) {
                // Stores the hit vehicle as a side effect. SwitchControllers relies on it and on
                // m_driveRig, so both must be set here before the ability starts.
                if ((m_VPVehicleController = hit.transform.GetComponent<VPVehicleController>()) != null) {
                    // The assignment inside the condition uses Unity's object-to-bool test, so a
                    // vehicle without a DriveRig in its children is rejected.
                    if (m_driveRig = m_VPVehicleController.GetComponentInChildren<DriveRig>())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void AbilityStarted() {
            base.AbilityStarted();
            SwitchControllers(false);
        }

        protected override void AbilityStopped() {
            base.AbilityStopped();
            SwitchControllers(true);
            m_CanStartAbility = false;
            m_driveRig = null;
            Scheduler.Schedule(0.1f, AllowAbilityStart);
        }

        public override bool Move() {
            // While driving, the ability's own input is what triggers the exit.
            if (m_PlayerInput.GetButtonDown(InputName)) {
                StopAbility();
            }

            return true;
        }

        public override string GetDestinationState(int layer)
        {
            // The additive layer gets no state, and every other layer is sent to Driving.Driving.
            if (layer == m_AnimatorMonitor.AdditiveLayerIndex) {
                return string.Empty;
            }
            return "Driving.Driving";
        }

        #region Gameplay

        /// <summary>
        /// Stop the character from moving because the Drive will be controlling the position.
        /// </summary>
        /// <returns>False to stop the movement because the vehicle is controlling the character.</returns>
        public override bool UpdateMovement() { return false; }

        /// <summary>
        /// Stop the character from rotating because the vehicle will be controlling the rotation.
        /// </summary>
        /// <returns>False to stop the rotation because the car is controlling the character.</returns>
        public override bool UpdateRotation() { return false; }

        /// <summary>
        /// Enable or disable the correct character controller.
        /// </summary>
        /// <param name="characterActive">Is the character active?</param>
        private void SwitchControllers(bool characterActive) {
            // Without a camera controller nothing is switched, including the rigidbody and vehicle
            // states set at the end.
            if (m_CameraController == null) {
                return;
            }

            EventHandler.ExecuteEvent(m_GameObject, "OnAllowGameplayInput", characterActive);
            m_CameraHandler.enabled = m_CameraController.enabled = characterActive;

            if (!characterActive) {
                // The character is parented and snapped to the rig root before the IK targets are
                // assigned. The capsule collider is disabled so it no longer collides while
                // seated.
                m_Transform.parent = m_VPVehicleController.transform;
                m_Controller.ForceRootMotion = true;
                m_Transform.position = m_driveRig.root.position;
                m_Transform.rotation = m_driveRig.root.rotation;
                m_Controller.CapsuleCollider.enabled = false;
                m_Controller.StopMovement();
                m_CameraController.transform.position = Vector3.zero;
                m_CameraController.transform.rotation = Quaternion.identity;

                m_driveRig.EnableDriveRig(m_Transform.GetComponent<FullBodyBipedIK>(),m_leftHandPoser,m_rightHandPoser);
            }
            else {
                
                m_Controller.CapsuleCollider.enabled = true;
                m_Transform.parent = null;

                for (int i = 0; i < m_Transform.childCount; i++) {
                    m_Transform.GetChild(i).gameObject.SetActive(true);
                }

                // Keeps only yaw after riding a tilted vehicle. For example, euler angles (5, 90,
                // 3) become (0, 90, 0), so the character stands upright.
                var eularAngles = m_Transform.eulerAngles;
                eularAngles.x = eularAngles.z = 0;
                m_Transform.eulerAngles = eularAngles;
                m_VPCameraController.transform.position = Vector3.zero;
                m_VPCameraController.transform.rotation = Quaternion.identity;
                m_CameraController.ImmediatePosition();
            }

            // Exactly one side is simulated at a time. While driving, the character rigidbody is
            // kinematic and the vehicle runs unpaused with its camera. On exit the vehicle is
            // paused and made kinematic, the same idle state VehicleDisabler sets.
            m_Rigidbody.isKinematic = !characterActive;
            m_VPCameraController.enabled = !characterActive;
            m_VPVehicleController.paused = m_VPVehicleController.cachedRigidbody.isKinematic = characterActive;
        }

        /// <summary>
        ///  Allow the car input to be started again.
        /// </summary>
        private void AllowAbilityStart() { m_CanStartAbility = true; }

        #endregion
    }
}
