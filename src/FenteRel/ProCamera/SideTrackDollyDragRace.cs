/*
 * A drag-race version of the dolly camera. It adds an optional z offset that follows the
 * blackboard's distance to a rival, switches between race and slip noise profiles by speed, and
 * runs a gear-up tween on x/y offset and FOV. It also adds a wheelie effect that rolls the lens
 * (Dutch) and moves the offset at low gear and speed. UpdateMode runs the idle, vibration and
 * wheelie steps in that order after Initialize has cached the Cinemachine components and the
 * starting offset and FOV. The gear tween and ApplyWheeleEffect both write path offset x/y, and
 * m_BlendingGearEffect stops the wheelie step's return-to-rest easing while a tween runs.
 */
using UnityEngine;
using DG.Tweening;

namespace FenteRel.ProCamera
{
    [System.Serializable]
    [CreateAssetMenu(menuName = "Pro Camera/Create Camera/Cinemachine Side Track Dolly DragRace")]
    public class SideTrackDollyDragRace : CameraMode
    {
        public float pathLength = 1f;
        public Blackboard blackboard;

        public Vector3 pathOffsetRangeMin;
        public Vector3 pathOffsetRangeMax;
        public AnimationCurve pathOffsetCurve;

        /// <summary>
        /// DOTween uses this curve as the ease of the 0→1 gear blend, so the value it takes at its
        /// end decides where offset and FOV finish.
        /// </summary>
        public AnimationCurve gearUpCurve;

        public AnimationCurve dampingCurve;
        public Vector2 xDampingRange = new Vector2(1, 5);
        public Vector2 zDampingRange = new Vector2(1, 5);

        public AnimationCurve noiseCurve;
        /// <summary>
        /// raceNoiseSettings is used above vibrationSpeedThreshold and slipNoiseSettings at or
        /// below it.
        /// </summary>
        public Cinemachine.NoiseSettings raceNoiseSettings;
        public Cinemachine.NoiseSettings slipNoiseSettings;
        public Vector2 speedRangeForNoise = new Vector2(80, 100);
        public Vector2 amplitudeGainRange = new Vector2(0f, 1f);
        public Vector2 frequencyGainRange = new Vector2(0f, 1f);

        public Vector3 gearShiftReplacement = new Vector3(-.5f, 0f, .5f);
        public float gearShiftFOV = 5f;

        [Header("Vibration Settings")]
        public float vibrationSpeedThreshold = 10f;
        public Vector2 vibrationSlipRange = new Vector2(0f, 10f);
        /// <summary>
        /// The frequency gain is set once each time the slip profile is switched in.
        /// </summary>
        public float vibrationFrequency = 25f;
        /// <summary>
        /// The rival distance is mapped from -distanceThreshold..distanceThreshold onto the z
        /// offset range; for example, with a threshold of 10, a distance of 0 gives the midpoint
        /// and a distance of 10 or more gives the max.
        /// </summary>
        public float distanceThreshold = 10f;

        [Header("Wheele Settings")]
        public Vector2 wheelePathOffset;
        public float wheeleDutchFactor;

        [Header("Adjust Camera Back And Fourth")]
        public bool adjustCamOnRivalDistance;

        private Rigidbody m_rigidbody;
        private Cinemachine.CinemachineBrain m_cinemachineBrain;
        private Cinemachine.CinemachineVirtualCamera m_virtualCam;
        private Cinemachine.CinemachineTrackedDolly m_trackedDolly;
        private Cinemachine.CinemachineBasicMultiChannelPerlin m_noiseSettings;

        /// <summary>
        /// This is the rest path offset captured in Initialize, and both the gear tween and the
        /// wheelie step offset from it or ease back to it.
        /// </summary>
        private Vector3 m_pathOffset;

        private int m_PrevGear;
        private float m_Blend;

        /// <summary>
        /// This flag is true from the tween's start until it completes.
        /// </summary>
        private bool m_BlendingGearEffect;

        private float m_DefaultFOV;

        /// <summary>
        /// Both values are eased copies of blackboard readings, smoothed with scaled deltaTime.
        /// </summary>
        float m_Wheele;

        float m_RivalDistance;

        public override void Initialize(Transform self)
        {
            m_cinemachineBrain = self.GetComponent<Cinemachine.CinemachineBrain>();
            m_cinemachineBrain.enabled = true;

            // The virtual camera active when Initialize runs becomes the one this mode drives.
            m_virtualCam = m_cinemachineBrain.ActiveVirtualCamera as Cinemachine.CinemachineVirtualCamera;
            m_trackedDolly = m_virtualCam.GetCinemachineComponent<Cinemachine.CinemachineTrackedDolly>();
            m_noiseSettings = m_virtualCam.GetCinemachineComponent<Cinemachine.CinemachineBasicMultiChannelPerlin>();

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
            m_virtualCam.LookAt = targetConfig.GetComponent<Transform>();
            m_virtualCam.Follow = targetConfig.GetComponent<Transform>();
        }

        public override void UpdateMode(Transform self, Transform target)
        {
            ApplyIdleEffects();

            ApplyVibration();

            ApplyWheeleEffect();
        }

        public void OnGearChange(int gear)
        {
            // Only gears above 2 start the effect, and each call starts a new tween with its own
            // captured blend.
            if (gear > 2)
            {
                float blend = 0f;

                DG.Tweening.DOTween.To(() => blend, x => blend = x, 1f, .75f)
                    .SetEase(gearUpCurve)
                    .OnUpdate(() =>
                    {
                        // The values are computed from the rest offset and not from the current
                        // one; for example, at a blend of 0.5 with gearShiftFOV 5, x gains 0.175,
                        // y drops 0.25, and FOV rises 2.5°. Nothing else in this class writes FOV,
                        // so the value at the tween's end stays in place.
                        m_trackedDolly.m_PathOffset.x = m_pathOffset.x + .35f * blend;
                        m_trackedDolly.m_PathOffset.y = m_pathOffset.y + -.5f * blend;
                        m_virtualCam.m_Lens.FieldOfView = (m_DefaultFOV + (gearShiftFOV * blend));
                    })
                    .OnStart(() =>
                    {
                        m_BlendingGearEffect = true;
                    })
                    .OnComplete(() =>
                    {
                        m_BlendingGearEffect = false;
                    });
            }
            m_PrevGear = gear;
        }

        private void ApplyIdleEffects()
        {
            var position = Mathf.InverseLerp(0f, pathLength, m_trackedDolly.m_PathPosition);

            if (adjustCamOnRivalDistance && blackboard)
            {
                // The rival distance is eased at a rate of 5 with scaled deltaTime, so a sudden
                // change in the reading takes several frames to reach the offset.
                m_RivalDistance = Mathf.Lerp(m_RivalDistance, blackboard.GetFloat("RivalDistance"), Time.deltaTime * 5f);

                m_trackedDolly.m_PathOffset.z = Mathf.Lerp(pathOffsetRangeMin.z, pathOffsetRangeMax.z, Mathf.InverseLerp(-distanceThreshold, distanceThreshold, m_RivalDistance));

            }
            else
            {
                m_trackedDolly.m_PathOffset.z = Mathf.Lerp(pathOffsetRangeMin.z, pathOffsetRangeMax.z, pathOffsetCurve.Evaluate(position));
            }

            // Damping follows the path position in both branches.
            position = dampingCurve.Evaluate(position);
            m_trackedDolly.m_XDamping = Mathf.Lerp(xDampingRange.x, xDampingRange.y, position);
            m_trackedDolly.m_ZDamping = Mathf.Lerp(zDampingRange.x, zDampingRange.y, position);
        }

        private void ApplyVibration()
        {
            // Without a noise component, no vibration is applied.
            if (blackboard && m_noiseSettings)
            {
                float speed = blackboard.GetFloat("Speed");

                if (speed > vibrationSpeedThreshold)
                {
                    // The profile is reassigned only when it differs, so the race profile is not
                    // set again on every frame.
                    if (m_noiseSettings.m_NoiseProfile != raceNoiseSettings)
                    {
                        m_noiseSettings.m_NoiseProfile = raceNoiseSettings;
                    }

                    var noisePosition = Mathf.InverseLerp(speedRangeForNoise.x, speedRangeForNoise.y, speed);
                    noisePosition = noiseCurve.Evaluate(noisePosition);

                    m_noiseSettings.m_AmplitudeGain = Mathf.Lerp(amplitudeGainRange.x, amplitudeGainRange.y, noisePosition);
                    m_noiseSettings.m_FrequencyGain = Mathf.Lerp(frequencyGainRange.x, frequencyGainRange.y, noisePosition);
                }
                else
                {
                    if (m_noiseSettings.m_NoiseProfile != slipNoiseSettings)
                    {
                        m_noiseSettings.m_NoiseProfile = slipNoiseSettings;
                        // The frequency is set only when the profile is switched and is left alone
                        // while the slip profile stays.
                        m_noiseSettings.m_FrequencyGain = vibrationFrequency;
                    }

                    // The slip is scaled by how near speed is to zero; for example, with a
                    // threshold of 10, a speed of 5 and a slip of 4, the result is 2.
                    float slip = Mathf.Abs(blackboard.GetFloat("ForwardAvgSlip")) * Mathf.InverseLerp(vibrationSpeedThreshold, 0f, speed);

                    // This maps the result into vibrationSlipRange and eases toward it at a rate
                    // of 20, which keeps the shake from jumping when the slip reading does.
                    m_noiseSettings.m_AmplitudeGain = Mathf.Lerp(m_noiseSettings.m_AmplitudeGain, Mathf.InverseLerp(vibrationSlipRange.x, vibrationSlipRange.y, slip), Time.deltaTime * 20f);
                }
            }
        }

        private void ApplyWheeleEffect()
        {
            // The wheelie effect needs a Gear below 2 and a Speed of at most 15.
            if (blackboard && blackboard.GetInt("Gear") < 2 && blackboard.GetFloat("Speed") <= 15f)
            {
                m_Wheele = Mathf.Lerp(m_Wheele, blackboard.GetFloat("Wheele"), Time.deltaTime * 3f);

                // Lerp clamps its fraction, so wheelie values above 1 give the full
                // wheeleDutchFactor roll and values below 0 give none.
                m_virtualCam.m_Lens.Dutch = Mathf.Lerp(0f, wheeleDutchFactor, m_Wheele);

                m_trackedDolly.m_PathOffset.x = Mathf.Lerp(m_pathOffset.x, wheelePathOffset.x, m_Wheele);
                m_trackedDolly.m_PathOffset.y = Mathf.Lerp(m_pathOffset.y, wheelePathOffset.y, m_Wheele);
            }
            else
            {
                // Outside the wheelie state, the roll eases back to 0 at a rate of 3 on every
                // update.
                m_virtualCam.m_Lens.Dutch = Mathf.Lerp(m_virtualCam.m_Lens.Dutch, 0f, Time.deltaTime * 3f);

                // While a gear tween runs, the tween alone sets x/y, so easing back here would
                // fight it.
                if (!m_BlendingGearEffect)
                {
                    m_trackedDolly.m_PathOffset.x = Mathf.Lerp(m_trackedDolly.m_PathOffset.x, m_pathOffset.x, Time.deltaTime * 3f);
                    m_trackedDolly.m_PathOffset.y = Mathf.Lerp(m_trackedDolly.m_PathOffset.y, m_pathOffset.y, Time.deltaTime * 3f);
                }
            }
        }
    }
}
