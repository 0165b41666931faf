/*
 * Drives test-drive audio through FMOD events. Ambient sound starts with the scene, while callers
 * play and stop the race music, countdown, race-over music and perfect-shift sound. OnDestroy
 * stops the ambient, race and race-over events and kills the pending delayed race-over call.
 */
using UnityEngine;
using FenteRel.ScriptableFramework.Sound;
using DG.Tweening;

namespace FenteRel.CSD
{
    public class TestDriveAudioManager : Manager
    {
        public FmodSoundEvent raceMusic;
        public FmodSoundEvent ambientMusic;
        public FmodSoundEvent countdownSound;
        public FmodSoundEvent raceOverMusic;
        public FmodSoundEvent perfectShift;

        Tween raceOverDelay;


        private void Start()
        {
            // Race music is only initialized here; PlayRaceMusic later sets parameters on this
            // event before playing it.
            raceMusic.Init(transform);

            ambientMusic.PlayEvent(transform);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            ambientMusic.StopEvent();
            raceOverDelay.Kill();
            StopRaceMusic();
            StopRaceOverMusic();
        }

        public void PlayRaceMusic()
        {
            // The parameters are set before PlayEvent, so playback starts with Effect at 0.3 and
            // Master Volume at 0.8.
            raceMusic.Event.setParameterValue("Effect", 0.3f);
            raceMusic.Event.setParameterValue("Master Volume", 0.8f);

            raceMusic.PlayEvent(transform);
        }

        public void StopRaceMusic()
        {
            raceMusic.StopEvent();
        }

        public void PlayCountdownAudio()
        {
            countdownSound.PlayEvent(transform);
        }

        public void StopCountdownAudio()
        {
            countdownSound.StopEvent();
        }

        public void PlayRaceOverMusic()
        {
            raceOverMusic.PlayEvent(transform);
        }

        public void PlayRaceOverMusic(float delay)
        {
            // OnDestroy kills the delayed call, so it never runs after this manager is gone.
            raceOverDelay = DOVirtual.DelayedCall(delay, ()=> {
                raceOverMusic.PlayEvent(transform);
            });
        }

        public void StopRaceOverMusic()
        {
            raceOverMusic.StopEvent();
        }

        public void PlayPerfectShift()
        {
            Debug.Log("Shifting Gear");
            perfectShift.PlayEvent(transform);
        }
    }
}
