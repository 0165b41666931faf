// Stand-in for UnityEngine.Time: simulated time; each frame advances by the host's frame step times timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoadTime;
        internal static float s_Delta, s_UnscaledDelta;
        internal static bool s_InFixedStep;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f, s_FixedDelta = 0.02f;

        // Inside FixedUpdate, time and deltaTime report the fixed step, as in Unity.
        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDelta : s_Delta; } }
        public static float unscaledTime { get { return (float)s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// Here this reports the simulated unscaled clock, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0 ? 0 : value; } }
        public static float fixedDeltaTime { get { return s_FixedDelta; } set { s_FixedDelta = value < 0.0001f ? 0.0001f : value; } }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_Delta = s_UnscaledDelta = 0;
            s_InFixedStep = false;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_FixedDelta = 0.02f;
        }
    }
}
