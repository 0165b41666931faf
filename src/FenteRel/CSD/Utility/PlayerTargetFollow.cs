/*
 * Each frame, places this object above a target and turns it to face along the line from the
 * camera to itself; only offset.y is used.
 */
using Sirenix.OdinInspector;
using UnityEngine;
namespace FenteRel.CSD.Utility
{
    public class PlayerTargetFollow : MonoBehaviour
    {
        public Transform target;
        public Vector3 offset;
        public Camera attachedCamera;
        private Transform m_CachedTransform;

        private void Awake()
        {
            m_CachedTransform = GetComponent<Transform>();
        }

        private void Update()
        {
            if (target)
            {
                Vector3 up = target.up;
                // Forcing y to 1 keeps some lift even when the target is tilted: up (0.2, 0.9, 0)
                // becomes (0.2, 1, 0), and with offset.y 2 the object sits at target + (0.4, 2,
                // 0).
                up.y = 1;

                m_CachedTransform.position = target.position + up * offset.y;
                Vector3 relativePos = m_CachedTransform.position - attachedCamera.transform.position;
                Quaternion rotation = Quaternion.LookRotation(relativePos, target.up);
                m_CachedTransform.rotation = rotation;
            }
        }

        public void SetTargets(Transform target, Camera c)
        {
            this.target = target;
            attachedCamera = c;
        }
    }
}
