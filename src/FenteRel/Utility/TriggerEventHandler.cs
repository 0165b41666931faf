/*
 * Re-raises each trigger entry as a UnityEvent carrying the other collider, so handlers can be
 * wired in the Inspector; an unset event is skipped.
 */
using UnityEngine.Events;
using UnityEngine;
namespace FenteRel.Utility
{
    public class TriggerEventHandler : MonoBehaviour
    {
        public TriggerEvent triggerEvent;

        void OnTriggerEnter(Collider other)
        {
            if (triggerEvent != null)
            {
                triggerEvent.Invoke(other);
            }
        }
    }

    [System.Serializable]
    public class TriggerEvent : UnityEvent<Collider> { }
}
