/*
 * Moves a Cinemachine tracked dolly camera along its path in one of three modes. With
 * manualAutoTrack, the target car's z between startTarget and finishTarget is mapped onto the path
 * length. With autoTrack, Cinemachine's auto dolly picks the position and horizontal drags add an
 * offset that eases back to zero once dragging stops. Otherwise drags move the path position
 * directly, wrapping below zero and adjusting past the end. Drags arrive from DragGesture only
 * while enabled.
 */
using UnityEngine;
using Cinemachine;
using Sirenix.OdinInspector;

namespace FenteRel.Utility
{
    public class TrackedDollyOrbit : SerializedMonoBehaviour
    {
        #region EXPOSED DATA
        [FoldoutGroup("Track Config")] public CinemachineVirtualCamera virtualCamera;
        [FoldoutGroup("Track Config"), HideIf("autoTrack", true), HideIf("manualAutoTrack", true)] public float speed = 5f;
        [FoldoutGroup("Track Config"), HideIf("autoTrack", true), HideIf("manualAutoTrack", true)] public float smoothFactor = 5f;
        [FoldoutGroup("Track Config")] public float startPathPosition = 0;
        [FoldoutGroup("Track Config")] public bool autoTrack;

        [FoldoutGroup("Track Config")] public bool manualAutoTrack;
        [FoldoutGroup("Track Config"), ShowIf("manualAutoTrack", true)] public Transform startTarget;
        [FoldoutGroup("Track Config"), ShowIf("manualAutoTrack", true)] public Transform finishTarget;
        [FoldoutGroup("Track Config"), ShowIf("manualAutoTrack", true)] public float smoothDampManualTrack = 5f;

        [FoldoutGroup("Track Config"), ShowIf("autoTrack", true)] public float speedAuto = 5f;
        [FoldoutGroup("Track Config"), ShowIf("autoTrack", true)] public float smoothFactorAuto = 5f;
        [FoldoutGroup("Track Config"), ShowIf("autoTrack", true)] public float smoothAutoStable = 0.5f;
        [FoldoutGroup("Track Config"), ShowIf("autoTrack", true)] public float maxOffset = 200;
        #endregion

        #region PRIVATE DATA
        private CinemachineTrackedDolly m_TrackedDolly;
        private float velocity = 0.5f;

        private float m_PathPosition;
        private float m_PathLength;
        private float m_ScreenWidth;
        private float stableTime;
        private float startZ;
        private float endZ;
        private Transform targetCar;
        #endregion

        #region PRIVATE ACTIONS
        void Start()
        {
            m_TrackedDolly = virtualCamera.GetCinemachineComponent<CinemachineTrackedDolly>();
            m_PathPosition = startPathPosition;
            m_PathLength = m_TrackedDolly.m_Path.PathLength;

            // Screen width is read once here and drags are normalised by it, so a later resolution
            // change is not picked up.
            m_ScreenWidth = Screen.width;

            m_TrackedDolly.m_AutoDolly.m_Enabled = autoTrack;

            // Read in every mode, so startTarget and finishTarget must be assigned even when
            // manualAutoTrack is off.
            startZ = startTarget.position.z;
            endZ = finishTarget.position.z;
        }

        private void OnEnable()
        {
            if (DragGesture.Instance)
                DragGesture.Instance.OnDragEvent.AddListener(OnDrag);
        }

        private void OnDisable()
        {
            if (DragGesture.Instance)
                DragGesture.Instance.OnDragEvent.RemoveListener(OnDrag);

        }
        void Update()
        {
            if (manualAutoTrack)
            {
                if (targetCar)
                    m_TrackedDolly.m_PathPosition =  Mathf.Lerp( m_TrackedDolly.m_PathPosition,  Mathf.InverseLerp(startZ, endZ, targetCar.position.z) * m_PathLength, Time.deltaTime*smoothDampManualTrack);
            }
            else
            {
                if (autoTrack)
                {
                    if (Time.time > stableTime)
                    {
                        // Starts one second after the last drag. The smooth time is scaled by the
                        // frame time and so is tiny, which leaves the return mostly bounded by the
                        // maximum speed of 10 units per second.
                        m_PathPosition = Mathf.SmoothDamp(m_PathPosition, 0, ref velocity, Time.deltaTime * smoothAutoStable, 10f);
                    }
                    m_TrackedDolly.m_AutoDolly.m_PositionOffset = Mathf.Lerp(m_TrackedDolly.m_AutoDolly.m_PositionOffset, m_PathPosition, Time.deltaTime * smoothFactorAuto);
                }
                else
                {
                    m_TrackedDolly.m_PathPosition = Mathf.Lerp(m_TrackedDolly.m_PathPosition, m_PathPosition, Time.deltaTime * smoothFactor);

                }
            }
        }

        public void SetTarget(Transform target)
        {
            virtualCamera.LookAt = target;
            virtualCamera.Follow = target;
            targetCar = target;
        }

        void OnDrag(Vector3 delta)
        {
            if (autoTrack)
            {
                // A 108 pixel drag on a 1080 wide screen with speedAuto 5 adds 0.5, clamped to
                // plus or minus maxOffset.
                m_PathPosition = Mathf.Clamp(m_PathPosition + (delta.x / m_ScreenWidth) * speedAuto, -maxOffset, maxOffset);
                stableTime = Time.time + 1f;
            }
            else if(!manualAutoTrack)
            {
                m_PathPosition = m_PathPosition + (delta.x / m_ScreenWidth) * speed;

                if (m_PathPosition < 0)
                {
                    // Wraps below zero: on a 50 long path, -2 becomes 48. Writing the dolly
                    // position directly stops Update's lerp from sweeping back across the whole
                    // path.
                    m_PathPosition = m_PathLength + m_PathPosition;

                    m_TrackedDolly.m_PathPosition = m_PathPosition;
                }
                else if (m_PathPosition > m_PathLength)
                {
                    // Past the end, the value goes through the path's GetPathPositionFromDistance
                    // and is also written straight to the dolly.
                    m_PathPosition = m_TrackedDolly.m_Path.GetPathPositionFromDistance(m_PathLength + m_PathPosition);
                    m_TrackedDolly.m_PathPosition = m_PathPosition;
                }
            }


        }
        #endregion
    }
}
