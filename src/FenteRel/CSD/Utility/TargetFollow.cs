/*
 * Copies the target's world position each frame, axis by axis, keeping this object's own value on
 * any axis whose follow flag is off.
 */
using UnityEngine;
namespace FenteRel.CSD.Utility
{
    public class TargetFollow : MonoBehaviour
    {
        public Transform target;
        private Transform m_CachedTransform;
        public bool followX = true;
        public bool followY = true;
        public bool followZ = true;

        private void Start()
        {
            m_CachedTransform = GetComponent<Transform>();
        }
        private void Update()
        {
            if (m_CachedTransform && target)
            {
                // With followY false, the object tracks the target in X and Z but keeps its own
                // height.
                m_CachedTransform.position = new Vector3(followX ? target.position.x : m_CachedTransform.position.x, followY ? target.position.y : m_CachedTransform.position.y, followZ ? target.position.z : m_CachedTransform.position.z);

            }

        }
    }
}
