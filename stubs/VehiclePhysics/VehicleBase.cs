// Stand-in for Vehicle Physics Pro's VehicleBase, VehicleBehaviour and data bus: plain stand-in, the vehicle holds integer
// channels and calls the hooks of the VehicleBehaviours attached to it each step and frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VehiclePhysics
{
    // Data bus channels.
    public static class Channel
    {
        public const int Input = 0;
        public const int Vehicle = 1;
        public const int Settings = 2; // driving-aid settings (slot 1: driveline mode); not read by the drive model
        internal const int Count = 3;
        internal const int Slots = 16;
    }

    // Input channel slots. Pedals and steering are fixed point, 10000 per unit (steer -10000..10000, the rest 0..10000).
    public static class InputData
    {
        public const int Steering = 0;
        public const int Throttle = 1;
        public const int Brake = 2;
        public const int Handbrake = 3;
        public const int Clutch = 4;
        public const int Gear = 5;          // gear request: -1 reverse, 0 neutral, 1..n forward
        public const int AutomaticGear = 6; // selector 2 R, 3 N, 4 D, written by the input code; the drive model follows Gear
        public const int Key = 9;           // ignition: -1 off, 0 on, 1 start
        // Raw device values, same scale; the drive model takes the larger of Throttle/RawThrottle and Brake/RawBrake,
        // and RawSteer when Steering is 0.
        public const int RawThrottle = 10;
        public const int RawBrake = 11;
        public const int RawSteer = 12;
        public const int RawVerticalAxis = 13;
        public const int RawHorizontalAxis = 14;
    }

    // Vehicle channel slots, written by the drive model each step (scales as the game's readers use them).
    public static class VehicleData
    {
        public const int Speed = 0;          // forward speed, m/s * 1000 (negative backwards)
        public const int EngineRpm = 1;      // rpm * 1000
        public const int EngineRunning = 2;  // 1 running, 0 off
        public const int AutomaticGears = 3; // non-zero when the gearbox picks forward gears itself
        public const int EngineFiring = 4;   // 1 while the engine makes power, 0 while off or cut by the rev limiter
        public const int EngineLoad = 5;     // 0..1 * 1000
        public const int EngineTorque = 6;   // Nm * 1000
        public const int GearboxGear = 11;   // engaged gear: -1 reverse, 0 neutral, 1..n
        public const int GearboxShifting = 12;
    }

    public class DataBus
    {
        readonly int[][] m_Channels;

        public DataBus()
        {
            m_Channels = new int[Channel.Count][];
            for (int i = 0; i < m_Channels.Length; i++) m_Channels[i] = new int[Channel.Slots];
        }

        // The live array of the channel: writes go straight to the vehicle.
        public int[] Get(int channel) { return m_Channels[channel]; }
        public int Get(int channel, int slot) { return m_Channels[channel][slot]; }
    }

    public class GroundMaterial
    {
        public PhysicMaterial physicMaterial;
    }

    // The vehicles step before the other scripts, so what they publish on the data bus is this step's when the scripts
    // read it (the settings the game changed since the last step included).
    [UnityEngine.Hosting.RunsFirst]
    public abstract class VehicleBase : MonoBehaviour
    {
        public enum WheelPos { Left, Right }

        public class WheelState
        {
            public VPWheelCollider wheelCol;
            public bool grounded;
            public Vector2 wheelVelocity;   // (sideways, forward) m/s at the contact
            public Vector2 tireSlip;        // (sideways, forward) slip, m/s
            public float combinedTireSlip;
            public Vector2 tireForce;       // N
            public float weightRatio = 1f;  // load relative to an even share
            public GroundMaterial groundMaterial;
        }

        public bool paused;

        [NonSerialized] DataBus m_Data;
        [NonSerialized] WheelState[] m_Wheels = new WheelState[0];
        [NonSerialized] List<VehicleBehaviour> m_Behaviours = new List<VehicleBehaviour>();
        [NonSerialized] HashSet<VehicleBehaviour> m_Hooked = new HashSet<VehicleBehaviour>();
        [NonSerialized] Rigidbody m_Rigidbody;
        [NonSerialized] Transform m_Transform;
        [NonSerialized] bool m_Initialized, m_Enabled;

        public DataBus data { get { if (m_Data == null) m_Data = new DataBus(); return m_Data; } }
        public WheelState[] wheelState { get { return m_Wheels; } }
        public int wheelCount { get { return m_Wheels.Length; } }
        public Rigidbody cachedRigidbody { get { if (m_Rigidbody == null) m_Rigidbody = GetComponent<Rigidbody>(); return m_Rigidbody; } }
        public Transform cachedTransform { get { if (m_Transform == null) m_Transform = transform; return m_Transform; } }

        // The engine's or gearbox's live object (its settings are the vehicle's settings block); null for other types.
        public virtual object GetInternalObject(Type type) { return null; }

        public float GetWheelRadius(int index)
        {
            if (index >= 0 && index < m_Wheels.Length && m_Wheels[index].wheelCol != null) return m_Wheels[index].wheelCol.radius;
            return m_Wheels.Length > 0 && m_Wheels[0].wheelCol != null ? m_Wheels[0].wheelCol.radius : VPWheelCollider.DefaultRadius;
        }

        // Wheels are listed axle by axle, left then right.
        public int GetWheelIndex(int axle, WheelPos pos)
        {
            int index = axle * 2 + (pos == WheelPos.Right ? 1 : 0);
            return index < m_Wheels.Length ? index : -1;
        }

        protected abstract VPWheelCollider[] CollectWheels();
        protected abstract void Simulate(float dt);
        protected virtual void ResetState() { }

        void Awake()
        {
            // Runtime state is never shared with the object this one may have been cloned from.
            m_Data = new DataBus();
            m_Wheels = new WheelState[0];
            m_Behaviours = new List<VehicleBehaviour>();
            m_Hooked = new HashSet<VehicleBehaviour>();
            m_Rigidbody = null;
            m_Transform = null;
            m_Initialized = m_Enabled = false;
            ResetState();
        }

        void OnEnable()
        {
            if (!m_Initialized)
            {
                var wheels = new List<WheelState>();
                foreach (var w in CollectWheels())
                    if (w != null) wheels.Add(new WheelState { wheelCol = w });
                m_Wheels = wheels.ToArray();
                m_Initialized = true;
            }
            foreach (var b in GetComponentsInChildren<VehicleBehaviour>())
                if (b.isActiveAndEnabled && !m_Behaviours.Contains(b)) m_Behaviours.Add(b);
            m_Enabled = true;
            foreach (var b in m_Behaviours.ToArray()) Call(b, 0);
        }

        void OnDisable()
        {
            m_Enabled = false;
            foreach (var b in m_Behaviours.ToArray()) Call(b, 1);
        }

        void FixedUpdate()
        {
            if (!paused) Simulate(Time.fixedDeltaTime);
            foreach (var b in m_Behaviours.ToArray()) if (b != null && b.isActiveAndEnabled) Call(b, 2);
        }

        void Update()
        {
            foreach (var b in m_Behaviours.ToArray()) if (b != null && b.isActiveAndEnabled) Call(b, 3);
        }

        internal void Register(VehicleBehaviour b)
        {
            if (!m_Behaviours.Contains(b)) m_Behaviours.Add(b);
            if (m_Enabled) Call(b, 0);
        }

        internal void Unregister(VehicleBehaviour b)
        {
            m_Behaviours.Remove(b);
            Call(b, 1);
        }

        // One failing behaviour does not stop the others, as each is its own script in the engine.
        void Call(VehicleBehaviour b, int hook)
        {
            try
            {
                if (hook == 0) { if (m_Hooked.Add(b)) b.OnEnableVehicle(); }
                else if (hook == 1) { if (m_Hooked.Remove(b)) b.OnDisableVehicle(); }
                else if (hook == 2) b.FixedUpdateVehicle();
                else b.UpdateVehicle();
            }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }

    // A component of a vehicle (on its object or a child). The vehicle calls the hooks while both are enabled.
    public class VehicleBehaviour : MonoBehaviour
    {
        [NonSerialized] VehicleBase m_Vehicle;

        public VehicleBase vehicle
        {
            get
            {
                if (m_Vehicle == null || !m_Vehicle.transform.IsChildOrSelf(transform)) m_Vehicle = GetComponentInParent<VehicleBase>();
                return m_Vehicle;
            }
        }

        public virtual void OnEnableComponent() { }
        public virtual void OnDisableComponent() { }
        public virtual void OnEnableVehicle() { }
        public virtual void OnDisableVehicle() { }
        public virtual void FixedUpdateVehicle() { }
        public virtual void UpdateVehicle() { }

        void OnEnable()
        {
            OnEnableComponent();
            var v = vehicle;
            if (v != null) v.Register(this);
        }

        void OnDisable()
        {
            var v = vehicle;
            if (v != null) v.Unregister(this);
            OnDisableComponent();
        }
    }

    static class TransformExtensions
    {
        // True when child is root itself or below it.
        internal static bool IsChildOrSelf(this Transform root, Transform child)
        {
            for (var t = child; t != null; t = t.parent) if (t == root) return true;
            return false;
        }
    }
}
