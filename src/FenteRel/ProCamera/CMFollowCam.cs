/*
 * Drives a Cinemachine virtual camera from a vehicle's physics and blackboard flags. Initialize
 * finds the brain and the target's rigidbody; SetTargetConfig then binds the virtual camera on the
 * config point and snapshots its base follow and aim offsets, and until that succeeds UpdateMode
 * does nothing. Each frame UpdateMode plays a tweened shake on landing, eases offsets toward
 * uphill or downhill presets, tilts the lens Dutch angle with sideways motion, shakes on wheel
 * slip at low speed and lifts the camera near collision geometry. Landing and slip shakes share
 * one noise component and swap its profile in turn.
 */
using UnityEngine;
using System;
using Cinemachine;
using DG.Tweening;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Cinemachine Follow Cam")]
    public class CMFollowCam : CameraMode
    {
        /// <summary>
        /// Blackboard is a shared data container.
        /// Communcation between different systems whithout having the systems know each other.
        /// </summary>
        public Blackboard blackboard;

        #region Fall Settings
        [Header("Fall Impect Settings")]
        public NoiseSettings fallImpactNoiseSettings;

        /// <summary>
        /// Eases the landing amplitude tween from 0 to 1; the default is linear.
        /// </summary>
        public AnimationCurve fallImpactCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        public float fallImpactTime = 1;

        /// <summary>
        /// Landing speed that maps to the full impact frequency; with 50, a landing at 25 units/s
        /// gives half of impactFactor.
        /// </summary>
        public float maxImpactYVelocity = 50;

        public float impactFactor = 1;
        #endregion

        #region Vibration On Slip
        public NoiseSettings slipNoiseSettings;
        #endregion


        #region Upill Settings
        [Header("Up Hill Settings")]
        public Vector2 upHillThreshold = new Vector2(0.25f, 0.75f);

        public Vector3 upHillFollowOffset = Vector3.zero;

        public Vector3 upHillTrackedObjectOffset = Vector3.zero;

        public Vector3 downHillFollowOffset = Vector3.zero;

        public Vector3 downHillTrackedObjectOffset = Vector3.zero;
        #endregion

        #region Dutch
        [Header("Dutch Settings")]
        public float dutch = 10;

        public float dutchSmoothing = 10;
        #endregion

        #region vibrationSlip
        [Header("Vibration Settings")]
        public float vibrationSpeedThreshold = 10;

        /// <summary>
        /// Slip value range mapped to a shake amplitude of 0..1.
        /// </summary>
        public Vector2 vibrationSlipRange = new Vector2(0, 10);
        #endregion

        #region Collider
        public LayerMask collisionLayer;

        [Header("Collider Settings")]
        public float colliderRedius = 1;

        /// <summary>
        /// One slot is enough, since only whether any collider overlaps is checked.
        /// </summary>
        [NonSerialized]
        Collider[] colliders = new Collider[1];
        #endregion

        private SinglePointConfig m_config;

        /// <summary>
        /// False while the landing tween runs; the tween then owns the noise amplitude and slip
        /// vibration is skipped.
        /// </summary>
        private bool m_fallComplete = true;

        private WheelCollider[] m_wheelColliders;
        private Rigidbody m_rigidbody;
        private CinemachineBrain m_cinemachineBrain;
        private CinemachineVirtualCamera m_virtualCam;

        private CinemachineTransposer m_transposer;
        private CinemachineComposer m_composer;

        private CinemachineBasicMultiChannelPerlin m_noiseSettings;

        [Range(0, 1)]
        private float m_fallImpact;

        /// <summary>
        /// True once the landing of the current grounded stretch has been handled; cleared on any
        /// airborne frame.
        /// </summary>
        private bool m_fall;

        /// <summary>
        /// Rigidbody velocity from the last airborne frame, read as the landing speed.
        /// </summary>
        private Vector3 m_lastFallVelocity;

        /// <summary>
        /// Raw upward lift target while the camera touches collision geometry, clamped to 0..20.
        /// </summary>
        [NonSerialized]
        private float m_WallYOffset;

        [NonSerialized]
        private float m_WallYSmoothOffset;

        /// <summary>
        /// Base offsets captured from the virtual camera in SetTargetConfig; hill blending falls
        /// back to them.
        /// </summary>
        private Vector3 m_followOffset;
        private Vector3 m_trackedObjectOffset;

        /// <summary>
        /// Assumes a CinemachineBrain on the same object; the rigidbody is sought on the
        /// controller's target, then its parents, and stays null if neither has one, which turns
        /// off Dutch tilt and landing speed capture.
        /// </summary>
        public override void Initialize(Transform self)
        {
            m_cinemachineBrain = self.GetComponent<CinemachineBrain>();
            if (!m_cinemachineBrain.enabled)
            {
                m_cinemachineBrain.enabled = true;
            }

            ProCameraController pro = self.GetComponent<ProCameraController>();
            if (pro != null && pro.target != null)
            {
                m_wheelColliders = pro.target.GetComponentsInChildren<WheelCollider>();
                m_rigidbody = pro.target.GetComponent<Rigidbody>();
                if(m_rigidbody == null)
                {
                    m_rigidbody = pro.target.GetComponentInParent<Rigidbody>();
                }
            }
        }

        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            m_config = (SinglePointConfig)targetConfig.TryGetCameraConfig(id);
            // Needs the brain set by Initialize; otherwise the error is logged and m_init stays
            // false, leaving UpdateMode inert.
            if (m_config && m_cinemachineBrain)
            {
                m_virtualCam = m_config.point.GetComponent<CinemachineVirtualCamera>();

                // Expects Perlin noise, a Transposer body and a Composer aim on the virtual
                // camera, since the offset reads below dereference them.
                m_noiseSettings = m_virtualCam.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
                m_transposer = m_virtualCam.GetCinemachineComponent<CinemachineTransposer>();
                m_composer = m_virtualCam.GetCinemachineComponent<CinemachineComposer>();

                m_followOffset = m_transposer.m_FollowOffset;
                m_trackedObjectOffset = m_composer.m_TrackedObjectOffset;

                m_virtualCam.LookAt = targetConfig.GetComponent<Transform>();
                m_virtualCam.Follow = targetConfig.GetComponent<Transform>();
                m_init = true;
            }
            else
            {
                Debug.LogError(name + " : Please set camera config in Camera Target Setup");
            }
        }

        public override void UpdateMode(Transform self, Transform target)
        {
            if (m_init)
            {
                if (!m_fallComplete)
                {
                    // During a landing the tweened 0..1 value becomes the noise amplitude
                    // directly.
                    m_noiseSettings.m_AmplitudeGain = m_fallImpact;
                }
                CalculateImpect();
                ApplyHillSettings(target);
                ApplyDutch(target);
                ApplyVibrationOnSlip();
                // Runs after ApplyHillSettings, so the lift it computes reaches the follow offset
                // on the next frame.
                RespectColider(self);
            }
        }

        public override void OnEnableMode(Transform self)
        {
            if(m_config)
            {
                // Detaching lets the point move in world space apart from the config's transform;
                // OnDisableMode reparents and hides it.
                m_config.point.SetParent(null);
                m_config.point.gameObject.SetActive(true);
            }
        }

        public override void OnDisableMode(Transform self)
        {
            if(m_config && m_config.point)
            {
                m_config.point.SetParent(m_config.transform);
                m_config.point.gameObject.SetActive(false);
            }
        }


        private void CalculateImpect()
        {
            if (blackboard)
            {
                // Fires once per landing, using the velocity recorded on the last airborne frame;
                // if grounded from the first frame, that velocity is still zero and the impact
                // frequency is 0.
                if (blackboard.GetBool("Grounded") && !m_fall)
                {
                    m_fall = true;
                    ApplyFallImpect(Mathf.Abs(m_lastFallVelocity.y));
                }
                else if (!blackboard.GetBool("Grounded"))
                {
                    if (m_fall)
                    {
                        m_fall = false;
                    }

                    if(m_rigidbody)
                    {
                        m_lastFallVelocity = m_rigidbody.velocity;
                    }
                }
            }
        }

        private void ApplyFallImpect(float impectYVelocity)
        {
            if (m_noiseSettings.m_NoiseProfile != fallImpactNoiseSettings)
            {
                m_noiseSettings.m_NoiseProfile = fallImpactNoiseSettings;
            }
            m_fallComplete = false;

            m_fallImpact = 0;

            // With impactFactor 1 and maxImpactYVelocity 50, a landing at 25 units/s gives
            // frequency gain 0.5; speeds above 50 clamp to 1.
            float percent = Mathf.InverseLerp(0, maxImpactYVelocity, impectYVelocity);
            m_noiseSettings.m_FrequencyGain = impactFactor * percent;

            // we implemented impect as a noise to make sure we override noise which may be applied on slips
            DOTween.To(() => m_fallImpact, x => { m_fallImpact = x; }, 1, fallImpactTime).SetEase(fallImpactCurve)
                .OnComplete(OnFallImpectComplete);
        }

        private void ApplyHillSettings(Transform target)
        {
            Vector3 targetFollowOffset = m_followOffset;
            Vector3 targetTrackedObjectOffset = m_trackedObjectOffset;
            if (blackboard.GetBool("Grounded"))
            {
                float hill = blackboard.GetFloat("Hill");
                // With thresholds (0.25, 0.75), Hill 0.5 gives t 0.5 and takes the uphill branch,
                // Hill -0.5 takes downhill with the same t, and Hill between -0.25 and 0.25 keeps
                // the base offsets.
                float t = Mathf.InverseLerp(upHillThreshold.x, upHillThreshold.y, Mathf.Abs(hill));
                if (hill >= upHillThreshold.x)
                {
                    // The blend starts from the current offset, not the base, so the preset is
                    // approached over successive frames.
                    targetFollowOffset = Vector3.Lerp(m_transposer.m_FollowOffset, upHillFollowOffset, t);
                    targetTrackedObjectOffset = Vector3.Lerp(m_composer.m_TrackedObjectOffset, upHillTrackedObjectOffset, t);
                }
                else if (hill <= -upHillThreshold.x)
                {
                    targetFollowOffset = Vector3.Lerp(m_transposer.m_FollowOffset, downHillFollowOffset, t);
                    targetTrackedObjectOffset = Vector3.Lerp(m_composer.m_TrackedObjectOffset, downHillTrackedObjectOffset, t);
                }
            }

            // Y offset for collider
            targetFollowOffset += Vector3.up * m_WallYSmoothOffset;
            // Closes about 5 × deltaTime of the remaining gap per frame, roughly 8% at 60 fps.
            Vector3 targetDampFollowOffset = Vector3.Lerp(m_transposer.m_FollowOffset, targetFollowOffset, Time.deltaTime * 5);

            m_transposer.m_FollowOffset = targetDampFollowOffset;

            m_composer.m_TrackedObjectOffset = Vector3.Lerp(m_composer.m_TrackedObjectOffset, targetTrackedObjectOffset, Time.deltaTime * 5);
        }

        private void ApplyDutch(Transform target)
        {
            if(target && m_virtualCam)
            {
                float slip = 0;
                if(m_rigidbody)
                {
                    if(m_rigidbody.velocity.magnitude > 1)
                    {
                        // Dot of motion direction with the target's right: 0 when driving
                        // straight, ±1 when sliding fully sideways; below 1 unit/s it stays 0.
                        slip = Vector3.Dot(m_rigidbody.velocity.normalized, target.right);
                    }
                }

                // With dutch 10 and slip 0.6, InverseLerp gives 0.5 and the target angle is 3; any
                // |slip| under 0.2 targets 0.
                m_virtualCam.m_Lens.Dutch = Mathf.Lerp(
                    m_virtualCam.m_Lens.Dutch,
                    (dutch * slip) * Mathf.InverseLerp(0.2f, 1, Mathf.Abs(slip)),
                    Time.deltaTime * dutchSmoothing);
            }
        }

        private void ApplyVibrationOnSlip()
        {
            if(m_fallComplete)
            {
                // Restores the slip profile after a landing and sets its frequency only when the
                // profile changes.
                if (m_noiseSettings.m_NoiseProfile != slipNoiseSettings)
                {
                    m_noiseSettings.m_NoiseProfile = slipNoiseSettings;
                    m_noiseSettings.m_FrequencyGain = 25;
                }
                
                // The speed weight is 1 when stopped and 0 at vibrationSpeedThreshold or above;
                // threshold 10, Speed 5 and ForwardAvgSlip 4 give slip 2, which with range (0, 10)
                // targets amplitude 0.2.
                float slip = Mathf.Abs(blackboard.GetFloat("ForwardAvgSlip")) * Mathf.InverseLerp(vibrationSpeedThreshold, 0, blackboard.GetFloat("Speed"));
                m_noiseSettings.m_AmplitudeGain = Mathf.Lerp(m_noiseSettings.m_AmplitudeGain, 
                    Mathf.InverseLerp(vibrationSlipRange.x, vibrationSlipRange.y, slip), Time.deltaTime * 20);
            }
        }

        private void RespectColider(Transform Self)
        {
            // While overlapping, the lift rises 10 units/s, otherwise it sinks 2 units/s, clamped
            // to 0..20, then is smoothed into m_WallYSmoothOffset, which ApplyHillSettings adds to
            // the follow offset's Y.
            int collidersCount = Physics.OverlapSphereNonAlloc(Self.position, colliderRedius, colliders, collisionLayer);
            if (collidersCount > 0)
            {
                m_WallYOffset = Mathf.Clamp(m_WallYOffset + 10 * Time.deltaTime, 0, 20);
            }
            else
            {
                m_WallYOffset = Mathf.Clamp(m_WallYOffset - 2 * Time.deltaTime, 0, 20);
            }
            m_WallYSmoothOffset = Mathf.Lerp(m_WallYSmoothOffset, m_WallYOffset, Time.deltaTime * 5);
        }

        private void OnFallImpectComplete()
        {
            // Hands the noise back to ApplyVibrationOnSlip, which eases the amplitude from its
            // last tweened value.
            m_fallComplete = true;
        }
    }
}
