/*
 * Keeps a Cinemachine FreeLook camera out of collision geometry by raising its orbits.
 * SetTargetConfig, which needs the brain found by Initialize, binds the FreeLook on the config
 * point to the setup's transform and snapshots each orbit's height; each frame UpdateMode adds a
 * smoothed lift to those base heights while the camera overlaps the collision layer.
 */
using System.Collections.Generic;

using UnityEngine;
using System;
using Cinemachine;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Cinemachine FreeLook Cam")]
    public class CMFreeLookCam : CameraMode
    {
        #region Collider
        public LayerMask collisionLayer;

        [Header("Collider Settings")]
        public float colliderRedius = 1;

        /// <summary>
        /// One slot is enough, as only whether anything overlaps is checked.
        /// </summary>
        [NonSerialized]
        Collider[] colliders = new Collider[1];
        #endregion

        private SinglePointConfig m_config;

        private CinemachineBrain m_cinemachineBrain;
        private CinemachineFreeLook m_freelookCam;


        [NonSerialized]
        private float m_WallYOffset;

        [NonSerialized]
        private float m_WallYSmoothOffset;

        /// <summary>
        /// Base orbit heights, indexed in step with m_Orbits; the orbit count must not change after
        /// the snapshot.
        /// </summary>
        List<float> m_OrbitHeight = new List<float>();


        public override void Initialize(Transform self)
        {
            m_cinemachineBrain = self.GetComponent<CinemachineBrain>();
            if (!m_cinemachineBrain.enabled)
            {
                m_cinemachineBrain.enabled = true;
            }
        }

        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            m_config = (SinglePointConfig)targetConfig.TryGetCameraConfig(id);
            if (m_config && m_cinemachineBrain)
            {
                m_freelookCam = m_config.point.GetComponent<CinemachineFreeLook>();
                m_freelookCam.LookAt = targetConfig.GetComponent<Transform>();
                m_freelookCam.Follow = targetConfig.GetComponent<Transform>();
                GetMainHeights();
            }
            else
            {
                Debug.LogError(name + " : Please set camera config in Camera Target Setup");
            }
        }
    

        public override void UpdateMode(Transform self, Transform target)
        {
            // Without a config or brain no freelook camera was set, and the error is already logged.
            if (m_freelookCam)
                RespectColider(self);
        }

        public override void OnEnableMode(Transform self)
        {
            if (m_config)
            {
                m_config.point.SetParent(null);
                m_config.point.gameObject.SetActive(true);
            }
        }

        public override void OnDisableMode(Transform self)
        {
            if (m_config && m_config.point)
            {
                m_config.point.SetParent(m_config.transform);
                m_config.point.gameObject.SetActive(false);
            }
        }

        private void GetMainHeights()
        {
            // Clearing first keeps a repeated SetTargetConfig from appending a second set of
            // heights.
            m_OrbitHeight.Clear();

            foreach(CinemachineFreeLook.Orbit orbit in m_freelookCam.m_Orbits)
            {
                m_OrbitHeight.Add(orbit.m_Height);
            }
        }

        private void RespectColider(Transform Self)
        {
            int collidersCount = Physics.OverlapSphereNonAlloc(Self.position, colliderRedius, colliders, collisionLayer);
            if (collidersCount > 0)
            {
                // The lift rises 75 units/s while overlapping and sinks 2.5 units/s otherwise,
                // clamped to 0..20; 0.2 s of contact gives 15.
                m_WallYOffset = Mathf.Clamp(m_WallYOffset + 75 * Time.deltaTime, 0, 20);
            }
            else
            {
                m_WallYOffset = Mathf.Clamp(m_WallYOffset - 2.5f * Time.deltaTime, 0, 20);
            }
            m_WallYSmoothOffset = Mathf.Lerp(m_WallYSmoothOffset, m_WallYOffset, Time.deltaTime * 10);

            for (int i = 0; i < m_freelookCam.m_Orbits.Length; i++)
            {
                // Eases toward base height plus lift rather than adding to the current height, so
                // orbits return to their snapshot once the lift decays.
                m_freelookCam.m_Orbits[i].m_Height = Mathf.Lerp(m_freelookCam.m_Orbits[i].m_Height, m_OrbitHeight[i] + m_WallYSmoothOffset, Time.deltaTime * 5);
            }
        }
    }
}
