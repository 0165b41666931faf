// Stand-in for UnityEngine's ParticleSystem: play state and the main/emission module settings the code writes.
namespace UnityEngine
{
    /// <summary>
    /// Nothing is emitted or simulated here. startColor and rateOverTime are a plain Color and a
    /// plain float, where Unity uses MinMaxGradient and MinMaxCurve.
    /// </summary>
    public class ParticleSystem : Component
    {
        bool m_Playing;
        /// <summary>
        /// The lifetime and speed multipliers start at 1 here, while a new Unity system starts both
        /// at 5.
        /// </summary>
        float m_StartSizeMultiplier = 1f, m_SimulationSpeed = 1f, m_StartLifetimeMultiplier = 1f, m_StartSpeedMultiplier = 1f, m_RateOverTime = 10f;
        Color m_StartColor = new Color(1f, 1f, 1f, 1f);

        public bool isPlaying { get { return m_Playing; } }
        public float playbackSpeed { get { return m_SimulationSpeed; } set { m_SimulationSpeed = value; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Like Unity, playing or stopping a system also plays or stops the systems under it.
        public void Play(bool withChildren = true) { Set(true, withChildren); }
        public void Stop(bool withChildren = true) { Set(false, withChildren); }

        void Set(bool playing, bool withChildren)
        {
            if (!withChildren) { m_Playing = playing; return; }
            foreach (var ps in GetComponentsInChildren<ParticleSystem>()) ps.m_Playing = playing;
        }

        // Module views write through to their system, as Unity's module structs do.
        public struct MainModule
        {
            readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public float startSizeMultiplier { get { return s.m_StartSizeMultiplier; } set { s.m_StartSizeMultiplier = value; } }
            public float simulationSpeed { get { return s.m_SimulationSpeed; } set { s.m_SimulationSpeed = value; } }
            public float startLifetimeMultiplier { get { return s.m_StartLifetimeMultiplier; } set { s.m_StartLifetimeMultiplier = value; } }
            public float startSpeedMultiplier { get { return s.m_StartSpeedMultiplier; } set { s.m_StartSpeedMultiplier = value; } }
            public Color startColor { get { return s.m_StartColor; } set { s.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem system) { s = system; }
            public float rateOverTime { get { return s.m_RateOverTime; } set { s.m_RateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return s.m_RateOverTime; } set { s.m_RateOverTime = value; } }
        }
    }
}
