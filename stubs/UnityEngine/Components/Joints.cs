// Stand-in for UnityEngine's Joint and HingeJoint: each fixed step pulls the two anchors together and breaks past breakForce (see PhysicsWorld).
namespace UnityEngine
{
    public class Joint : Component
    {
        [SerializeField] Rigidbody m_ConnectedBody;
        public Vector3 anchor;
        public Vector3 connectedAnchor;
        public Vector3 axis = new Vector3(1f, 0f, 0f);
        public bool autoConfigureConnectedAnchor = true;
        public float breakForce = float.PositiveInfinity;
        public float connectedMassScale = 1f;

        bool m_AutoConfigured;
        internal bool m_Broken;

        public Joint() { ComponentLoop.Ensure(); }

        // With autoConfigureConnectedAnchor, connecting keeps the bodies where they are now.
        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; m_AutoConfigured = false; AutoConfigure(); }
        }

        void AutoConfigure()
        {
            if (!autoConfigureConnectedAnchor || m_AutoConfigured) return;
            Vector3 a = transform.TransformPoint(anchor);
            connectedAnchor = m_ConnectedBody != null ? m_ConnectedBody.transform.InverseTransformPoint(a) : a;
            m_AutoConfigured = true;
        }

        // World position the connected side holds the anchor to.
        internal Vector3 ConnectedWorldAnchor()
        {
            AutoConfigure();
            return m_ConnectedBody != null ? m_ConnectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
        }
    }

    public class HingeJoint : Joint
    {
        public bool useLimits;
        public JointLimits limits;
    }
}
