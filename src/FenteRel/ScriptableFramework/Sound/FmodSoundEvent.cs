/*
 * Describes one FMOD sound as an asset, played either as a single long-lived instance or as a
 * batch of one-shots. In instance mode, the first PlayEvent runs Init. Init loads the master banks
 * and this event's bank, creates the instance and attaches it to the transform. StopEvent stops
 * and releases the instance, unloads the bank and clears m_Init, so the next play builds a fresh
 * instance. In one-shot mode, each referenced event fires at the transform's position, and the
 * bank is loaded only if it is not already.
 */
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;

namespace FenteRel.ScriptableFramework.Sound
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Sound/Fmod Event")]
    public class FmodSoundEvent : ScriptableObject
    {
        public bool oneShot;
        public string bankName;

        [HideIf("oneShot", true)] [EventRef]
        public string eventRef;

        [ShowIf("oneShot", true)]
        public OneShotEvent[] oneShotEventRef;

        //Runtime
        private Transform                 m_Transform;
        private FMOD.Studio.EventDescription  m_EventDescription;
        private FMOD.Studio.EventInstance     m_Event;

        /// <summary>
        /// Not serialized, so it is not saved with the asset.
        /// </summary>
        [System.NonSerialized] private bool m_Init;

        public  FMOD.Studio.EventInstance Event => m_Event;
        public  bool                      IsInit => m_Init;

        /// <summary>
        /// x is the minimum distance and y the maximum distance, applied only to 3D events.
        /// </summary>
        [HideIf("oneShot", true)]
        public Vector2 attenuation = new Vector2(1f,20f);

        public void Init(Transform attachTransform)
        {
            // LoadMasters raises the master banks' counts on every Init, while StopEvent unloads
            // only bankName.
            FmodBankLoader.Instance.LoadMasters();
            
            RuntimeUtils.EnforceLibraryOrder();
            
            FmodBankLoader.Instance.LoadBank(bankName);
            
            m_EventDescription = FMODUnity.RuntimeManager.GetEventDescription(eventRef);
            m_Event = FMODUnity.RuntimeManager.CreateInstance(eventRef);
            
            SetAttribute(attachTransform);

            m_Init = true;
        }

        public void PlayEvent(Transform attachTransform)
        {
            if (!oneShot)
            {
                if (!m_Init)
                    Init(attachTransform);

                m_Event.start();
            }
            else
            {
                // The bank check sits inside the loop but loads at most once, because after the
                // first load IsBankLoaded returns true.
                for (int i = 0; i < oneShotEventRef.Length; i++)
                {
                    if (!FmodBankLoader.Instance.IsBankLoaded(bankName))
                    {
                        FmodBankLoader.Instance.LoadBank(bankName);
                    }

                    FMODUnity.RuntimeManager.PlayOneShot(oneShotEventRef[i].eventRef, attachTransform.position);
                }
            }
        }

        public void StopEvent()
        {
            // Does nothing when no instance exists, for example before the first play or in
            // one-shot mode.
            if (m_Event.isValid())
            {
                m_Event.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                m_Event.release();
                m_Event.clearHandle();
                FmodBankLoader.Instance.UnloadBank(bankName);
                
                m_Init = false;
            }
        }

        [Button("Play Sound Event")]
        private void PlaySoundEvent()
        {
            // Each button press creates a new scene object to act as the attach point.
            m_Transform = new GameObject("FmodSoundEvent").GetComponent<Transform>();
            
            PlayEvent(m_Transform);
        }

        [Button("Stop Sound Sequence")]
        private void StopSoundEvent()
        {
            StopEvent();
        }

        void SetAttribute(Transform attachTransform)
        {
            m_EventDescription.is3D(out bool hasAttribute);

            // GetComponent returns null when there is no Rigidbody, and that null is passed on to
            // the attach call.
            var rigidbody = attachTransform.GetComponent<Rigidbody>();
            
            if (hasAttribute)
            {
                Debug.Log($"Attach Transform : {attachTransform.name}");
                // 3D events get their position from the transform and take their distance range
                // from attenuation.
                m_Event.set3DAttributes(RuntimeUtils.To3DAttributes(attachTransform));
                RuntimeManager.AttachInstanceToGameObject(m_Event, attachTransform, rigidbody);

                m_Event.setProperty(FMOD.Studio.EVENT_PROPERTY.MINIMUM_DISTANCE, attenuation.x);
                m_Event.setProperty(FMOD.Studio.EVENT_PROPERTY.MAXIMUM_DISTANCE, attenuation.y);
            }
            else
            {
                RuntimeManager.AttachInstanceToGameObject(m_Event, attachTransform, rigidbody);
            }
        }
    }

    /// <summary>
    /// Serializable wrapper, so each one-shot event path can be edited as an array entry in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class OneShotEvent
    {
        [EventRef]
        public string eventRef;
    }
}
