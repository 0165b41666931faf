/*
 * Ties an FmodSoundEvent to this object's lifetime: it plays at this transform on enable when
 * playOnStart is set, and stops on every disable.
 */
using UnityEngine;

namespace FenteRel.ScriptableFramework.Sound
{
    public class FmodSoundEventController : MonoBehaviour
    {
        public FmodSoundEvent fmodSoundEvent;
        
        public bool playOnStart = true;

        private void OnEnable()
        {
            if (playOnStart)
            {
                fmodSoundEvent.PlayEvent(transform);
            }
        }

        private void OnDisable()
        {
            fmodSoundEvent.StopEvent();
        }
    }
}
