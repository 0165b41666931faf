/*
 * Plays a list of FMOD events in order as one-shots at the world origin, waiting each entry's
 * delay before its sound. The coroutine runs on RoutineRunner.Instance, so nothing plays while
 * that is null.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using Sirenix.OdinInspector;
using FenteRel.Extensions.CoroutineUtility;

namespace FenteRel.ScriptableFramework.Sound
{
    [CreateAssetMenu(menuName = "Scriptable Framework/Sound/Fmod Sequence")]
    public class FmodSoundSequence : ScriptableObject
    {
        [System.Serializable]
        public class SoundWrapper
        {
            [EventRef]
            public string soundEvent;
            public float delay;
        }

        public List<SoundWrapper> sounds;

        public void PlaySequence()
        {
            if (RoutineRunner.Instance != null)
            {
                RoutineRunner.Instance.StartCoroutine(PlaySequenceInternal());
            }
        }

        [Button("Play Sound Sequence")]
        private void PlaySoundSequence()
        {
            PlaySequence();
        }

        private IEnumerator PlaySequenceInternal()
        {
            for (int i = 0; i < sounds.Count; i++)
            {
                // Each delay counts from the previous sound. With delays 0.5 and 1, the sounds
                // play at 0.5 s and 1.5 s.
                yield return new WaitForSeconds(sounds[i].delay);
                FMODUnity.RuntimeManager.PlayOneShot(sounds[i].soundEvent, Vector3.zero);
            }
        }
    }
}
