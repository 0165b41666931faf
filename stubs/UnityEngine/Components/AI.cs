// Stand-in for UnityEngine.AI's NavMeshAgent and NavMeshObstacle: with no baked mesh, the agent walks straight to its destination each frame.
using UnityEngine.Hosting;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 m_Destination;
        bool m_HasPath;

        public NavMeshAgent() { ComponentLoop.Ensure(); }

        public Vector3 velocity { get; private set; }

        // No navigation mesh exists here, so the whole world counts as walkable.
        public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }

        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) return false;
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        // One frame of movement at speed, turning to face the way it walks.
        internal void Frame(float dt)
        {
            velocity = Vector3.zero;
            if (!isOnNavMesh || !m_HasPath || dt <= 0f) return;
            Vector3 to = m_Destination - transform.position;
            float dist = to.magnitude;
            if (dist <= 0f) return;
            Vector3 step = to * (Mathf.Min(speed * dt, dist) / dist);
            transform.position += step;
            velocity = step / dt;
            var flat = new Vector3(step.x, 0f, step.z);
            if (flat.magnitude > 1e-5f) transform.rotation = TMath.LookRotation(flat, Vector3.up);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }
}
