using UnityEngine;

namespace Opsive.ThirdPersonController.Demos.Adventure
{
    /// <summary>
    /// This class allows the audio sources to play and stop audio.
    /// </summary>
    public class AudioEvent : MonoBehaviour
    {
        private AudioSource m_AudioSource;

        /// <summary>
        /// Cache the component reference references.
        /// </summary>
        private void Awake()
        {
            // Requires an AudioSource on the same GameObject. Without one, PlayAudio and StopAudio
            // throw.
            m_AudioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Play the audio.
        /// </summary>
        private void PlayAudio()
        {
            // Private, but Unity can still call it by name, for example from an animation event.
            m_AudioSource.Play();
        }

        /// <summary>
        /// Stop playing the audio.
        /// </summary>
        private void StopAudio()
        {
            m_AudioSource.Stop();
        }
    }
}
