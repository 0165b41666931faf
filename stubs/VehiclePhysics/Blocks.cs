// Stand-in for Vehicle Physics Pro's vehicle blocks (Engine, Gearbox, Differential, Brakes, TireFriction... and their
// settings): plain stand-in, the settings the game sets plus the engine's torque curve and specifications.
using System;
using UnityEngine;

namespace VehiclePhysics
{
    public class Engine
    {
        [Serializable]
        public class Settings
        {
            public float idleRpm = 800f;
            public float peakRpm = 4500f;
            public float maxRpm = 7000f;
            public float idleRpmTorque = 150f;   // Nm
            public float peakRpmTorque = 350f;   // Nm, the curve's highest torque
            public float idleRpmCurveBias = 0.5f; // 0 straight rise from idle to peak, towards 1 a quicker rise
            public float peakRpmCurveBias = 0.5f; // 0 straight fall from peak to zero at maxRpm, towards 1 a later fall
            public float inertia = 0.3f;         // kg m^2
            public float frictionTorque = 15f;   // Nm
            public float rotationalFriction = 0.02f; // Nm per rad/s
            public float viscousFriction = 0.00005f; // Nm per (rad/s)^2
            public bool rpmLimiter = true;
            public float rpmLimiterMax = 6800f;
            public float rpmLimiterCutoffTime = 0.1f; // s without power each time the limiter is hit
            public bool idleControl = true;
            public float maxIdleThrottle = 0.2f;
            public bool canStall;
            public float stallBias = 0.3f;
            public float stalledFrictionTorque = 40f;
            public float starterMotorBias = 0.5f;
            public float maxFuelPerRev = 0.1f;
        }

        [Serializable]
        public class ClutchSettings { }

        public struct EngineSpecs
        {
            public float maxPowerInKw;
            public float maxPowerInHp;
            public float maxPowerRpm;
            public float peakRpm;          // rpm of the highest torque
            public float maxTorqueAtPeak;  // Nm
        }

        public Settings settings = new Settings();

        // Torque curve (Nm at full throttle): idleRpmTorque at and below idle, rising to peakRpmTorque at peakRpm as
        // 1-(1-x)^n, then falling to zero at maxRpm as 1-x^m; n and m grow with the two curve biases.
        internal double TorqueAt(double rpm)
        {
            var s = settings;
            double idle = Math.Max(s.idleRpm, 1.0), peak = Math.Max(s.peakRpm, idle + 1.0), max = Math.Max(s.maxRpm, peak + 1.0);
            if (rpm <= idle) return s.idleRpmTorque;
            if (rpm <= peak)
            {
                double x = (rpm - idle) / (peak - idle);
                return s.idleRpmTorque + (s.peakRpmTorque - s.idleRpmTorque) * (1.0 - Math.Pow(1.0 - x, Exponent(s.idleRpmCurveBias)));
            }
            if (rpm >= max) return 0.0;
            return s.peakRpmTorque * (1.0 - Math.Pow((rpm - peak) / (max - peak), Exponent(s.peakRpmCurveBias)));
        }

        static double Exponent(float bias) { return 1.0 / (1.0 - Mathf.Clamp(bias, 0f, 0.9f)); }

        // Internal friction at the crank, Nm.
        internal float FrictionAt(float rpm)
        {
            float w = rpm * Mathf.PI / 30f;
            return settings.frictionTorque + settings.rotationalFriction * w + settings.viscousFriction * w * w;
        }

        // Peak torque and peak power found on the curve between idle and the rev limit (or maxRpm without limiter).
        public void GetEngineSpecifications(ref EngineSpecs specs)
        {
            var s = settings;
            double idle = Math.Max(s.idleRpm, 1.0), top = Math.Max(s.maxRpm, idle);
            if (s.rpmLimiter && s.rpmLimiterMax > idle) top = Math.Min(top, s.rpmLimiterMax);
            double maxPower = 0, maxPowerRpm = idle, maxTorque = double.MinValue, maxTorqueRpm = idle;
            const int Steps = 400;
            for (int i = 0; i <= Steps; i++)
            {
                double rpm = idle + (top - idle) * i / Steps, torque = TorqueAt(rpm), power = torque * rpm * Math.PI / 30.0;
                if (power > maxPower) { maxPower = power; maxPowerRpm = rpm; }
                if (torque > maxTorque) { maxTorque = torque; maxTorqueRpm = rpm; }
            }
            specs.maxPowerInKw = (float)(maxPower / 1000.0);
            specs.maxPowerInHp = (float)(maxPower / 745.7);
            specs.maxPowerRpm = (float)maxPowerRpm;
            specs.peakRpm = (float)maxTorqueRpm;
            specs.maxTorqueAtPeak = (float)maxTorque;
        }
    }

    public class Gearbox
    {
        public enum Type { Manual, Automatic }

        [Serializable]
        public class Settings
        {
            public Type type = Type.Manual;
            public bool autoShift = true;             // forward gears are picked by rpm (as with type Automatic)
            public float[] forwardGearRatios = { 3.6f, 2.2f, 1.5f, 1.15f, 0.9f }; // reverse uses the first ratio
            public float manualShiftTime = 0.25f;     // s without drive on every gear change
            public float autoShiftUpRevs = 6000f;
            public float autoShiftDownRevs = 2500f;
            public float autoShiftFirstGearRpm;       // up-shift rpm out of first gear; 0 uses autoShiftUpRevs
            public float autoShiftUpInterval = 0.5f;  // s since the last shift before an up-shift
            public float autoShiftDownInterval = 1f;
        }

        public Settings settings = new Settings();
    }

    public static class Differential
    {
        [Serializable]
        public class Settings
        {
            public float gearRatio = 3.6f; // final drive
        }
    }

    public static class TorqueSplitter
    {
        [Serializable] public class Settings { }
    }

    public static class Brakes
    {
        [Serializable]
        public class Settings
        {
            public float handbrakeTorque = 2000f; // Nm per rear wheel
        }

        [Serializable] public class AbsSettings { }
    }

    [Serializable]
    public class TireFriction
    {
        public enum Model { Smooth, Pacejka }

        [Serializable]
        public class Settings
        {
            // Smooth model: (slip, friction) points; the drive model takes peak.y as the grip.
            public Vector2 adherent = new Vector2(0.2f, 1f);
            public Vector2 peak = new Vector2(1.5f, 1.1f);
            public Vector2 limit = new Vector2(4f, 1f);
            // Pacejka model coefficients; the drive model takes D as the grip.
            public float A = 1f, B = 1.5f, C = 1.6f, D = 1.1f, E = 0f;
        }

        public Model model = Model.Smooth;
        public Settings settings = new Settings();

        internal float Grip
        {
            get
            {
                if (settings == null) return 1f;
                return Mathf.Clamp(model == Model.Pacejka ? settings.D : settings.peak.y, 0.2f, 3f);
            }
        }
    }

    public static class Retarder
    {
        [Serializable] public class Settings { }
    }

    public static class SteeringAids
    {
        [Serializable] public class Settings { }
    }

    public static class SpeedControl
    {
        [Serializable]
        public class Settings
        {
            public bool speedLimiter;
            public float speedLimit = 70f; // m/s
        }
    }

    public static class TractionControl
    {
        [Serializable] public class Settings { }
    }

    public static class StabilityControl
    {
        [Serializable] public class Settings { }
    }

    public static class AntiSpin
    {
        [Serializable] public class Settings { }
    }
}
