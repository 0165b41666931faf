/*
 * Plays garage music and upgrade sound sequences through FMOD-backed events. Start plays the music
 * unless its event is already initialized, and OnDestroy stops it. The effect and volume setters
 * tween private floats over smoothTime with an OutExpo ease. On every tween update, the value is
 * pushed into the music event's "Effect" or "Master Volume" parameter.
 */
using FenteRel.ScriptableFramework.Sound;
using DG.Tweening;
using UnityEngine;

namespace FenteRel.CSD
{
    /// <summary>
    /// Garage Audio manager, manages sound in GarageScene
    /// </summary>
    public class GarageAudioManager : Manager
    {
        public FmodSoundEvent garageMusic;
        /// <summary>
        /// 0 is the normal mix and 1 the ducked mix; it starts at 0.
        /// </summary>
        float m_Effect;
        float m_Volume = 1;
        /// <summary>
        /// Duration, in seconds, of each effect or volume tween.
        /// </summary>
        public float smoothTime = 1;

        #region Sound For Upgrades
        public FmodSoundSequence engineInstallSound;
        public FmodSoundSequence engineUpgradeSound;
        public FmodSoundSequence transmissionUpgradeSound;
        public FmodSoundSequence turboUpgradeSound;
        public FmodSoundSequence intakeUpgradeSound;
        public FmodSoundSequence paintUpgradeSound;
        public FmodSoundSequence upgradeSelectionSoundSequence;
        #endregion
        void Start()
        {
            if (!garageMusic.IsInit)
            {
                garageMusic.PlayEvent(transform);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            garageMusic.StopEvent();
        }

        public void SetNormalEffect()
        {
            // Tweens from the current value, so a call in the middle of a duck continues from
            // wherever m_Effect is now.
            DOTween.To(() => m_Effect, x => m_Effect = x, 0, smoothTime).SetEase(Ease.OutExpo).OnUpdate(OnUpdateValue);
        }
        public void SetDuckVolumeEffect()
        {
            DOTween.To(() => m_Effect, x => m_Effect = x, 1, smoothTime).SetEase(Ease.OutExpo).OnUpdate(OnUpdateValue);
        }

        public void SetVolume(float volume)
        {
            // The target is passed straight to the "Master Volume" parameter as it changes;
            // m_Volume starts at 1.
            DOTween.To(() => m_Volume, x => m_Volume = x, volume, smoothTime).SetEase(Ease.OutExpo).OnUpdate(OnUpdateVolumeValue);
        }

        #region Use This to get sound
        public void PlayEngineInstallSound()
        {
            engineInstallSound.PlaySequence();
        }

        public void PlayEngineUpgradeSound()
        {
            engineUpgradeSound.PlaySequence();
        }

        public void PlayTransmissionUpgradeSound()
        {
            transmissionUpgradeSound.PlaySequence();
        }

        public void PlayTurboUpgradeSound()
        {
            turboUpgradeSound.PlaySequence();
        }

        public void PlayIntakeUpgradeSound()
        {
            intakeUpgradeSound.PlaySequence();
        }

        public void PlayPaintUpgradeSound()
        {
            paintUpgradeSound.PlaySequence();
        }

        public void PlayUpgradeSelectionSound()
        {
            upgradeSelectionSoundSequence.PlaySequence();
        }
        #endregion

        #region Updaters

        /// <summary>
        /// Runs on each tween update and writes to garageMusic.Event, so the music event must exist
        /// before these tweens start.
        /// </summary>
        void OnUpdateValue()
        {
            garageMusic.Event.setParameterValue("Effect", m_Effect);

        }
        void OnUpdateVolumeValue()
        {

            garageMusic.Event.setParameterValue("Master Volume", m_Volume);
        }
        #endregion
    }
}
