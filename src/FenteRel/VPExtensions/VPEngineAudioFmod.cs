/*
 * Drives an FMOD engine sound event from vehicle physics data. Once the engine sound is started,
 * each fixed step copies engine rpm and load from the vehicle data channel into interpolated
 * values. Each frame those values set the event's RPM, Volume and MasterVolume parameters; both
 * steps are skipped while the vehicle is paused or not running. Enabling subscribes to a parent
 * VPVehicleSpecification: gear changes above 10 speed start a short pitch dip, and refreshes copy
 * the engine's max rpm into audioBaseRpm. The smooth mode adds a looping volume pulse while the
 * specification reports the engine limiter.
 */
using System.Collections;
using DG.Tweening;
using EdyCommonTools;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    public class VPEngineAudioFmod : VehicleBehaviour
    {
        public float audioBaseRpm = 6000.0f;
        public float audioLowRpm = 800.0f;
        public float audioTopRpm = 10000.0f;
        public float volumeAtRest = 0.8f;
        public float volumeAtFullLoad = 1.0f;
        public Vector2 rpmRange = new Vector2(0f, 3000f);
        public Vector2 volumeRange = new Vector2(0.75f, 1f);
        public bool startOnEnable = false;
        public VPFmodSoundEvent engineSoundEvent;

        public bool playSmoothAudio;
        [Range(0, 1)]
        public float m_Limiter;
        public AnimationCurve m_Curve;
        public float m_LimiterTime = 0.1f;

        public float oscillationTime = 0.85f;
        public float smoothAudioTorqueThreshold = 500f;
        public AnimationCurve oscillationCurve;

        internal bool running = false;
        InterpolatedFloat m_EngineRpm = new InterpolatedFloat(0);
        InterpolatedFloat m_EngineLoadRatio = new InterpolatedFloat(0);
        VPVehicleSpecification m_VehicleSpecification;

        bool m_EngineLimiterActive;
        float m_RPM;
        Tweener m_Tweener;
        float m_OscillationFactor = 1f;

        void Start()
        {
            // Replaces any curve set in the inspector; used as the limiter tween's ease, it rises
            // to 0.5 at the midpoint of each pass and falls back to 0.
            m_Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, .5f), new Keyframe(1, 0));
        }

        public override void OnEnableVehicle()
        {
            m_VehicleSpecification = GetComponentInParent<VPVehicleSpecification>();
            if (m_VehicleSpecification)
            {
                m_VehicleSpecification.onGearChange += VehicleSpecification_onGearChange;
                m_VehicleSpecification.onRefreshCarSpecifications += VehicleSpecification_onRefreshCarSpecifications;
            }

            // The sound starts at once only when startOnEnable is set; otherwise StartEngine must
            // be called, and OnDisableVehicle stops the event only when running is true.
            if (startOnEnable)
                StartEngine();
        }

        public override void OnDisableVehicle()
        {
            if(m_VehicleSpecification)
            {
                m_VehicleSpecification.onGearChange -= VehicleSpecification_onGearChange;
                m_VehicleSpecification.onRefreshCarSpecifications -= VehicleSpecification_onRefreshCarSpecifications;
            }


            if (running)
            {
                StopEngine();
            }
        }

        public void StartEngine()
        {
            InitializeEngineSound();
            running = true;
        }

        public void StopEngine()
        {
            DestroyEngineSound();
            running = false;
        }

        public override void FixedUpdateVehicle()
        {
            if (!vehicle.paused && running)
            {
                ProcessEngineAudio();
            }
        }

        public override void UpdateVehicle()
        {
            if (!vehicle.paused && running)
            {
                if (playSmoothAudio)
                    ProcessSmoothInterpolatedEngineAudio();
                else
                    ProcessInterpolatedEngineAudio();
            }
        }

        void InitializeEngineSound()
        {
            // The event is attached to the vehicle transform before it plays, and its Load
            // parameter is fixed at 1.
            engineSoundEvent.soundAttachTransform = vehicle.cachedTransform;
            engineSoundEvent.PlayEvent();
            engineSoundEvent.Event.setParameterValue("Load", 1f);
        }

        void DestroyEngineSound()
        {
            engineSoundEvent.StopEvent();
        }

        void ProcessEngineAudio()
        {
            int[] engineData = vehicle.data.Get(Channel.Vehicle);

            // Channel values are integers scaled by 1000; a raw value of 2500000 becomes 2500
            // through float division, and Abs keeps negative readings positive.
            m_EngineRpm.Set(Mathf.Abs(engineData[VehicleData.EngineRpm] / 1000f));
            m_EngineLoadRatio.Set(Mathf.Abs(engineData[VehicleData.EngineLoad] / 1000f));
        }

        void ProcessInterpolatedEngineAudio()
        {
            float frameRatio = InterpolatedFloat.GetFrameRatio();
            float rpm = m_EngineRpm.GetInterpolated(frameRatio);
            // Uses the latest fixed-step rpm rather than the interpolated one; with rpmRange 0 to
            // 3000 and 1500 rpm the factor is 0.5, so MasterVolume is 0.875.
            float factor01 = Mathf.InverseLerp(rpmRange.x, rpmRange.y, m_EngineRpm.Get());

            // With rpm 3000 and audioBaseRpm 6000, the Lerp gives 800 + 9200 * 0.5 = 5400 before
            // the oscillation factor; Lerp clamps, so rpm above the base stays at 10000.
            engineSoundEvent.Event.setParameterValue("RPM", Mathf.Lerp(audioLowRpm, audioTopRpm, rpm / audioBaseRpm) * m_OscillationFactor);
            engineSoundEvent.Event.setParameterValue("Volume", Mathf.Lerp(volumeAtRest, volumeAtFullLoad, m_EngineLoadRatio.GetInterpolated(frameRatio)));
            engineSoundEvent.Event.setParameterValue("MasterVolume", Mathf.Lerp(volumeRange.x, volumeRange.y, factor01));
        }

        void ProcessSmoothInterpolatedEngineAudio()
        {
            float frameRatio = InterpolatedFloat.GetFrameRatio();

            // When the limiter is first reported, any tween that is still playing is killed and a
            // new one loops m_Limiter between 0 and 1 without end. m_RPM is not updated while the
            // limiter is active, so the pitch holds at its last value.
            if (!m_EngineLimiterActive)
            {
                // The specification is read every frame with no null check, so smooth mode needs a
                // VPVehicleSpecification in a parent.
                if(m_VehicleSpecification.EngineLimiter)
                {
                    m_EngineLimiterActive = true;
                    if (m_Tweener != null && m_Tweener.IsPlaying())
                    {
                        m_Tweener.Kill();
                    }

                    m_Limiter = 0;
                    m_Tweener = DOTween.To(() => { return m_Limiter; }, x => m_Limiter = x, 1, m_LimiterTime)
                        .SetLoops(-1, LoopType.Yoyo)
                        .SetEase(m_Curve);
                }
                else
                {
                    m_RPM = m_EngineRpm.GetInterpolated(frameRatio);
                    // Outside the limiter, any leftover pulse fades toward 0 at a rate of 5 per
                    // second.
                    m_Limiter = Mathf.Lerp(m_Limiter, 0, Time.deltaTime * 5);
                }
            }
            else
            {
                // The limiter state ends once throttle drops below full or speed passes 0.5;
                // Kill(true) asks DOTween to complete the tween before killing it, and m_Limiter
                // then fades in later frames.
                if (m_VehicleSpecification.Throttle < 1 || m_VehicleSpecification.SpeedKPHFloat > 0.5f)
                {
                    m_EngineLimiterActive = false;
                    if (m_Tweener != null && m_Tweener.IsPlaying())
                    {
                        m_Tweener.Kill(true);
                    }
                }
            }

            float factor01 = Mathf.InverseLerp(rpmRange.x, rpmRange.y, m_EngineRpm.Get());

            engineSoundEvent.Event.setParameterValue("RPM", Mathf.Lerp(audioLowRpm, audioTopRpm, m_RPM / audioBaseRpm) * m_OscillationFactor);
            engineSoundEvent.Event.setParameterValue("Volume", Mathf.Lerp(volumeAtRest, volumeAtFullLoad, m_Limiter));
            engineSoundEvent.Event.setParameterValue("MasterVolume", Mathf.Lerp(volumeRange.x, volumeRange.y, factor01));
        }

        void Oscillate()
        {
            // Stopping by name first makes a new gear change restart the dip from factor 1 instead
            // of running two dips at once.
            StopCoroutine("OscillateEngineSound");
            StartCoroutine("OscillateEngineSound");
        }

        IEnumerator OscillateEngineSound()
        {
            m_OscillationFactor = 1;
            float i = 0f;
            // With oscillationTime 0.85, the rate is about 1.18 per second, so the loop lasts
            // about 0.85 s while the factor moves between 1 and 0.9 along oscillationCurve.
            var rate = 1 / oscillationTime;
            while (i < 1f)
            {
                i += Time.deltaTime * rate;
                m_OscillationFactor = Mathf.Lerp(1, 0.9f, oscillationCurve.Evaluate(i));
                yield return 0;
            }
        }


        private void VehicleSpecification_onGearChange(int gear)
        {
            // Gear 0 and changes at or below 10 speed do not cause a dip.
            if(m_VehicleSpecification.SpeedKPH > 10 && gear != 0)
            {
                Oscillate();
            }
        }

        void VehicleSpecification_onRefreshCarSpecifications()
        {
            // If the vehicle has no Engine object, audioBaseRpm keeps its current value.
            Engine engine = (Engine)vehicle.GetInternalObject(typeof(Engine));
            if (engine != null)
            {
                audioBaseRpm = engine.settings.maxRpm;
            }
        }
    }
}
