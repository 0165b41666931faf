using UnityEngine;
using VehiclePhysics;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Replay that takes its height and rotation from outside once they are given: a dummy car
    /// driven by physics on the real ground sets customY and customRotation each frame, and the
    /// recorded path supplies the rest.
    /// </summary>
    public class VPReplayCustom : VPReplay
    {
        private float m_CustomY;
        private Quaternion m_CustomRotation;
        private bool m_HasCustomY;
        private bool m_HasCustomRotation;

        public float customY
        {
            get { return m_CustomY; }
            set { m_CustomY = value; m_HasCustomY = true; }
        }

        public Quaternion customRotation
        {
            get { return m_CustomRotation; }
            set { m_CustomRotation = value; m_HasCustomRotation = true; }
        }

        protected override void ApplyFrame(Vector3 position, Quaternion rotation, Vector3 velocity)
        {
            if (m_HasCustomY)
                position.y = m_CustomY;
            if (m_HasCustomRotation)
                rotation = m_CustomRotation;
            base.ApplyFrame(position, rotation, velocity);
        }
    }
}
