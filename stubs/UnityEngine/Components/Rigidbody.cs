// Stand-in for UnityEngine's Rigidbody and ConstantForce: a point mass that integrates its velocity each fixed step (see PhysicsWorld).
using UnityEngine.Hosting;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>
        /// These are fixed values here, where Unity exposes angularDrag and maxAngularVelocity as
        /// settable properties.
        /// </summary>
        const float AngularDrag = 0.05f, MaxAngularVelocity = 7f;

        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        public bool detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;

        Vector3 m_Force, m_Torque;

        public Rigidbody() { ComponentLoop.Ensure(); }

        public Vector3 position { get { return transform.position; } }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Every mode other than Impulse is treated as Force here. In Unity, Acceleration
            // ignores mass, and VelocityChange ignores mass and applies at once.
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else m_Force += force;
        }

        // Off-centre forces also turn the body (inertia taken as mass * 1 m^2).
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            AddForce(force, mode);
            Vector3 torque = TMath.Cross(position - transform.position, force);
            if (mode == ForceMode.Impulse) angularVelocity += torque / mass;
            else m_Torque += torque;
        }

        bool Frozen(int bit) { return ((int)constraints & bit) != 0; }

        // One fixed step of plain rigid-body motion: gravity, accumulated forces, drag, constraints.
        internal void Integrate(float dt)
        {
            Vector3 force = m_Force, torque = m_Torque;
            m_Force = m_Torque = Vector3.zero;
            if (isKinematic) return;
            var cf = GetComponent<ConstantForce>();
            if (cf != null && cf.enabled) force += cf.force;

            Vector3 v = velocity + force / mass * dt;
            if (useGravity) v += Physics.gravity * dt;
            v *= Mathf.Clamp01(1f - drag * dt);
            if (Frozen(2)) v.x = 0;
            if (Frozen(4)) v.y = 0;
            if (Frozen(8)) v.z = 0;
            velocity = v;

            Vector3 w = (angularVelocity + torque / mass * dt) * Mathf.Clamp01(1f - AngularDrag * dt);
            if (w.magnitude > MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
            if (Frozen(16)) w.x = 0;
            if (Frozen(32)) w.y = 0;
            if (Frozen(64)) w.z = 0;
            angularVelocity = w;

            transform.position += v * dt;
            float turn = w.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0f) transform.rotation = TMath.Mul(TMath.AngleAxis(turn, w.normalized), transform.rotation);
        }
    }

    // Adds its force to the Rigidbody on the same object every fixed step.
    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }
}
