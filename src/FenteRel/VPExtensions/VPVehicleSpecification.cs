/*
 * Adds engine, gearbox and speed readouts to a vehicle and works out top speeds, acceleration,
 * shift windows and peak torque from them. Start caches the engine, gearbox and differential
 * settings, and the properties read them or the vehicle's data channels. Refresh computes engine
 * specs in the background, and its callback builds the shift ranges, resets the auto-upshift rpm,
 * sets isInit and raises onRefreshCarSpecifications. UpdateVehicle does nothing until that first
 * refresh has finished. After that it tracks slope, limiter engagement and gear changes, and can
 * push the body with a throttle force. GetPeakTorqueBackground solves, on another thread, for the
 * peak torque that gives a target horsepower, using a new Engine filled from the current settings.
 */
using UnityEngine;
using System.Collections.Generic;
using VehiclePhysics;
using VehiclePhysics.InputSystem;
using System;
using DigitalRuby.Threading;
using EdyCommonTools;
using FenteRel.CSD.Utility;

namespace FenteRel.VPExtensions
{
    public class VPVehicleSpecification : VehiclePhysics.VehicleBehaviour
    {
        /// <summary>
        /// Raised by OnRefreshedEngineSpecs after specs and shift ranges are recomputed, and
        /// directly by FakeRefresh.
        /// </summary>
        public delegate void RefreshCarSpecifications();
        public event RefreshCarSpecifications onRefreshCarSpecifications;
        void RaiseOnRefreshSpecs()
        {
            if (onRefreshCarSpecifications != null)
            {
                onRefreshCarSpecifications();
            }
        }

        /// <summary>
        /// Receives the torque that CalculatePeakTorque solves for. It is delivered through the
        /// EZThread completion callback.
        /// </summary>
        public delegate void PeakTorqueCalculated(float peakTorque);
        public event PeakTorqueCalculated OnPeakTorqueCalculated;
        void RaiseOnPeakTorqueCalculated(float peakTorque)
        {
            if (OnPeakTorqueCalculated != null)
            {
                OnPeakTorqueCalculated(peakTorque);
            }
        }

        /// <summary>
        /// The shown GetGearShiftType overloads return Early, Good, Perfect or Late, never None.
        /// </summary>
        public enum GearShiftType
        {
            None,
            Early,
            Good,
            Perfect,
            Late
        }

        #region MEMBER VARIABLES
        /// <summary>
        /// The target horsepower read by CalculatePeakTorque. GetPeakTorqueBackground sets it
        /// before it starts the job.
        /// </summary>
        private float  m_HorsePower = 50;
        private float m_TurboRatio;

        /// <summary>
        /// Sine of the body's pitch as set by CalculateHill: 0 on level ground, positive nose-up, 1
        /// pointing straight up.
        /// </summary>
        private float m_Hill;

        /// <summary>
        /// UpdateVehicle returns early until OnRefreshedEngineSpecs sets this, so no per-frame work
        /// runs before the first Refresh completes.
        /// </summary>
        internal bool isInit = false;
        //Core Components
        private VehiclePhysics.Engine m_Engine;
        private VehiclePhysics.Gearbox m_Gearbox;
        private VehiclePhysics.Differential.Settings m_Differential;

        private VehiclePhysics.Engine.EngineSpecs m_EngineSpec;

        #region SHIFT RANGE
        /// <summary>
        /// One entry per forward gear, built by CalculateShiftRange. GetGearShiftType reads index
        /// gear-1, while UpdateVehicle reads index Gear+1 when autoShiftWithRange is on.
        /// </summary>
        public List<RangeInt> perfectShiftRange = new List<RangeInt>();
        public List<RangeInt> goodShiftRange = new List<RangeInt>();
        [Tooltip("Change Auto Shift Up With Shift Range")]
        public bool autoShiftWithRange = false;
        #endregion

        #region THROTTLE VIBE
        [SerializeField] private bool m_EnableThrottleEffect;
        [SerializeField] private Transform m_ThrottleEffectPoint;
        /// <summary>
        /// Edge state for MonitorRPMLimiter, so onRPMLimiter fires once per transition rather than
        /// every update.
        /// </summary>
        private bool m_EngineLimiterActive;
        /// <summary>
        /// Set by AddThrottleEffect: true above 500 rpm under the limiter, false below it.
        /// </summary>
        internal bool m_ThrottleShaking;

        #endregion

        #region Last Gear
        /// <summary>
        /// Starts at -1, so the first initialised update raises onGearChange unless the gearbox
        /// reports gear -1.
        /// </summary>
        private int m_LastGear = -1;
        public delegate void OnGearChange(int gear);
        public event OnGearChange onGearChange;

        public delegate void OnRPMLimiter(bool limiter);
        public event OnRPMLimiter onRPMLimiter;
        #endregion

        #endregion

        #region PROPERTIES
        public float MaxHorsePower { get { return m_EngineSpec.maxPowerInHp; } }
        public float MaxPowerInKw { get { return m_EngineSpec.maxPowerInKw; } }
        public float MaxPowerInRpm { get { return m_EngineSpec.maxPowerRpm; } }

        public float MaxTorqueInRpm { get { return m_EngineSpec.peakRpm; } }

        public float MaxTorqueAtPeak { get { return m_EngineSpec.maxTorqueAtPeak; } }

        public float PeakRPMTorque { get { return m_Engine.settings.peakRpmTorque; } }
        public float PeakRpm { get { return m_EngineSpec.peakRpm; } }
        public float GearShiftInterval { get { return m_Gearbox.settings.manualShiftTime; } set { m_Gearbox.settings.manualShiftTime = value; } }
        public float AutoShiftUpInterval { get { return m_Gearbox.settings.autoShiftUpInterval; } set { m_Gearbox.settings.autoShiftUpInterval = value; } }
        public float AutoShiftDownInterval { get { return m_Gearbox.settings.autoShiftDownInterval; } set { m_Gearbox.settings.autoShiftDownInterval = value; } }
        public float AutoShiftDownRPM { get { return m_Gearbox.settings.autoShiftDownRevs; } set { m_Gearbox.settings.autoShiftDownRevs = value; } }
        public float AutoShiftUpRPM { get { return m_Gearbox.settings.autoShiftUpRevs; } set { m_Gearbox.settings.autoShiftUpRevs = value; } }

        /// <summary>
        /// Scales the speed-control limit by 3.6, the m/s to km/h factor.
        /// </summary>
        public float MaxSpeed { get { return ((VPVehicleController)this.vehicle).speedControl.speedLimit * 3.6f; } }

        public bool SpeedLimiter { get { return ((VPVehicleController)this.vehicle).speedControl.speedLimiter; } set { ((VPVehicleController)this.vehicle).speedControl.speedLimiter = value; } }

        /// <summary>
        /// A constant; it does not depend on tire friction settings.
        /// </summary>
        public float CarGrip { get { return 100f; } }
        /// <summary>
        /// Core
        /// </summary>
        public float MaxRPM { get { return m_Engine.settings.maxRpm; } }
        public float IdleRPM { get { return m_Engine.settings.idleRpm; } }

        /// <summary>
        /// The EngineRpm channel is stored scaled by 1000, so dividing gives rpm. It returns 0 when
        /// no vehicle is attached.
        /// </summary>
        public float RPM
        {
            get
            {
                if (vehicle)
                {
                    return vehicle.data.Get(Channel.Vehicle, VehicleData.EngineRpm) / 1000f;
                }

                return 0f;
            }
        }

        /// <summary>
        /// Truncated to int, so a limiter of 6999.9 reads as 6999.
        /// </summary>
        public int LimiterRPM { get { return (int)m_Engine.settings.rpmLimiterMax; } }

        public float LimiterRPMCutoff { get { return m_Engine.settings.rpmLimiterCutoffTime; } set { m_Engine.settings.rpmLimiterCutoffTime = value; } }

        public float EngineInertia { get { return m_Engine.settings.inertia; } set { m_Engine.settings.inertia = value; } }
        /// <summary>
        /// Use as integers for consistent output
        /// Example: 35.5809 returns 36 (36)
        /// </summary>
        public int SpeedKPH { get { return Mathf.RoundToInt(vehicle.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.600f); } }

        /// <summary>
        /// The Speed channel holds m/s times 1000. For example, 25000 becomes 25 m/s, and times 3.6
        /// that is 90 km/h.
        /// </summary>
        public float SpeedKPHFloat { get { return vehicle.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 3.600f; } }

        /// <summary>
        /// Uses 2.237 as the m/s to mph factor and rounds, but returns a float. For example, 25 m/s
        /// becomes 55.925, which rounds to 56.
        /// </summary>
        public float SpeedMPH { get { return Mathf.RoundToInt(vehicle.data.Get(Channel.Vehicle, VehicleData.Speed) / 1000f * 2.237f); } }
        /// <summary>
        /// CurrentGear
        /// </summary>
        public int Gear { get { return vehicle.data.Get(Channel.Vehicle, VehicleData.GearboxGear); } }
        /// <summary>
        /// The gear requested on the input channel, which can differ from Gear, the gear the
        /// gearbox actually has.
        /// </summary>
        public int ManualGear { get { return vehicle.data.Get(Channel.Input, InputData.Gear); } }
        /// <summary>
        /// Gear Information
        /// </summary>
        public int TotalGears { get { return m_Gearbox.settings.forwardGearRatios.Length; } }
        public float[] ForwardGearRatios { get { return m_Gearbox.settings.forwardGearRatios; } set { m_Gearbox.settings.forwardGearRatios = value; } }

        public float EngineTorque { get { return vehicle.data.Get(Channel.Vehicle, VehicleData.EngineTorque) / 1000f; } }

        public float EngineLoad { get { return vehicle.data.Get(Channel.Vehicle, VehicleData.EngineLoad) / 1000f; } }

        /// <summary>
        /// Same as EngineLoad, except that a load of exactly 0 while throttle is exactly 1 is
        /// reported as full load.
        /// </summary>
        public float EngineLoadRaw
        {
            get
            {
                float load = vehicle.data.Get(Channel.Vehicle, VehicleData.EngineLoad) / 1000f;

                if (load == 0f && Throttle == 1.0f)
                {
                    return 1f;
                }

                return load;
            }
        }

        /// <summary>
        /// Reads an EngineFiring value of 0 as the limiter cutting the engine. MonitorRPMLimiter
        /// relies on this.
        /// </summary>
        public bool EngineLimiter { get { return vehicle.data.Get(Channel.Vehicle, VehicleData.EngineFiring) == 0; } }


        public float HandbrakeTorque { get { return ((VPVehicleController)this.vehicle).brakes.handbrakeTorque; } set { ((VPVehicleController)vehicle).brakes.handbrakeTorque = value; } }

        public bool AutoShift { get { return ((VPVehicleController)this.vehicle).gearbox.autoShift; } set { ((VPVehicleController)vehicle).gearbox.autoShift = value; } }

        /// <summary>
        /// Neutral is "N", forward gears are their number, -1 is "R" and lower reverse gears carry
        /// their magnitude: -2 gives "R2".
        /// </summary>
        public string GearString
        {
            get
            {
                if (Gear == 0) return "N";
                if (Gear > 0) return Gear.ToString();
                if (Gear == -1) return "R";
                return "R" + (-Gear).ToString();
            }
        }
        /// <summary>
        /// Input
        /// </summary>
        public float Throttle { get { return vehicle.data.Get(Channel.Input, InputData.Throttle) / 10000f; } }


        public float TurboRatio { get { return m_TurboRatio; } set { m_TurboRatio = value; } }

        public float AutoShiftFirstGearRPM { get { return m_Gearbox.settings.autoShiftFirstGearRpm; } set { m_Gearbox.settings.autoShiftFirstGearRpm = value; } }

        public float FinalDriveRatio { get { return m_Differential.gearRatio; } set { m_Differential.gearRatio = value; } }

        public float Mass { get { return vehicle.cachedRigidbody.mass; } }

        public float Force
        {
            get
            {
                // 375 converts hp to lb-ft/s when divided by mph; Force is in pounds using first
                // gear's top speed, which comes in km/h and is turned into mph.
                float horsepowerTTToUs = 375f;

                float upperGearTopSpeedMPH = GetTopSpeedOfGear(0) / 1.609344f;

                // For example, 100 hp with a first-gear top speed of 80.47 km/h (50 mph) gives 375
                // × 2 = 750.
                return horsepowerTTToUs * (MaxHorsePower / upperGearTopSpeedMPH);
            }
        }
        /// <summary>
        /// Divides Force by mass converted from kg to lb (×2.20462), then by 0.3048. For example,
        /// 750 with 1000 kg gives 750 / 2204.62 ≈ 0.340, and dividing that by 0.3048 gives ≈ 1.116.
        /// </summary>
        public float Acceleration
        {
            get
            {
                return (this.Force / (this.vehicle.cachedRigidbody.mass * 2.20462f)) / 0.3048f;
            }
        }

        /// <summary>
        /// Limiter rpm divided by (gear ratio × final drive × 60) gives wheel revolutions per
        /// second. Times the circumference of wheel 2 that is m/s, and times 3.6 it is km/h,
        /// rounded up. For example, 7000 rpm, 0.8 × 3.5 = 2.8 and a 0.3 m radius give 41.67 rev/s ×
        /// 1.885 m ≈ 78.5 m/s ≈ 282.7, returned as 283.
        /// </summary>
        public float TopSpeed
        {
            get
            {
                float topGear = GetGearRatio(TotalGears - 1);    // The last gear is assumed to be the longest
                float transmissionRatio = topGear * FinalDriveRatio;

                float circ = vehicle.GetWheelRadius(2) * 2f * Mathf.PI;

                float wheelRPM = m_Engine.settings.rpmLimiterMax / (transmissionRatio * 60f);

                float speedKPH = wheelRPM * circ * 3.6f;

                return Mathf.CeilToInt(speedKPH);
            }
        }

        public float Hill { get { return m_Hill; } }

        /// <summary>
        /// True as soon as any wheel is grounded; false when no wheel is, or when there are no
        /// wheels.
        /// </summary>
        public bool VehicleGrounded { get { for (int i = 0; i < vehicle.wheelState.Length; ++i) if (vehicle.wheelState[i].grounded) return true; return false; } }

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Properties that read m_Engine, m_Gearbox or m_Differential rely on this having run.
        /// </summary>
        private void Start()
        {
            m_Engine = (Engine)vehicle.GetInternalObject(typeof(Engine));
            m_Gearbox = (Gearbox)vehicle.GetInternalObject(typeof(Gearbox));
            m_Differential = GetComponent<VPVehicleController>().differential;
        }

        /// <summary>
        /// Hill and limiter tracking run before gear-change handling, and the throttle force comes
        /// last.
        /// </summary>
        public override void UpdateVehicle()
        {
            if (!isInit)
                return;

            CalculateHill();
            MonitorRPMLimiter();

            if (Gear != m_LastGear)
            {
                if (autoShiftWithRange)
                {
                    // The bound keeps Gear+1 a valid index. The new auto-upshift rpm is the
                    // midpoint of that range's MinValue and MaxValue, so a range of 6800 to 7000
                    // gives 6900.
                    if (Gear >= 0 && Gear < perfectShiftRange.Count - 1)
                    {
                        float mid = Mathf.Lerp(perfectShiftRange[Gear + 1].MinValue, perfectShiftRange[Gear + 1].MaxValue, 0.5f);
                        AutoShiftUpRPM = mid;
                    }
                }


                if (onGearChange != null)
                {
                    onGearChange(Gear);
                }
                // Updated only after listeners run, so onGearChange fires once per change.
                m_LastGear = Gear;
            }

            if (m_EnableThrottleEffect)
            {
                AddThrottleEffect();
            }
        }

        /// <summary>
        /// Get Estimation of Wheel Top Speed KPH
        /// </summary>
        public float GetTopSpeedOfGear(int gear)
        {
            float topGear = GetGearRatio(gear);
            float transmissionRatio = topGear * FinalDriveRatio;

            float circ = vehicle.GetWheelRadius(2) * 2f * Mathf.PI;

            float wheelRPM = m_Engine.settings.rpmLimiterMax / (transmissionRatio * 60f);

            float speedKPH = wheelRPM * circ * 3.6f;

            return Mathf.CeilToInt(speedKPH);
        }

        /// <summary>
        /// Same calculation as GetTopSpeedOfGear, with the given ratio in place of a gearbox ratio;
        /// the final drive is still applied.
        /// </summary>
        public float GetTopSpeedOfSprocketRatio(float sprocketRatio)
        {
            float transmissionRatio = sprocketRatio * FinalDriveRatio;

            float circ = vehicle.GetWheelRadius(2) * 2f * Mathf.PI;

            float wheelRPM = m_Engine.settings.rpmLimiterMax / (transmissionRatio * 60f);

            float speedKPH = wheelRPM * circ * 3.6f;

            return Mathf.CeilToInt(speedKPH);
        }

        /// <summary>
        /// Equivalent to GetTopSpeedOfGear(0).
        /// </summary>
        public float GetTopSpeedAtFirstGear()
        {
            float topGear = GetGearRatio(0);
            float transmissionRatio = topGear * FinalDriveRatio;

            float circ = vehicle.GetWheelRadius(2) * 2f * Mathf.PI;

            float wheelRPM = m_Engine.settings.rpmLimiterMax / (transmissionRatio * 60f);

            float speedKPH = wheelRPM * circ * 3.6f;

            return Mathf.CeilToInt(speedKPH);
        }

        /// <summary>
        /// Takes rpm, ratio and radius from the caller; only the final drive comes from this
        /// vehicle. With maxRPM 7000, ratio 0.8 and radius 0.3 it gives the same 283 as the
        /// TopSpeed example.
        /// </summary>
        public float GetTopSpeedAtRPM(float maxRPM, float sprocketRatio, float wheelRadius)
        {
            float transmissionRatio = sprocketRatio * FinalDriveRatio;

            float circ = wheelRadius * 2f * Mathf.PI;

            float wheelRPM = maxRPM / (transmissionRatio * 60f);

            float speedKPH = wheelRPM * circ * 3.6f;

            return Mathf.CeilToInt(speedKPH);
        }

        /// <summary>
        /// speed is a top speed in km/h, as the GetTopSpeed methods give it; the 375 formula takes
        /// it in mph.
        /// </summary>
        public float GetAccelerationAt(float hp, float speed)
        {
            float horsepowerTtToUs = 375f;

            // For example, 100 hp at 80.47 km/h gives 375 × 100 / 50 = 750, after which the same
            // mass scaling as Acceleration follows.
            float force = horsepowerTtToUs * (hp / (speed / 1.609344f));

            return (force / (vehicle.cachedRigidbody.mass * 2.20462f)) / 0.3048f;
        }

        public float GetGearRatio(int gear)
        {
            // No bounds check: an index outside the ratio array throws IndexOutOfRangeException.
            return m_Gearbox.settings.forwardGearRatios[gear];
        }

        /// <summary>
        /// Averages the longitudinal (y) tire slip over all wheels. With zero wheels this is 0/0,
        /// which gives NaN.
        /// </summary>
        public float GetAverageForwardSlip()
        {
            float slip = 0f;

            for (int i = 0; i < vehicle.wheelCount; ++i)
            {
                slip += vehicle.wheelState[i].tireSlip.y;
            }

            return slip / vehicle.wheelCount;
        }

        public void Refresh()
        {
            // RefreshEngineSpec runs in the background, and OnRefreshedEngineSpecs receives its
            // result.
            EZThread.ExecuteInBackground(RefreshEngineSpec, OnRefreshedEngineSpecs);
        }

        public void FakeRefresh()
        {
            // Raises the refresh event without recomputing specs, shift ranges or isInit.
            RaiseOnRefreshSpecs();
        }

        public void GetPeakTorqueBackground(float horsePower)
        {
            // Stored before the job starts, because CalculatePeakTorque reads the field rather
            // than taking an argument.
            m_HorsePower = horsePower;
            EZThread.ExecuteInBackground(CalculatePeakTorque, OnCalculatedPeakTorque);
        }

        public GearShiftType GetGearShiftType(float rpm, int gear)
        {
            // gear is 1-based here, and the ranges are indexed from 0. Perfect is tested before
            // Good, and Late only above Good's max; anything else stays Early. With first-gear
            // ranges of 3800–4200 (perfect) and 3700–4300 (good), 4000 is Perfect, 4250 Good, 4400
            // Late and 3000 Early.
            gear--;

            GearShiftType type = GearShiftType.Early;
            if (perfectShiftRange[gear].InRange((int)rpm))
            {
                type = GearShiftType.Perfect;
            }
            else if (goodShiftRange[gear].InRange((int)rpm))
            {
                type = GearShiftType.Good;
            }
            else if (rpm > goodShiftRange[gear].MaxValue)
            {
                type = GearShiftType.Late;
            }

            return type;
        }

        /// <summary>
        /// Same classification as the overload above, using the current RPM instead of a passed
        /// value.
        /// </summary>
        public GearShiftType GetGearShiftType(int gear)
        {
            gear--;

            GearShiftType type = GearShiftType.Early;
            float rpm = RPM;
            if (perfectShiftRange[gear].InRange((int)rpm))
            {
                type = GearShiftType.Perfect;
            }
            else if (goodShiftRange[gear].InRange((int)rpm))
            {
                type = GearShiftType.Good;
            }
            else if (rpm > goodShiftRange[gear].MaxValue)
            {
                type = GearShiftType.Late;
            }

            return type;
        }

        /// <summary>
        /// Needs engine specs and the gearbox, so it is called after a refresh. Entry 0 is a window
        /// around the torque peak: ±200 for perfect, ±300 for good. Each later entry ends at the
        /// limiter, and the window widens for lower gears. With 5 gears and a 7000 limiter, entry 1
        /// is 6600–7000 perfect and 6400–7000 good, while entry 4 is 6900–7000 and 6850–7000.
        /// </summary>
        public void CalculateShiftRange()
        {
            this.perfectShiftRange.Clear();
            this.goodShiftRange.Clear();

            this.perfectShiftRange.Add(new RangeInt((int)MaxTorqueInRpm - 200, (int)MaxTorqueInRpm + 200));
            this.goodShiftRange.Add(new RangeInt((int)MaxTorqueInRpm - 300, (int)MaxTorqueInRpm + 300));

            for (int i = 1; i < TotalGears; i++)
            {
                this.perfectShiftRange.Add(new RangeInt(LimiterRPM - (100 * (TotalGears - i)), LimiterRPM));
                this.goodShiftRange.Add(new RangeInt(LimiterRPM - (150 * (TotalGears - i)), LimiterRPM));
            }
        }

        public void ToggleThrottleEffect(bool state)
        {
            if (state)
            {
                // Applies the throttle force at the first VPAeroWheele found in the children;
                // disabling clears the point.
                m_ThrottleEffectPoint = GetComponentInChildren<VPAeroWheele>().transform;
            }
            else
            {
                m_ThrottleEffectPoint = null;
            }

            m_EnableThrottleEffect = state;
        }

        /// <summary>
        /// Tire Friction Model Optimization
        /// </summary>
        public void SetTestDriveTireFriction()
        {
            // Switches to the Pacejka model with fixed A–E coefficients.
            var tireFriction = (this.vehicle as VPVehicleController).tireFriction;

            tireFriction.model = TireFriction.Model.Pacejka;

            tireFriction.settings.A = 0.95f;
            tireFriction.settings.B = 0.8f;
            tireFriction.settings.C = 1.5f;
            tireFriction.settings.D = 1.2f;
            tireFriction.settings.E = -2f;
        }

        public void SetFreeRoamTireFriction()
        {
            // Switches to the Smooth model with fixed adherent, peak and limit points.
            var tireFriction = (this.vehicle as VPVehicleController).tireFriction;

            tireFriction.model = TireFriction.Model.Smooth;

            tireFriction.settings.adherent = new Vector2(0.22f, 1.09f);

            tireFriction.settings.peak = new Vector2(1.5f, 1.64f); ;

            tireFriction.settings.limit = new Vector2(4f, 1.11f);
        }

        public void SetClimbingChallangeTireFriction()
        {
            // Sets exactly the same model and values as SetFreeRoamTireFriction.
            var tireFriction = (this.vehicle as VPVehicleController).tireFriction;

            tireFriction.model = TireFriction.Model.Smooth;

            tireFriction.settings.adherent = new Vector2(0.22f, 1.09f);

            tireFriction.settings.peak = new Vector2(1.5f, 1.64f); ;

            tireFriction.settings.limit = new Vector2(4f, 1.11f);
        }

        /// <summary>
        /// To remove gear shift bumps
        /// </summary>
        public void SetPerfectFirstGearRpm()
        {
            // Uses the torque-peak rpm from the refreshed specs; before a refresh it is the spec's
            // default value.
            this.AutoShiftFirstGearRPM = MaxTorqueInRpm;
        }

        /// <summary>
        /// Copies only the listed settings fields. Any other setting keeps whatever the target
        /// Engine already holds.
        /// </summary>
        private void DeepCopyEngine(ref Engine engineCopy)
        {
            engineCopy.settings.idleRpm = this.m_Engine.settings.idleRpm;
            engineCopy.settings.peakRpm = this.m_Engine.settings.peakRpm;
            engineCopy.settings.maxRpm = this.m_Engine.settings.maxRpm;

            engineCopy.settings.idleRpmTorque = this.m_Engine.settings.idleRpmTorque;
            engineCopy.settings.peakRpmTorque = this.m_Engine.settings.peakRpmTorque;

            engineCopy.settings.idleRpmCurveBias = this.m_Engine.settings.idleRpmCurveBias;
            engineCopy.settings.peakRpmCurveBias = this.m_Engine.settings.peakRpmCurveBias;

            engineCopy.settings.inertia = this.m_Engine.settings.inertia;

            engineCopy.settings.frictionTorque = this.m_Engine.settings.frictionTorque;
            engineCopy.settings.rotationalFriction = this.m_Engine.settings.rotationalFriction;
            engineCopy.settings.viscousFriction = this.m_Engine.settings.viscousFriction;

            engineCopy.settings.rpmLimiter = this.m_Engine.settings.rpmLimiter;
            engineCopy.settings.rpmLimiterMax = this.m_Engine.settings.rpmLimiterMax;
            engineCopy.settings.rpmLimiterCutoffTime = this.m_Engine.settings.rpmLimiterCutoffTime;


            engineCopy.settings.idleControl = this.m_Engine.settings.idleControl;
            engineCopy.settings.maxIdleThrottle = this.m_Engine.settings.maxIdleThrottle;


            engineCopy.settings.canStall = this.m_Engine.settings.canStall;
            engineCopy.settings.stallBias = this.m_Engine.settings.stallBias;
            engineCopy.settings.stalledFrictionTorque = this.m_Engine.settings.stalledFrictionTorque;
            engineCopy.settings.starterMotorBias = this.m_Engine.settings.starterMotorBias;
            engineCopy.settings.maxFuelPerRev = this.m_Engine.settings.maxFuelPerRev;
        }

        #region BACKGROUND THREAD

        private object CalculatePeakTorque()
        {
            Engine.EngineSpecs engineSpec = new VehiclePhysics.Engine.EngineSpecs();
            Engine engine = new Engine();

            DeepCopyEngine(ref engine);

            var lastRating = m_HorsePower;

            // Seeds the solve from 63025 × hp / rpm, which is torque in lb-in, divided by 8.850746
            // lb-in per N·m. For example, 200 hp at 6000 rpm gives 2100.8 lb-in ≈ 237.4 N·m.
            float peakTorque = 63025f * lastRating / engine.settings.peakRpm / 8.850746f;

            engine.settings.peakRpmTorque = peakTorque;

            engine.GetEngineSpecifications(ref engineSpec);

            // Scales torque by target/actual hp. If the seed yields 180 hp, 237.4 becomes 263.8.
            engine.settings.peakRpmTorque = lastRating * engine.settings.peakRpmTorque / engineSpec.maxPowerInHp;

            engine.GetEngineSpecifications(ref engineSpec);


            // Repeats the same scaling until computed power is within 0.001 hp of the target.
            while (Mathf.Abs(engineSpec.maxPowerInHp - lastRating) > 0.001f)
            {
                engine.settings.peakRpmTorque = lastRating * engine.settings.peakRpmTorque / engineSpec.maxPowerInHp;

                engine.GetEngineSpecifications(ref engineSpec);
            }

            return engine.settings.peakRpmTorque;
        }

        void OnCalculatedPeakTorque(object result)
        {
            // Unboxes the float returned by CalculatePeakTorque.
            RaiseOnPeakTorqueCalculated((float)result);
        }
        #endregion

        #region COROUTINE
        private object RefreshEngineSpec()
        {
            // Fills m_EngineSpec from the live engine; the true returned below is not read by the
            // callback.
            m_Engine.GetEngineSpecifications(ref m_EngineSpec);

            return true;
        }

        private void OnRefreshedEngineSpecs(object result)
        {
            CalculateShiftRange();

            // Overwrites any earlier upshift rpm with 500 under the limiter, after the ranges are
            // built.
            AutoShiftUpRPM = LimiterRPM - 500;

            if (isInit == false)
            {
                isInit = true;
            }

            // Raised last, so listeners see the new ranges, upshift rpm and isInit.
            RaiseOnRefreshSpecs();
        }

        #endregion

        private void AddThrottleEffect()
        {

            // Neither branch runs when RPM is exactly 500 under the limiter.
            if (RPM < LimiterRPM - 500 && m_ThrottleShaking)
            {
                m_ThrottleShaking = false;
            }
            else if (RPM > LimiterRPM - 500 && m_ThrottleShaking == false)
            {
                m_ThrottleShaking = true;
            }

            // Applied every update whether or not the flag is set: upward force (mass + 75) ×
            // EngineLoad at the effect point. For example, 1200 kg at load 0.5 gives 637.5. The
            // point must be set, either serialized or through ToggleThrottleEffect.
            this.vehicle.cachedRigidbody.AddForceAtPosition(Vector3.up * ((vehicle.cachedRigidbody.mass + 75f) * EngineLoad), m_ThrottleEffectPoint.position);
        }

        void CalculateHill()
        {
            m_Hill = Vector3.Dot(vehicle.cachedTransform.forward, Vector3.up);
        }

        void MonitorRPMLimiter()
        {
            // Turns on only when the limiter cuts and throttle is above 0.99, and off only when
            // throttle drops below 0.99. The limiter ending while throttle stays held does not
            // clear it.
            if (!m_EngineLimiterActive && EngineLimiter && Throttle > 0.99f)
            {
                m_EngineLimiterActive = true;

                if (onRPMLimiter != null)
                {
                    onRPMLimiter(m_EngineLimiterActive);
                }
            }
            else if (m_EngineLimiterActive && Throttle < 0.99f)
            {
                m_EngineLimiterActive = false;

                if (onRPMLimiter != null)
                {
                    onRPMLimiter(m_EngineLimiterActive);
                }
            }
        }

        #endregion
    }
}
