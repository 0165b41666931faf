/*
 * Drives a Cinemachine virtual camera on a tracked dolly instead of moving the transform directly.
 * Each update reshapes the dolly's z path offset and damping from how far the dolly has moved
 * along its path, and adds a gear-change blend to the lens FOV. It also sets Perlin noise from
 * blackboard speed above a threshold and from wheel slip below it. Initialize must run first,
 * because it caches the brain, the active virtual camera and its dolly and noise components, and
 * the starting FOV. OnGearChange is called from outside and tweens m_Blend with DOTween, and
 * ApplyIdleEffects reads that value on every update.
 */
using UnityEngine;
using DG.Tweening;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Cinemachine Side Track Dolly")]
    public class SideTrackDolly : CameraMode
    {
        /// <summary>
        /// The dolly's path position is divided by pathLength to get 0..1; for example, pathLength
        /// 4 and path position 1 give 0.25.
        /// </summary>
        public float pathLength = 1f;

        public Blackboard blackboard;

        /// <summary>
        /// Only the z components of these two vectors are read.
        /// </summary>
        public Vector3 pathOffsetRangeMin;
        public Vector3 pathOffsetRangeMax;
        public AnimationCurve pathOffsetCurve;

        /// <summary>
        /// dampingCurve maps the normalized path position to a blend between the x and y ends of
        /// each damping range.
        /// </summary>
        public AnimationCurve dampingCurve;
        public Vector2 xDampingRange = new Vector2(1, 5);
        public Vector2 zDampingRange = new Vector2(1, 5);

        public AnimationCurve noiseCurve;
        public Cinemachine.NoiseSettings slipNoiseSettings;
        public Vector2 speedRangeForNoise = new Vector2(80, 100);
        public Vector2 amplitudeGainRange = new Vector2(0f, 1f);
        public Vector2 frequencyGainRange = new Vector2(0f, 1f);

        public Vector3 gearShiftReplacement = new Vector3(-.5f, 0f, .5f);

        /// <summary>
        /// The FOV added is gearShiftFOV * m_Blend degrees: a blend of -1 gives 5° less and a blend
        /// of 0.25 gives 1.25° more.
        /// </summary>
        public float gearShiftFOV = 5f;

        [Header("Vibration Settings")]
        public float vibrationSpeedThreshold = 10f;
        public Vector2 vibrationSlipRange = new Vector2(0f, 10f);

        [Header("Wheele Settings")]
        public Vector2 wheelPathOffset;
        public float wheelDutchFactor;

        private Rigidbody m_rigidbody;
        private Cinemachine.CinemachineBrain m_cinemachineBrain;
        private Cinemachine.CinemachineVirtualCamera m_virtualCam;
        private Cinemachine.CinemachineTrackedDolly m_trackedDolly;
        private Cinemachine.CinemachineBasicMultiChannelPerlin m_noiseSettings;
        private Cinemachine.NoiseSettings m_DefaultNoiseProfile;

        private Vector3 m_pathOffset;

        private int m_PrevGear;
        /// <summary>
        /// m_Blend rests at 0 and returns to 0 after each gear tween.
        /// </summary>
        private float m_Blend;

        private float m_DefaultFOV;

        public override void Initialize(Transform self)
        {
            m_cinemachineBrain = self.GetComponent<Cinemachine.CinemachineBrain>();
            m_cinemachineBrain.enabled = true;

            // The virtual camera active when Initialize runs becomes the one this mode drives.
            m_virtualCam = m_cinemachineBrain.ActiveVirtualCamera as Cinemachine.CinemachineVirtualCamera;
            m_trackedDolly = m_virtualCam.GetCinemachineComponent<Cinemachine.CinemachineTrackedDolly>();
            m_noiseSettings = m_virtualCam.GetCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();
            // The authored noise profile, put back above the speed threshold after slip noise.
            m_DefaultNoiseProfile = m_noiseSettings.m_NoiseProfile;

            m_pathOffset = m_trackedDolly.m_PathOffset;

            m_DefaultFOV = m_virtualCam.m_Lens.FieldOfView;

            ProCameraController proCameraController = self.GetComponent<ProCameraController>();
            if (proCameraController != null && proCameraController.target != null)
            {
                m_rigidbody = proCameraController.target.GetComponent<Rigidbody>();
                if (m_rigidbody == null)
                {
                    m_rigidbody = proCameraController.target.GetComponentInParent<Rigidbody>();
                }
            }
        }

        public override void SetTargetConfig(CameraTargetSetup targetConfig)
        {
            // Both LookAt and Follow point at the transform of the setup's GameObject.
            m_virtualCam.LookAt = targetConfig.GetComponent<Transform>();
            m_virtualCam.Follow = targetConfig.GetComponent<Transform>();
        }

        public override void UpdateMode(Transform self, Transform target)
        {
            ApplyIdleEffects();

            ApplyVibration();
        }

        /// <summary>
        /// Shifting up tweens the blend to -1 and shifting down tweens it to 0.25, each over 0.5 s
        /// with OutCubic, after which OnCompletBlend returns it to 0. An equal gear starts no
        /// tween, but it still updates m_PrevGear.
        /// </summary>
        public void OnGearChange(int gear)
        {
            if (gear > m_PrevGear)
            {
                DG.Tweening.DOTween.To(() => m_Blend, x => m_Blend = x, -1f, .5f).SetEase(DG.Tweening.Ease.OutCubic).OnComplete(OnCompletBlend);
            }
            else if (gear < m_PrevGear)
            {
                DG.Tweening.DOTween.To(() => m_Blend, x => m_Blend = x, .25f, .5f).SetEase(DG.Tweening.Ease.OutCubic).OnComplete(OnCompletBlend);
            }
            m_PrevGear = gear;
        }

        private void ApplyIdleEffects()
        {
            // InverseLerp clamps, so positions past pathLength count as 1.
            var position = Mathf.InverseLerp(0f, pathLength, m_trackedDolly.m_PathPosition);

            m_trackedDolly.m_PathOffset.z = Mathf.Lerp(pathOffsetRangeMin.z, pathOffsetRangeMax.z, pathOffsetCurve.Evaluate(position));

            position = dampingCurve.Evaluate(position);
            m_trackedDolly.m_XDamping = Mathf.Lerp(xDampingRange.x, xDampingRange.y, position);
            m_trackedDolly.m_ZDamping = Mathf.Lerp(zDampingRange.x, zDampingRange.y, position);

            // The FOV is rewritten on every update from the stored default, so a FOV set elsewhere
            // on this virtual camera does not last past the next update.
            m_virtualCam.m_Lens.FieldOfView = m_DefaultFOV + (gearShiftFOV * m_Blend);
        }

        private void ApplyVibration()
        {
            if (blackboard)
            {
                float speed = (float)blackboard.data["Speed"];

                // Apply vibration only when speed is greater than the threshold
                if (speed > vibrationSpeedThreshold)
                {
                    m_noiseSettings.m_NoiseProfile = m_DefaultNoiseProfile;
                    // The speed is placed inside speedRangeForNoise and clamped; for example, 90
                    // in 80..100 gives 0.5, which is then reshaped by noiseCurve.
                    var noisePosition = Mathf.InverseLerp(speedRangeForNoise.x, speedRangeForNoise.y, speed);
                    noisePosition = noiseCurve.Evaluate(noisePosition);

                    m_noiseSettings.m_AmplitudeGain = Mathf.Lerp(amplitudeGainRange.x, amplitudeGainRange.y, noisePosition);
                    m_noiseSettings.m_FrequencyGain = Mathf.Lerp(frequencyGainRange.x, frequencyGainRange.y, noisePosition);
                }
                else if (blackboard.Contains("ForwardAvgSlip"))
                {
                    float slip = (float)blackboard.data["ForwardAvgSlip"];

                    // Switching the profile also forces frequency to 25; above the threshold the
                    // authored profile is set back and the gains follow speed.
                    if (m_noiseSettings.m_NoiseProfile != slipNoiseSettings)
                    {
                        m_noiseSettings.m_NoiseProfile = slipNoiseSettings;
                        m_noiseSettings.m_FrequencyGain = 25f;
                    }

                    // The slip is scaled down as speed nears the threshold; for example, with a
                    // threshold of 10, a speed of 5 and a slip of 4, the result is 2.
                    var postion = Mathf.Abs(slip) * Mathf.InverseLerp(vibrationSpeedThreshold, 0f, speed); ;

                    // Mapped into vibrationSlipRange (for example, 2 in 0..10 gives 0.2), the
                    // amplitude is then eased with scaled deltaTime at a rate of 20.
                    m_noiseSettings.m_AmplitudeGain = Mathf.Lerp(m_noiseSettings.m_AmplitudeGain, Mathf.InverseLerp(vibrationSlipRange.x, vibrationSlipRange.y, postion), Time.deltaTime * 20f);
                }
            }
        }

        private void OnCompletBlend()
        {
            // This returns the blend to rest over 0.25 s with InQuad.
            DG.Tweening.DOTween.To(() => m_Blend, x => m_Blend = x, 0f, .25f).SetEase(DG.Tweening.Ease.InQuad);
        }
    }
}
