// Stand-in for Vehicle Physics Pro's VPVehicleController: plain stand-in, the settings blocks and a simple straight-line
// drive model (engine torque through the gears to speed and rpm, brakes, plain steering) instead of the physics engine.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VehiclePhysics
{
    [Serializable]
    public class VPAxle
    {
        public VPWheelCollider leftWheel;
        public VPWheelCollider rightWheel;
    }

    public class VPVehicleController : VehicleBase
    {
        const float Gravity = 9.81f;
        const float DrivenWeightShare = 0.6f;   // share of the weight on the driven (last) axle for traction
        const float RollingDecel = 0.15f;       // m/s^2
        const float AeroDecel = 0.0003f;        // m/s^2 per (m/s)^2
        const float MaxSteerAngle = 35f;        // degrees at full steer
        const float StarterTime = 0.6f;         // s holding the key at start before the engine runs

        public VPAxle[] axles = new VPAxle[0];

        public Differential.Settings differential = new Differential.Settings();
        public Differential.Settings centerDifferential = new Differential.Settings();
        public Differential.Settings interAxleDifferential = new Differential.Settings();
        public TorqueSplitter.Settings torqueSplitter = new TorqueSplitter.Settings();
        public Brakes.Settings brakes = new Brakes.Settings();
        public TireFriction tireFriction = new TireFriction();
        public Engine.Settings engine = new Engine.Settings();
        public Engine.ClutchSettings clutch = new Engine.ClutchSettings();
        public Gearbox.Settings gearbox = new Gearbox.Settings();
        public Retarder.Settings retarder = new Retarder.Settings();
        public SteeringAids.Settings steeringAids = new SteeringAids.Settings();
        public SpeedControl.Settings speedControl = new SpeedControl.Settings();
        public Brakes.AbsSettings antiLock = new Brakes.AbsSettings();
        public TractionControl.Settings tractionControl = new TractionControl.Settings();
        public StabilityControl.Settings stabilityControl = new StabilityControl.Settings();
        public AntiSpin.Settings antiSpin = new AntiSpin.Settings();

        static readonly GroundMaterial s_DefaultGround = new GroundMaterial();

        [NonSerialized] Engine m_Engine;
        [NonSerialized] Gearbox m_Gearbox;
        [NonSerialized] float m_Speed, m_Rpm, m_ShiftTimer, m_SinceShift, m_CutTimer, m_StartTimer;
        [NonSerialized] int m_Gear;
        [NonSerialized] bool m_Running = true, m_ClutchLocked;

        protected override void ResetState()
        {
            m_Engine = null;
            m_Gearbox = null;
            m_Speed = m_Rpm = m_ShiftTimer = m_SinceShift = m_CutTimer = m_StartTimer = 0f;
            m_Gear = 0;
            m_Running = true;
            m_ClutchLocked = false;
        }

        public override object GetInternalObject(Type type)
        {
            SyncBlocks();
            if (type == typeof(Engine)) return m_Engine;
            if (type == typeof(Gearbox)) return m_Gearbox;
            return null;
        }

        // The live engine and gearbox objects always work on the settings blocks currently assigned.
        void SyncBlocks()
        {
            if (engine == null) engine = new Engine.Settings();
            if (gearbox == null) gearbox = new Gearbox.Settings();
            if (m_Engine == null) m_Engine = new Engine();
            if (m_Gearbox == null) m_Gearbox = new Gearbox();
            m_Engine.settings = engine;
            m_Gearbox.settings = gearbox;
        }

        protected override VPWheelCollider[] CollectWheels()
        {
            if (axles == null || axles.Length == 0) return GetComponentsInChildren<VPWheelCollider>();
            var list = new List<VPWheelCollider>();
            foreach (var axle in axles)
            {
                if (axle == null) continue;
                list.Add(axle.leftWheel);
                list.Add(axle.rightWheel);
            }
            return list.ToArray();
        }

        protected override void Simulate(float dt)
        {
            if (dt <= 0f) return;
            SyncBlocks();
            int[] input = data.Get(Channel.Input), output = data.Get(Channel.Vehicle);
            float throttle = Mathf.Clamp01(Mathf.Max(input[InputData.Throttle], input[InputData.RawThrottle]) / 10000f);
            float brake = Mathf.Clamp01(Mathf.Max(input[InputData.Brake], input[InputData.RawBrake]) / 10000f);
            float handbrake = Mathf.Clamp01(input[InputData.Handbrake] / 10000f);
            float clutchPedal = Mathf.Clamp01(input[InputData.Clutch] / 10000f);
            int steerRaw = input[InputData.Steering] != 0 ? input[InputData.Steering] : input[InputData.RawSteer];
            float steer = Mathf.Clamp(steerRaw / 10000f, -1f, 1f);

            // Ignition key: -1 stops the engine, 1 held for StarterTime starts it.
            int key = input[InputData.Key];
            if (key < 0) { m_Running = false; m_StartTimer = 0f; }
            else if (key > 0 && !m_Running) { m_StartTimer += dt; if (m_StartTimer >= StarterTime) { m_Running = true; m_StartTimer = 0f; } }
            else m_StartTimer = 0f;

            Rigidbody rb = cachedRigidbody;
            Transform tr = cachedTransform;
            Vector3 forward = tr.forward;
            bool useBody = rb != null && !rb.isKinematic;
            float v = useBody ? Vector3.Dot(rb.velocity, forward) : rb == null ? m_Speed : 0f; // a kinematic body stands still
            float radius = Mathf.Max(GetWheelRadius(wheelCount > 2 ? 2 : 0), 0.05f);
            var e = engine;

            UpdateGearbox(input[InputData.Gear], throttle, v, radius, dt);

            // Engine: in gear it turns with the wheels; pulling away, the slipping clutch holds it at a launch rpm that
            // grows with throttle until the wheels catch up. During a gear change it eases to the new gear's rpm. In
            // neutral or with the clutch pedal down it revs freely on its inertia and friction.
            float ratio = Ratio(m_Gear);
            bool engaged = m_Gear != 0 && clutchPedal < 0.5f && ratio > 0f;
            bool coupled = engaged && m_ShiftTimer <= 0f;
            float wheelRpm = WheelRpm(v, m_Gear, radius), launchRpm = e.idleRpm + throttle * (e.peakRpm - e.idleRpm);
            if (!engaged || wheelRpm < e.idleRpm) m_ClutchLocked = false;
            else if (wheelRpm >= launchRpm) m_ClutchLocked = true;
            bool limited = speedControl != null && speedControl.speedLimiter && speedControl.speedLimit > 0f && Mathf.Abs(v) >= speedControl.speedLimit;
            if (m_CutTimer > 0f) m_CutTimer -= dt;
            bool firing = m_Running && m_CutTimer <= 0f;
            float load = firing && !limited ? throttle : 0f;
            if (!m_Running)
                m_Rpm = Mathf.MoveTowards(m_Rpm, m_StartTimer > 0f ? e.idleRpm * 0.3f : 0f, 3000f * dt);
            else if (coupled)
                m_Rpm = m_ClutchLocked ? Mathf.Max(wheelRpm, e.idleRpm) : Mathf.Max(wheelRpm, launchRpm);
            else if (engaged && m_ClutchLocked)
                m_Rpm = Mathf.Lerp(m_Rpm, wheelRpm, Mathf.Clamp01(dt / m_ShiftTimer));
            else
            {
                float net = load * (float)m_Engine.TorqueAt(m_Rpm) - m_Engine.FrictionAt(m_Rpm);
                m_Rpm = Mathf.Max(m_Rpm + net / Mathf.Max(e.inertia, 0.05f) * (30f / Mathf.PI) * dt, e.idleRpm);
            }
            m_Rpm = Mathf.Min(m_Rpm, Mathf.Max(e.maxRpm, e.idleRpm));
            if (firing && e.rpmLimiter && m_Rpm >= e.rpmLimiterMax)
            {
                m_CutTimer = Mathf.Max(e.rpmLimiterCutoffTime, dt);
                firing = false;
                load = 0f;
            }
            float torque = firing ? load * (float)m_Engine.TorqueAt(m_Rpm) : 0f;

            // Forces along the car, as accelerations: drive (traction-limited), then rolling, air, brakes and
            // handbrake, which slow the car down to a stop but never push it backwards.
            float mass = useBody ? Mathf.Max(rb.mass, 0.001f) : 1000f;
            float grip = tireFriction != null ? tireFriction.Grip : 1f;
            float finalDrive = differential != null ? differential.gearRatio : 1f;
            float driveRequest = coupled ? torque * ratio * finalDrive / radius * Mathf.Sign(m_Gear) : 0f;
            float traction = grip * Gravity * DrivenWeightShare * mass;
            float drive = Mathf.Clamp(driveRequest, -traction, traction);
            float slip = Mathf.Abs(driveRequest) > traction ? (Mathf.Abs(driveRequest) / traction - 1f) * Mathf.Sign(driveRequest) : 0f;
            float handbrakeTorque = brakes != null ? brakes.handbrakeTorque : 0f;
            float stopping = RollingDecel + AeroDecel * v * v + brake * grip * Gravity
                + Mathf.Min(handbrake * handbrakeTorque * 2f / radius / mass, grip * Gravity * 0.5f);
            float newSpeed = v + drive / mass * dt;
            newSpeed = newSpeed > 0f ? Mathf.Max(0f, newSpeed - stopping * dt) : Mathf.Min(0f, newSpeed + stopping * dt);

            // Plain steering: the heading turns with steer and speed over a fixed wheelbase.
            float yawRate = newSpeed * Mathf.Tan(steer * MaxSteerAngle * Mathf.Deg2Rad) / Wheelbase(forward);
            if (useBody)
            {
                // Only the car's forward speed is driven; sideways speed is taken by the tyres, vertical speed is
                // left to the body (gravity, ground); the car keeps level, turning only about the vertical.
                Vector3 vel = rb.velocity, right = tr.right;
                rb.velocity = vel + forward * (newSpeed - Vector3.Dot(vel, forward)) - right * Vector3.Dot(vel, right);
                rb.angularVelocity = new Vector3(0f, yawRate, 0f);
            }
            else if (rb == null)
            {
                tr.position += forward * newSpeed * dt;
                tr.rotation = Quaternion.AngleAxis(yawRate * Mathf.Rad2Deg * dt, Vector3.up) * tr.rotation;
            }
            m_Speed = newSpeed;

            UpdateWheels(newSpeed, slip, drive);

            output[VehicleData.Speed] = (int)(newSpeed * 1000f);
            output[VehicleData.EngineRpm] = (int)(m_Rpm * 1000f);
            output[VehicleData.EngineRunning] = m_Running ? 1 : 0;
            output[VehicleData.AutomaticGears] = gearbox.autoShift || gearbox.type == Gearbox.Type.Automatic ? 1 : 0;
            output[VehicleData.EngineFiring] = firing ? 1 : 0;
            output[VehicleData.EngineLoad] = (int)(load * 1000f);
            output[VehicleData.EngineTorque] = (int)(torque * 1000f);
            output[VehicleData.GearboxGear] = m_Gear;
            output[VehicleData.GearboxShifting] = m_ShiftTimer > 0f ? 1 : 0;
        }

        // Gear requested on the input channel; with autoShift (or an automatic gearbox) a forward request lets the
        // gearbox pick the forward gear by rpm. Every change takes manualShiftTime without drive.
        void UpdateGearbox(int requestSlot, float throttle, float v, float radius, float dt)
        {
            var g = gearbox;
            int count = g.forwardGearRatios != null ? g.forwardGearRatios.Length : 0;
            int request = Mathf.Clamp(requestSlot, -1, count);
            bool auto = (g.autoShift || g.type == Gearbox.Type.Automatic) && request > 0;
            m_SinceShift += dt;
            if (m_ShiftTimer > 0f) m_ShiftTimer -= dt;
            if (!auto) { if (request != m_Gear) Shift(request); return; }
            if (m_Gear < 1) { Shift(1); return; }
            if (m_ShiftTimer > 0f) return;
            float rpm = WheelRpm(v, m_Gear, radius);
            float up = m_Gear == 1 && g.autoShiftFirstGearRpm > 0f ? g.autoShiftFirstGearRpm : g.autoShiftUpRevs;
            if (up <= 0f) up = engine.rpmLimiterMax * 0.9f;
            if (m_Gear < count && throttle > 0.1f && rpm >= up && m_SinceShift >= g.autoShiftUpInterval)
                Shift(m_Gear + 1);
            else if (m_Gear > 1 && rpm <= g.autoShiftDownRevs && m_SinceShift >= g.autoShiftDownInterval && WheelRpm(v, m_Gear - 1, radius) < up)
                Shift(m_Gear - 1);
        }

        void Shift(int gear)
        {
            m_Gear = gear;
            m_ShiftTimer = Mathf.Max(gearbox.manualShiftTime, 0f);
            m_SinceShift = 0f;
        }

        float Ratio(int gear)
        {
            float[] r = gearbox.forwardGearRatios;
            if (gear == 0 || r == null || r.Length == 0) return 0f;
            return Mathf.Abs(r[Mathf.Clamp(gear > 0 ? gear - 1 : 0, 0, r.Length - 1)]);
        }

        // Engine rpm that the wheels turn in the given gear.
        float WheelRpm(float speed, int gear, float radius)
        {
            float finalDrive = differential != null ? differential.gearRatio : 1f;
            return Mathf.Abs(speed) / radius * (30f / Mathf.PI) * Ratio(gear) * finalDrive;
        }

        float Wheelbase(Vector3 forward)
        {
            int n = wheelCount;
            if (n >= 4 && wheelState[0].wheelCol != null && wheelState[n - 2].wheelCol != null)
            {
                float d = Mathf.Abs(Vector3.Dot(wheelState[0].wheelCol.transform.position - wheelState[n - 2].wheelCol.transform.position, forward));
                if (d > 0.5f) return d;
            }
            return 2.6f;
        }

        // Contact state of each wheel: ground below it within radius and suspension travel, speeds, and slip and
        // force on the driven (last) axle.
        void UpdateWheels(float speed, float slip, float drive)
        {
            int n = wheelCount;
            for (int i = 0; i < n; i++)
            {
                var ws = wheelState[i];
                var wc = ws.wheelCol;
                if (wc == null) continue;
                bool driven = i >= n - 2;
                RaycastHit hit;
                ws.grounded = Physics.Raycast(wc.transform.position, -cachedTransform.up, out hit, wc.radius + wc.suspensionDistance + 0.1f);
                wc.visualHit = hit;
                ws.groundMaterial = ws.grounded ? s_DefaultGround : null; // no ground material manager: the default ground
                ws.wheelVelocity = new Vector2(0f, speed);
                ws.tireSlip = new Vector2(0f, driven ? slip * 5f : 0f);
                ws.combinedTireSlip = Mathf.Abs(ws.tireSlip.y);
                ws.tireForce = new Vector2(0f, driven ? drive * 0.5f : 0f);
                ws.weightRatio = 1f;
                wc.angularVelocity = (speed + ws.tireSlip.y) / Mathf.Max(wc.radius, 0.05f);
            }
        }
    }
}
