/*
 * Drives three tyre particle emitters (dust, sand spread and slip dust) for one wheel of a
 * VehiclePhysics vehicle, based on that wheel's ground contact. Start finds the wheel's index in
 * the vehicle, takes the first ground entry as the default, finds the ground material manager and
 * spawns the emitters; a coroutine later re-seats them using ground penetration. Each FixedUpdate,
 * while the wheel is grounded on a known material, the matching GroundMaterialBasedParticles entry
 * is selected and recoloured from the manager, then tyre force, engine torque, slip and spin are
 * normalised to 0..1. Three setters turn those values into emission rate, lifetime, start speed
 * and colour.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    [RequireComponent(typeof(VPWheelCollider))]
    public class VPTyreParticles : MonoBehaviour
    {
        #region Inspector Calls
        
        [FoldoutGroup("Wheel Config")]
        [Tooltip("0 Means Front Axel, 1 means RearAxel")]
        public int axle;
        
        [FoldoutGroup("Wheel Config")]
        public VehicleBase.WheelPos wheelPos;

        [HideInInspector]
        public ParticleSystem dustParticles;
        
        [HideInInspector]
        public ParticleSystem slipDust;
        
        [HideInInspector]
        public ParticleSystem dustSpreadParticles;
        
        [FoldoutGroup("Parameters")]
        [ListDrawerSettings(NumberOfItemsPerPage = 1, ShowPaging = true, Expanded = true, DraggableItems = true)]
        [LabelText("Ground Based Parameters")]
        public GroundMaterialBasedParticles[] groundBasedParticles;
        
        
        [FoldoutGroup("Particles")] [LabelText("Dust")]
        public string dustParticlesName = "DustParticle_Raw";

        [FoldoutGroup("Particles")] [LabelText("Slip Dust")]
        public string slipDustParticlesName = "ForceDustParticle";
        
        [FoldoutGroup("Particles")] [LabelText("Sand Spread")]
        public string dustSpreadParticlesName = "SandSlipSpread";
        #endregion
        #region Private/Hidden variables

        /// <summary>
        /// Channel and slot of the vehicle data that EngineTorque reads.
        /// </summary>
        private const int DrivetrainChannel = 1;
        private const int EngineTorqueDataIndex = 6;

        private VehiclePhysics.VPWheelCollider m_AttachedWheel;
        private VPGroundMaterialManagerCustom m_GroundManager;

        private int m_WheelIndex;
        
        
        /// <summary>
        /// Cached module handles set in InitParticles; writing their properties changes the live
        /// particle systems every step.
        /// </summary>
        private ParticleSystem.EmissionModule emmis_Dust;
        private ParticleSystem.EmissionModule emmis_DustSpread;
        private ParticleSystem.EmissionModule emmis_ForceDust;

        private ParticleSystem.MainModule main_Dust;
        private ParticleSystem.MainModule main_DustSpread;
        private ParticleSystem.MainModule main_ForceDust;
        
        /// <summary>
        /// Local Euler angles for the spread emitter, filled per axle and side in InitParticles;
        /// SetDustSpreadParticles switches between the two each step depending on the sign of
        /// tireSlip.y.
        /// </summary>
        private Vector3 dustSpreadAngle = Vector3.zero;
        private Vector3 dustSpreadAngleInverse = Vector3.zero;
        [HideInInspector]
        public float sandFlyIntensity = 0f;
        

        

        #endregion

        #region Accessors

        private VehiclePhysics.VPWheelCollider Wheel
        {
            get { return m_AttachedWheel; }
        }

        private VehiclePhysics.VehicleBase.WheelState WheelState
        {
            // Only valid after Start has set m_WheelIndex.
            get { return m_AttachedWheel.vehicle.wheelState[m_WheelIndex]; }
        }

        /// <summary>
        /// Reads the vehicle data value and divides it by 1000; the result is compared against
        /// dustSpread_MaxAngularMomentum.
        /// </summary>
        public float EngineTorque => Wheel.vehicle.data.Get(DrivetrainChannel, EngineTorqueDataIndex) / 1000f;

        #endregion

        [HideInInspector] public GroundMaterialBasedParticles Ground;
        private void Start()
        {
            m_AttachedWheel = GetComponent<VehiclePhysics.VPWheelCollider>();
            m_WheelIndex = m_AttachedWheel.vehicle.GetWheelIndex(axle, wheelPos);
            // Default ground used until FindByPhysicsMaterial finds a match. It stays the current
            // ground when the wheel leaves the ground.
            Ground = groundBasedParticles[0];
            m_GroundManager = FindObjectOfType<VPGroundMaterialManagerCustom>();
            InitParticles();
        }
        public Vector3 lastPosition;
        private void FixedUpdate()
        {
            // A jump of more than 5 units in one physics step is treated as a teleport: the
            // position is stored and the step is skipped, so emission keeps last step's values.
            if (Vector3.Distance(transform.position, lastPosition) > 5f)
            {
                lastPosition = transform.position;
                return;
            }
            else
            {
                lastPosition = transform.position;
            }
            var force = 0f;
            var engineTorque = 0f;
            var slip = 0f;
            var velocity = 0f;
        
            // If the wheel is airborne or there is no manager or material, all four inputs stay 0.
            // The setters still run, so emission drops to zero on the last matched ground.
            if (WheelState.grounded && m_GroundManager && WheelState.groundMaterial != null)
            {
                FindByPhysicsMaterial(WheelState.groundMaterial.physicMaterial);
                force = WheelState.tireForce.magnitude;
                // InverseLerp clamps to 0..1, e.g. range (100, 500) with EngineTorque 300 gives
                // 0.5.
                engineTorque = Mathf.InverseLerp(Ground.dustSpread_MaxAngularMomentum.x, Ground.dustSpread_MaxAngularMomentum.y, EngineTorque);
                // combinedTireSlip 4 gives 0.4; 12 or more gives 1.
                slip = Mathf.Clamp(WheelState.combinedTireSlip / 10, 0, 1);
                // Negative angular velocity (spinning backwards) clamps to 0, so dust from
                // velocity stops in reverse; 50 gives 0.5.
                velocity = Mathf.Clamp(m_AttachedWheel.angularVelocity / 100f, 0, 1); 
            }

            SetDustParticles(force, engineTorque, velocity);
            SetDustSpreadParticles(force, engineTorque, slip);
            SetForceDustParticles(force, engineTorque, slip);
        }

        private void SetDustParticles(float force, float engineTorque, float velocity)
        {
            // Emission is allowed only when wheelVelocity's magnitude is above 1, i.e. above 0.1
            // after the division.
            var splinSpeedKmh = WheelState.wheelVelocity.magnitude / 10f;
            if (Ground.dust_MaxEmmision > 0 && splinSpeedKmh > .1f)
            {
                force = Mathf.InverseLerp(Ground.dust_MaxTireForce.x, Ground.dust_MaxTireForce.y, force);
                
                emmis_Dust.rateOverTimeMultiplier = Mathf.Abs(velocity) * Ground.dust_MaxEmmision;
                // Faster spin means shorter lifetime: with dust_LifeTime (1, 3) and velocity 0.5,
                // lifetime is 2.
                main_Dust.startLifetimeMultiplier = Mathf.Lerp(Ground.dust_LifeTime.x, Ground.dust_LifeTime.y, 1f - velocity);
                main_Dust.startColor =  Ground.dust_StartColor;
            }
            else
            {
                emmis_Dust.rateOverTimeMultiplier = 0;
            }
        }

        private void SetForceDustParticles(float force, float engineTorque, float slip)
        {
            if (Ground.slipDust_MaxEmmision > 0)
            {
                // wheelVelocity magnitude 5 gives 0.5; 10 or more gives 1, which picks
                // slipDust_LifeTime.x.
                var velo = Mathf.Clamp(WheelState.wheelVelocity.magnitude / 10f, 0, 1);
                emmis_ForceDust.rateOverTimeMultiplier = Mathf.Abs(slip) * Ground.slipDust_MaxEmmision;
                main_ForceDust.startLifetimeMultiplier = Mathf.Lerp(Ground.slipDust_LifeTime.x, Ground.slipDust_LifeTime.y, 1f - velo);
                // Start speed follows normalised engine torque across slipDust_MaxForce.
                main_ForceDust.startSpeedMultiplier = Mathf.Lerp(Ground.slipDust_MaxForce.x, Ground.slipDust_MaxForce.y, engineTorque);
                main_ForceDust.startColor = Ground.slipDust_StartColor;
            }
            else
            {
                emmis_ForceDust.rateOverTimeMultiplier = 0;
            }
        }

        private void SetDustSpreadParticles(float force, float engineTorque, float slip)
        {
            if (Ground.dustSpread_MaxEmmision > 0)
            {
                force = Mathf.InverseLerp(Ground.dust_MaxTireForce.x, Ground.dust_MaxTireForce.y, force);
                var speedMod = 1f;
                // Positive tireSlip.y halves torque, scales start speed by 0.7 and flips the
                // emitter to the inverse angle. Otherwise the forward angle is restored.
                if (WheelState.tireSlip.y > 0f)
                {
                    engineTorque *= .5f;
                    
                    speedMod = 0.7f;
                    dustSpreadParticles.transform.localEulerAngles = dustSpreadAngleInverse;
                }
                else
                {
                    dustSpreadParticles.transform.localEulerAngles = dustSpreadAngle;
                }
               
                
                var velo = Mathf.Clamp(WheelState.wheelVelocity.magnitude / 10f, 0, 1);
                // Emission needs both torque and slip: torque 0.8 halved to 0.4, slip 0.5, max 100
                // gives a rate of 20.
                emmis_DustSpread.rateOverTimeMultiplier = Mathf.Abs(engineTorque * slip) * Ground.dustSpread_MaxEmmision;
                sandFlyIntensity = Mathf.Abs(engineTorque * slip);
                main_DustSpread.startLifetimeMultiplier = Mathf.Lerp(Ground.dustSpread_LifeTime.x, Ground.dustSpread_LifeTime.y, 1f - velo);
                // The halved torque also lowers the lerp, and speedMod applies on top of it.
                main_DustSpread.startSpeedMultiplier = Mathf.Lerp(Ground.dustSpread_MaxForce.x, Ground.dustSpread_MaxForce.y, engineTorque) * speedMod;
                main_DustSpread.startColor = Ground.dustSpread_StartColor;
            }
            else
            {
                emmis_DustSpread.rateOverTimeMultiplier = 0;
                sandFlyIntensity = 0f;
            }
        }
        /// <summary>
        /// Called once from Start after m_AttachedWheel is set, because it reads the wheel radius.
        /// </summary>
        private void InitParticles()
        {
            var root = "Particles/Car/Tire/";
            // Each prefab must exist under this Resources path. Instances are parented to the
            // wheel's parent, not the wheel, so the local positions below are relative to that
            // parent.
            dustParticles = Instantiate(Resources.Load<GameObject>(root+dustParticlesName), transform.parent).GetComponent<ParticleSystem>();
            dustSpreadParticles = Instantiate(Resources.Load<GameObject>(root+dustSpreadParticlesName), transform.parent).GetComponent<ParticleSystem>();
            slipDust = Instantiate(Resources.Load<GameObject>(root+slipDustParticlesName), transform.parent).GetComponent<ParticleSystem>();

            emmis_Dust = dustParticles.emission;
            emmis_DustSpread =  dustSpreadParticles.emission;

            main_Dust = dustParticles.main;
            main_DustSpread = dustSpreadParticles.main;

            main_ForceDust = slipDust.main;
            emmis_ForceDust = slipDust.emission;

            // Rear (axle 1): x -50, y 175 right or 185 left. Other axles: x -10, y 160 right or
            // 200 left.
            dustSpreadAngle.x = axle == 1 ? -50f : -10;
            dustSpreadAngle.y = axle == 1 ? wheelPos == VehicleBase.WheelPos.Right ? 175 : 185 :( wheelPos == VehicleBase.WheelPos.Right ? 160 : 200);
            
            // Rear: x -25, y 15 right or -15 left. Other axles: x -10, y 20 right or -20 left.
            dustSpreadAngleInverse.x = axle == 1 ? -25f : -10;
            dustSpreadAngleInverse.y = axle == 1 ? wheelPos == VehicleBase.WheelPos.Right ? 15 : -15 : (wheelPos == VehicleBase.WheelPos.Right ? 20 : -20);
            
            // First placement uses the radius only; the coroutine adds groundPenetration later.
            dustParticles.transform.localPosition = Vector3.down * m_AttachedWheel.radius;
            dustParticles.transform.localEulerAngles = new Vector3(0, 180f, 0);
            dustSpreadParticles.transform.localPosition = Vector3.down * m_AttachedWheel.radius + Vector3.back * .3f;
            dustSpreadParticles.transform.localEulerAngles = dustSpreadAngle;
            slipDust.transform.localPosition = Vector3.down * (m_AttachedWheel.radius );
            slipDust.transform.localEulerAngles = new Vector3(-40f, 180f, 0);    
            // Started by name, so renaming the coroutine method breaks this call without a compile
            // error.
            StartCoroutine("WaitAndSetAsPerTyreRadius");
        }

        private void FindByPhysicsMaterial(PhysicMaterial material)
        {
            // Linear search comparing material references; the first match wins, and no match
            // leaves Ground unchanged.
            for (int i = 0; i < groundBasedParticles.Length; i++)
            {
                if (groundBasedParticles[i].material == material)
                {
                    var parameters = m_GroundManager.GetParticleConfig(material);
                    Ground = groundBasedParticles[i];
                    // Writes the manager's colours into the shared array element itself, so the
                    // entry keeps them after this call.
                    Ground.slipDust_StartColor = parameters.slipDustStartColor;
                    Ground.dustSpread_StartColor = parameters.sandSpreadStartColor;
                    Ground.dust_StartColor = parameters.dustStartColor;
                    break;
                }
            }
        }

        IEnumerator WaitAndSetAsPerTyreRadius()
        {
            // After 1.5 s the emitters are placed again at radius plus groundPenetration, with the
            // same angles as InitParticles.
            yield return new WaitForSeconds(1.5f);
            dustParticles.transform.localPosition = Vector3.down * (m_AttachedWheel.radius + m_AttachedWheel.groundPenetration);
            dustParticles.transform.localEulerAngles = new Vector3(0, 180f, 0);
            dustSpreadParticles.transform.localPosition = Vector3.down * (m_AttachedWheel.radius + m_AttachedWheel.groundPenetration) + Vector3.back * .3f;
            dustSpreadParticles.transform.localEulerAngles = dustSpreadAngle;
            slipDust.transform.localPosition = Vector3.down * (m_AttachedWheel.radius + m_AttachedWheel.groundPenetration);
            slipDust.transform.localEulerAngles = new Vector3(-40f, 180f, 0);   
        }
    }

    /// <summary>
    /// Settings for one PhysicMaterial. Each Vector2 holds a (min, max) pair used as a Lerp or
    /// InverseLerp range. The three colours are overwritten at runtime by FindByPhysicsMaterial.
    /// </summary>
    [System.Serializable]
    public class GroundMaterialBasedParticles
    {
        [FoldoutGroup("Ground")]
        [LabelText("Physics Material Type")] 
        public PhysicMaterial material;
        [FoldoutGroup("Dust")] [LabelText("Max Tire Force")] [MinMaxSlider(0f, 10000f, true)]
        public Vector2 dust_MaxTireForce;
        
        [FoldoutGroup("Dust")] [LabelText("Max Emmision")]
        public float dust_MaxEmmision;
        
        [FoldoutGroup("Dust")] [LabelText("Min Life")] [MinMaxSlider(0f, 10f, true)]
        public Vector2 dust_LifeTime;
        
        [FoldoutGroup("Dust")] [LabelText("Color")]
        public Color dust_StartColor;

        [FoldoutGroup("Slip Dust")] [LabelText("Max Tire Force")] [MinMaxSlider(0f, 10000f, true)]
        public Vector2 slipDust_MaxTireForce;
        
        [FoldoutGroup("Slip Dust")] [LabelText("Max Emmision")]
        public float slipDust_MaxEmmision;
        
        [FoldoutGroup("Slip Dust")] [LabelText("Min Life")] [MinMaxSlider(0f, 10f, true)]
        public Vector2 slipDust_LifeTime;

        [FoldoutGroup("Slip Dust")] [LabelText("Max Spread Force")] [MinMaxSlider(0f, 20f, true)]
        public Vector2 slipDust_MaxForce;
        
        [FoldoutGroup("Slip Dust")] [LabelText("Color")]
        public Color slipDust_StartColor;
        
        [FoldoutGroup("Sand Spread")] [LabelText("Max Tire Force")] [MinMaxSlider(0f, 10000f, true)]
        public Vector2 dustSpread_MaxTireForce;

        [FoldoutGroup("Sand Spread")] [LabelText("Max Drive Torque")] [MinMaxSlider(0f, 10000f, true)]
        public Vector2 dustSpread_MaxAngularMomentum;

        [FoldoutGroup("Sand Spread")] [LabelText("Max Emmision")]
        public float dustSpread_MaxEmmision;
        
        [FoldoutGroup("Sand Spread")] [LabelText("Max Life")] [MinMaxSlider(0f, 10f, true)]
        public Vector2 dustSpread_LifeTime;
        
        [FoldoutGroup("Sand Spread")] [LabelText("Max Spread Force")] [MinMaxSlider(0f, 20f, true)]
        public Vector2 dustSpread_MaxForce;
        
        [FoldoutGroup("Sand Spread")] [LabelText("Color")]
        public Color dustSpread_StartColor;
    }


    /// <summary>
    /// Three start colours whose field names match those FindByPhysicsMaterial reads from the
    /// ground manager's config.
    /// </summary>
    [System.Serializable]
    public class GroundMaterialParticleConfig
    {
        public Color dustStartColor;
        public Color slipDustStartColor;
        public Color sandSpreadStartColor;
    }
}
