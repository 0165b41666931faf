// Stand-in for EdyCommonTools' InterpolatedFloat: a value sampled each physics step and blended between the last two samples.
using UnityEngine;

namespace EdyCommonTools
{
    public class InterpolatedFloat
    {
        static float s_LastSampleTime;
        float m_Previous, m_Current;

        public InterpolatedFloat(float value) { m_Previous = m_Current = value; }

        public void Set(float value)
        {
            m_Previous = m_Current;
            m_Current = value;
            s_LastSampleTime = Time.time;
        }

        public float Get() { return m_Current; }

        public float GetInterpolated(float frameRatio) { return Mathf.Lerp(m_Previous, m_Current, frameRatio); }

        /// <summary>How far the frame is past the last physics sample, as a fraction (0..1) of the fixed step.</summary>
        public static float GetFrameRatio()
        {
            return Time.fixedDeltaTime > 0f ? Mathf.Clamp01((Time.time - s_LastSampleTime) / Time.fixedDeltaTime) : 1f;
        }
    }
}
