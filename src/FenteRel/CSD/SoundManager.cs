/*
 * Plays garage and UI sounds through FMOD and sets music and effect volumes. Start loads the UI
 * bank by name and looks up the Master/Music and Master/SFX buses. The volume setters use those
 * bus handles, so they take effect only once Start has run.
 */
using UnityEngine;
using FenteRel.ScriptableFramework.Sound;

namespace FenteRel.CSD
{
    public class SoundManager : Manager
    {
        public string uiSoundBank;
        public FmodSoundEvent garageMusic;
        public FmodSoundSequence selectButton;
        public FmodSoundSequence backButton;

        private GameObject m_LastPressedGO;

        FMOD.Studio.Bus m_MusicBus;
        FMOD.Studio.Bus m_SFXBus;

        public void PlayGarageMusic()
        {
            garageMusic.PlayEvent(transform);
        }

        public void PlayOneShot(string soundEvent)
        {
            // An empty event path plays nothing.
            if (soundEvent != string.Empty)
            {
                FMODUnity.RuntimeManager.PlayOneShot(soundEvent);
            }
        }

        public void SetMusicVolume(float volume)
        {
            m_MusicBus.setVolume(volume);
        }

        public void SetSFXVolume(float volume)
        {
            m_SFXBus.setVolume(volume);
        }

        public void PlayButtonSound(ButtonSoundType type)
        {
            // ButtonSoundType.None falls to the default branch and plays nothing.
            switch (type)
            {
                case ButtonSoundType.Select:
                    selectButton.PlaySequence();
                    break;
                case ButtonSoundType.Back:
                    backButton.PlaySequence();
                    break;
                default: break;
            }
        }

        private void Start()
        {
            FmodBankLoader.Instance.LoadBank(uiSoundBank);

            m_MusicBus = FMODUnity.RuntimeManager.GetBus("bus:/Master/Music");
            m_SFXBus = FMODUnity.RuntimeManager.GetBus("bus:/Master/SFX");
        }
    }

    public enum ButtonSoundType
    { 
        Select,
        Back,
        None
    }
}
