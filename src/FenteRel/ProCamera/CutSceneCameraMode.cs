/*
 * Binds the Cinemachine virtual camera that the brain has active to the target setup's transform.
 */
using UnityEngine;
using System;
using Cinemachine;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Cinemachine Cut Scene Camera")]
    public class CutSceneCameraMode : CameraMode
    {
        public Vector2 timeSwitchRange;

        private Rigidbody m_rigidbody;
        private CinemachineBrain m_cinemachineBrain;
        private CinemachineVirtualCamera m_virtualCam;
        private CinemachineTrackedDolly m_trackedDolly;

        public override void Initialize(Transform self)
        {
            m_cinemachineBrain = self.GetComponent<CinemachineBrain>();
            m_cinemachineBrain.enabled = true;
            // The active virtual camera must be a CinemachineVirtualCamera at this moment, or the
            // cast throws.
            m_virtualCam = (CinemachineVirtualCamera)m_cinemachineBrain.ActiveVirtualCamera;
            
            // Null when the virtual camera has no tracked dolly body.
            m_trackedDolly = m_virtualCam.GetCinemachineComponent<CinemachineTrackedDolly>();
            ProCameraController pro = self.GetComponent<ProCameraController>();
            // The rigidbody is sought on the target, then on its parents.
            if (pro != null && pro.target != null)
            {
                m_rigidbody = pro.target.GetComponent<Rigidbody>();
                if (m_rigidbody == null)
                {
                    m_rigidbody = pro.target.GetComponentInParent<Rigidbody>();
                }
            }
        }

        /// <summary>
        /// Depends on Initialize having captured m_virtualCam first; no per-mode config is read
        /// here.
        /// </summary>
        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            m_virtualCam.LookAt = targetConfig.GetComponent<Transform>();
            m_virtualCam.Follow = targetConfig.GetComponent<Transform>();
        }

        public override void UpdateMode(Transform self, Transform target)
        {

        }
    }
}
