/*
 * Drives cosmetic vehicle effects from engine and wheel data. Each fixed step reads engine rpm and
 * load (stored scaled by 1000) into interpolated values, sets the exhaust emission rate from rpm,
 * and optionally feeds wheel slip to sand particles. UpdateVehicle fires exhaust flames on a
 * throttle lift near a cutoff rpm and rocks the engine model. Update spins the fan and scrolls
 * belt textures. OnEnableVehicle records the engine's rest rotation, which the vibration is
 * applied on top of. AddWheelTrail spawns a trail prefab under each wheel collider after a
 * one-second delay.
 */
using UnityEngine;
using System.Collections;
using VehiclePhysics;
using EdyCommonTools;
using FenteRel.Utility;

namespace FenteRel.VPExtensions
{
    public class VPVisualFX : VehiclePhysics.VehicleBehaviour
    {

        #region EXHAUST PARTICLE
        [Header("Exhaust Looped Particles")]
        public ParticleSystem[] exhaustParticles;

        /// <summary>
        /// Emission rate range, mapped across exhaustInitRPM to exhaustMaxRPM.
        /// </summary>
        [MinMaxRange(0, 200)]
        public RangedFloat exhaustRate;

        public float exhaustInitRPM, exhaustMaxRPM;
        #endregion

        #region SAND PARTICLE

        [Space(5)]
        [Header("Wheel Sand Particles")]
        public bool enableWheelParticles = false;
        public SkidParticleWrapper[] particleControllers;

        /// <summary>
        /// Combined tire slip over this range maps to a 0–1 particle thrust.
        /// </summary>
        [MinMaxRange(-5f, 50f)]
        public RangedFloat slipRange;

        public AnimationCurve forceCurve;
        #endregion

        #region Float Exhaust Fire
        [Space(5)]
        [Header("Exhaust Fire Particles")]

        public ParticleSystem[] exhaustFireParticles;
        public float engineShakeIntensity = 0.3f;
        public float exhaustFireCutoffRPM;
        public bool enableExhaustFire = false;
        #endregion

        #region ENGINE
        [Space(5)]
        [Header("Engine")]
        public bool enableEngineVibration;
        public Transform engine;
        public bool enableEngineFan;
        public Transform engineFan;
        public Vector3 rotationAngle;
        public bool enableEngineBeltRotation;
        public MeshRenderer[] beltRenderers;
        public Vector2 speed;
        #endregion

        #region PRIVATE

        #region ENGINE_RPM
        /// <summary>
        /// Set in FixedUpdateVehicle and read by ProcessExhaustFire and the emission update.
        /// </summary>
        private InterpolatedFloat m_engineRpm = new InterpolatedFloat(0f);
        private InterpolatedFloat m_engineLoadRatio = new InterpolatedFloat(0f);

        private int[] vehicleData;

        private ParticleSystem.EmissionModule emission;
        #endregion

        #region EXHAUST_FIRE
        //Logic value
        private bool isExhaustFired = false;
        /// <summary>
        /// Time of the last flame burst; a new burst waits at least 1 s after it.
        /// </summary>
        private float exhaustFiredTime = 0f;
        #endregion

        #region ENGINE
        private Quaternion engineLocalRotation;
        private Vector2 beltOffset;
        #endregion

        #endregion

        #region OTHER
        private float burstCalculation;
        #endregion


        #region UNITY FUNCTIONS
        public void Update()
        {
            if (enableEngineFan)
            {
                ProcessEngineFanRotation();
            }

            if (enableEngineBeltRotation)
            {
                ProcessEngineBeltRotatio();
            }
        }
        #endregion

        #region VP FUNCTIONS
        public override void OnEnableVehicle()
        {
            // Flame particles play at double speed from the time the vehicle is enabled.
            for (int i = 0; i < exhaustFireParticles.Length; i++)
            {
                exhaustFireParticles[i].playbackSpeed = 2f;
            }

            if (enableEngineVibration)
            {
                // Recorded only if vibration is enabled at this point. Enabling vibration later
                // leaves the rest rotation at its default.
                engineLocalRotation = engine.localRotation;
            }

        }

        public override void UpdateVehicle()
        {
            if (enableExhaustFire)
            {
                ProcessExhaustFire();
            }

            if (enableEngineVibration)
            {
                ProcessEngineVibration();
            }

        }
        public override void FixedUpdateVehicle()
        {
            vehicleData = vehicle.data.Get(Channel.Vehicle);

            // Engine rpm and load are both scaled by 1000; Abs keeps rates positive.
            m_engineRpm.Set(Mathf.Abs(vehicleData[VehicleData.EngineRpm] / 1000f));

            m_engineLoadRatio.Set(Mathf.Abs(vehicleData[VehicleData.EngineLoad] / 1000f));

            for (int i = 0; i < exhaustParticles.Length; i++)
            {
                emission = exhaustParticles[i].emission;
                // InverseLerp clamps, so rpm below exhaustInitRPM gives the minimum rate. For
                // example, a 10–100 range, 1000–6000 rpm and 3500 rpm give t = 0.5 and a rate of
                // 55.
                emission.rateOverTime = Mathf.Lerp(exhaustRate.minValue, exhaustRate.maxValue, Mathf.InverseLerp(exhaustInitRPM, exhaustMaxRPM, m_engineRpm.Get()));
            }

            if (enableWheelParticles)
            {
                ProcessSandParticles();
            }
        }
        #endregion

        #region CUSTOM FUNCTIONS

        private void ProcessExhaustFire()
        {
            // Fires only on a lift: throttle and load both under 0.5, and rpm in the 500 rpm band
            // below the cutoff. A cutoff of 5000 fires between 4500 and 5000.
            if (isExhaustFired == false && vehicle.data.Get(Channel.Input, InputData.Throttle) / 10000f < 0.5f && m_engineLoadRatio.Get() < 0.5f &&
            m_engineRpm.Get() < exhaustFireCutoffRPM && m_engineRpm.Get() > exhaustFireCutoffRPM - 500f)
            {
                isExhaustFired = true;
                exhaustFiredTime = Time.time;


                for (int i = 0; i < exhaustFireParticles.Length; i++)
                {
                    exhaustFireParticles[i].Play();
                }

                // Requires a VPAudioFmod component on the same GameObject.
                GetComponent<VPAudioFmod>().PlayExhaustFire();

                // Returning here skips the reset check for the firing frame.
                return;
            }

            if (Time.time - exhaustFiredTime > 1f)
            {
                isExhaustFired = false;
            }
        }


        private void ProcessEngineVibration()
        {
            // Tilts the engine about x from its rest rotation, swinging up to engineShakeIntensity
            // degrees each way about six times a second.
            engine.localRotation = engineLocalRotation * Quaternion.Euler(Mathf.Sin(Time.time * 40f) * engineShakeIntensity, 0f, 0f);
        }

        private void ProcessEngineFanRotation()
        {
            engineFan.Rotate(rotationAngle * Time.deltaTime);
        }

        private void ProcessEngineBeltRotatio()
        {
            // The offset moves on by speed per second, once a frame for every belt, so the
            // textures scroll together.
            beltOffset += speed * Time.deltaTime;
            for (int i = 0; i < beltRenderers.Length; i++)
            {
                // Renderer.material gives each renderer its own material instance, so every
                // renderer gets the offset set separately.
                beltRenderers[i].material.SetTextureOffset("_MainTex", beltOffset);


            }
        }

        private void ProcessSandParticles()
        {
            // Uses the wheel index to pick the controller, so particleControllers needs an entry
            // for every wheel.
            for (int i = 0; i < vehicle.wheelState.Length; i++)
            {
                SetThrust(i, Mathf.InverseLerp(slipRange.minValue, slipRange.maxValue, vehicle.wheelState[i].combinedTireSlip));
            }
        }

        public void SetBurst(int index, float force)
        {
            for (int i = 0; i < particleControllers[index].skidParticles.Length; i++)
            {
                particleControllers[index].skidParticles[i].SetBurst(force);
            }
        }

        public void SetThrust(int index, float thrust)
        {
            for (int i = 0; i < particleControllers[index].skidParticles.Length; i++)
            {
                particleControllers[index].skidParticles[i].SetThrust(thrust);
            }

            //Set Burst
            burstCalculation = Mathf.Clamp(thrust - 0.7f, 0f, 1f);
            // Thrust above 0.7 becomes burst strength over the last 0.3: thrust 0.85 gives 0.15 /
            // 0.3 = 0.5, and 0.7 or less gives 0.
            SetBurst(index, Mathf.Lerp(0f, 1f, burstCalculation / 0.3f));
        }

        public void AddWheelTrail()
        {
            // Started by name, so the coroutine can be stopped by the same string.
            StartCoroutine("WaitAndLoad");
        }

        IEnumerator WaitAndLoad()
        {
            yield return new WaitForSeconds(1f);

            // Loaded from Resources after the one-second wait.
            var wheelTrail = (Resources.Load("Particles/Wheel Trail/Wheel Trail") as GameObject);

            for (int i = 0; i < vehicle.wheelState.Length; i++)
            {
                var wheelState = vehicle.wheelState[i];

                GameObject wheelTrailInstance = Instantiate(wheelTrail);

                wheelTrailInstance.transform.SetParent(wheelState.wheelCol.transform);

                wheelTrailInstance.transform.localScale = Vector3.one;
                wheelTrailInstance.transform.localPosition = Vector3.zero;
                // The transform is reset after parenting so the trail sits exactly on the wheel
                // collider.
                wheelTrailInstance.transform.localRotation = Quaternion.identity;

                wheelTrailInstance.GetComponent<MT_MeshTrail.MT_SnowMeshTrailUpdater>().associatedWheelCollider = wheelState.wheelCol;

                var wTrail = wheelTrailInstance.GetComponent<MT_MeshTrail.MT_MeshTrailRenderer>();

                var scale = wTrail.Scale;
                // Sets the trail width to half the width of the bounds of the mesh on the "Tire"
                // child under the wheel transform.
                scale.x = wheelState.wheelCol.wheelTransform.FindDeepChild("Tire").GetComponent<MeshFilter>().mesh.bounds.size.x / 2f;

                wTrail.Scale = scale;
            }
        }
        #endregion
    }
}
