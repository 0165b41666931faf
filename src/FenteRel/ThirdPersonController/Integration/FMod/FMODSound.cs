/*
 * Wraps one FMOD Studio event for a character. Play creates, starts and attaches a tracked
 * instance that follows a transform and rigidbody. PlayOnShot fires an untracked one-shot at a
 * position. Init stores the transform and rigidbody that the parameterless overloads use, so it
 * must run before them. Stop fades out and releases the tracked instance.
 */
using FMOD.Studio;
using System;
using UnityEngine;
using FMODUnity;

namespace FenteRel.ThirdPersonController.Integration.FMod
{
    [Serializable]
    public class FModSound
    {
        /// <summary>
        /// Every play method checks this event path. An empty path skips playback, and Equals is
        /// called on the field itself, so it must not be null.
        /// </summary>
        [EventRef] public string soundEvent;

        public bool oneShot;
        /// <summary>
        /// Only one tracked instance is held at a time, and the one-shot methods never touch it.
        /// </summary>
        private FMOD.Studio.EventInstance instance;

        private Transform m_transform;

        private Rigidbody m_rigidbody;


        public void Init(Transform transform, Rigidbody rigidbody)
        {
            m_transform = transform;
            m_rigidbody = rigidbody;
        }

        public void Play(Transform transform, Rigidbody rigidbody)
        {
            if (!soundEvent.Equals(string.Empty))
            {
                // A retrigger stops and frees the instance still held.
                Stop();
                instance = RuntimeManager.CreateInstance(soundEvent);
                if (instance.isValid())
                {
                    instance.start();
                    RuntimeManager.AttachInstanceToGameObject(instance, transform, rigidbody);
                }
            }
        }

        public void Play()
        {
            if (!soundEvent.Equals(string.Empty))
            {
                // A retrigger stops and frees the instance still held.
                Stop();
                instance = RuntimeManager.CreateInstance(soundEvent);
                if (instance.isValid())
                {
                    instance.start();
                    RuntimeManager.AttachInstanceToGameObject(instance, m_transform, m_rigidbody);
                }
            }
        }

        public void PlayOnShot(Transform transform)
        {
            if (!soundEvent.Equals(string.Empty))
            {
                RuntimeManager.PlayOneShot(soundEvent, transform.position);
            }
        }

        public void PlayOnShot()
        {
            if (!soundEvent.Equals(string.Empty))
            {
                RuntimeManager.PlayOneShot(soundEvent, m_transform.position);
            }
        }

        /// <summary>
        /// Acts only when the held instance is valid. One-shot sounds are never stored, so this
        /// cannot stop them.
        /// </summary>
        public void Stop()
        {
            if (instance.isValid())
            {
                instance.stop(STOP_MODE.ALLOWFADEOUT);
                instance.release();
            }
        }
    }
}
