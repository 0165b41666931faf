using FMODUnity;
using FenteRel.ScriptableFramework.Sound;
using UnityEngine;

namespace FenteRel.VPExtensions
{
    /// <summary>
    /// An FMOD event owned by one vehicle component. PlayEvent makes the instance on first use,
    /// holding its bank, and attaches it to soundAttachTransform; StopEvent releases both.
    /// </summary>
    [System.Serializable]
    public class VPFmodSoundEvent
    {
        public string bankName;
        [EventRef]
        public string eventRef;

        [System.NonSerialized]
        public Transform soundAttachTransform;

        private FMOD.Studio.EventInstance m_Event;

        public FMOD.Studio.EventInstance Event { get { return m_Event; } }

        public void PlayEvent()
        {
            if (!m_Event.isValid())
            {
                FmodBankLoader.Instance.LoadBank(bankName);
                m_Event = RuntimeManager.CreateInstance(eventRef);
                if (soundAttachTransform != null)
                    RuntimeManager.AttachInstanceToGameObject(m_Event, soundAttachTransform, soundAttachTransform.GetComponent<Rigidbody>());
            }
            m_Event.start();
        }

        public void StopEvent()
        {
            if (m_Event.isValid())
            {
                m_Event.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_Event.release();
                m_Event.clearHandle();
                FmodBankLoader.Instance.UnloadBank(bankName);
            }
        }

        /// <summary>
        /// A fire-and-forget copy of the event at the position; the bank stays loaded once used.
        /// </summary>
        public void PlayOneShot(Vector3 position)
        {
            if (!FmodBankLoader.Instance.IsBankLoaded(bankName))
                FmodBankLoader.Instance.LoadBank(bankName);
            RuntimeManager.PlayOneShot(eventRef, position);
        }
    }
}
