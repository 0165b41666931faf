// Stand-in for Cinemachine's pipeline components, noise profiles and dolly paths: settings holders the virtual camera reads.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineComponentBase : MonoBehaviour { }

    /// <summary>Places the camera at Follow + Follow.rotation * m_FollowOffset.</summary>
    public class CinemachineTransposer : CinemachineComponentBase
    {
        public Vector3 m_FollowOffset = new Vector3(0f, 0f, -10f);
    }

    /// <summary>Aims the camera at LookAt, shifted by m_TrackedObjectOffset.</summary>
    public class CinemachineComposer : CinemachineComponentBase
    {
        public Vector3 m_TrackedObjectOffset;
    }

    /// <summary>A noise profile asset (holder).</summary>
    public class NoiseSettings : ScriptableObject { }

    /// <summary>Camera shake settings (holder: the stand-in camera does not shake).</summary>
    public class CinemachineBasicMultiChannelPerlin : CinemachineComponentBase
    {
        public NoiseSettings m_NoiseProfile;
        public float m_AmplitudeGain = 1f, m_FrequencyGain = 1f;
    }

    /// <summary>A polyline path through local-space waypoints. Path positions are distances along it.</summary>
    public class CinemachinePathBase : MonoBehaviour
    {
        public Vector3[] m_Waypoints = new Vector3[0];
        public bool m_Looped;

        int SegmentCount { get { return m_Waypoints.Length < 2 ? 0 : (m_Looped ? m_Waypoints.Length : m_Waypoints.Length - 1); } }
        Vector3 Point(int i) { return transform.TransformPoint(m_Waypoints[i % m_Waypoints.Length]); }

        public float PathLength
        {
            get
            {
                float len = 0f;
                for (int i = 0; i < SegmentCount; i++) len += Vector3.Distance(Point(i), Point(i + 1));
                return len;
            }
        }

        public float GetPathPositionFromDistance(float distance)
        {
            float len = PathLength;
            if (len <= 0f) return 0f;
            if (m_Looped) { distance %= len; return distance < 0f ? distance + len : distance; }
            return Mathf.Clamp(distance, 0f, len);
        }

        internal Vector3 EvaluatePosition(float pos)
        {
            if (m_Waypoints.Length == 0) return transform.position;
            pos = GetPathPositionFromDistance(pos);
            for (int i = 0; i < SegmentCount; i++)
            {
                float seg = Vector3.Distance(Point(i), Point(i + 1));
                if (pos <= seg || i == SegmentCount - 1) return Vector3.Lerp(Point(i), Point(i + 1), seg > 0f ? pos / seg : 0f);
                pos -= seg;
            }
            return Point(0);
        }

        internal float ClosestPosition(Vector3 p)
        {
            float best = float.MaxValue, bestPos = 0f, along = 0f;
            for (int i = 0; i < SegmentCount; i++)
            {
                Vector3 a = Point(i), b = Point(i + 1), ab = b - a;
                float seg = ab.magnitude;
                float t = seg > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / (seg * seg)) : 0f;
                float d = (a + ab * t - p).sqrMagnitude;
                if (d < best) { best = d; bestPos = along + t * seg; }
                along += seg;
            }
            return bestPos;
        }
    }

    /// <summary>Puts the camera on a path at m_PathPosition (or, with auto-dolly, at the point nearest the Follow target).</summary>
    public class CinemachineTrackedDolly : CinemachineComponentBase
    {
        public struct AutoDolly
        {
            public bool m_Enabled;
            public float m_PositionOffset;
        }

        public CinemachinePathBase m_Path;
        public float m_PathPosition;
        public Vector3 m_PathOffset;
        public float m_XDamping, m_ZDamping = 1f;
        public AutoDolly m_AutoDolly;

        internal Vector3 Place(Transform follow)
        {
            if (m_AutoDolly.m_Enabled && follow != null)
                m_PathPosition = m_Path.ClosestPosition(follow.position) + m_AutoDolly.m_PositionOffset;
            return m_Path.EvaluatePosition(m_PathPosition) + m_Path.transform.rotation * m_PathOffset;
        }
    }
}
