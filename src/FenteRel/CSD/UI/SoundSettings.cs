/*
 * Sound effects volume setting kept as an index from 0 to 10; each change rewrites its label as a
 * percent and sets the SoundManager's SFX volume to index / 10.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

namespace FenteRel.CSD.UI
{
    public class SoundSettings : IGameSettings
    {
        private string key = "SoundSettings";
        private TMP_Text settingText;
        public int currentSettingsIndex = 0;

        public void SetNextSetting()
        {
            // Clamped, not wrapped: at 10, Next stays at 10. E.g. index 7 shows "70" and sets
            // volume 0.7.
            currentSettingsIndex = Mathf.Clamp(currentSettingsIndex + 1, 0, 10);
            settingText.text = (currentSettingsIndex * 10).ToString();
            Manager.GetManager<SoundManager>().SetSFXVolume(currentSettingsIndex / 10f);
        }

        public void SetPreviousSetting()
        {
            currentSettingsIndex = Mathf.Clamp(currentSettingsIndex - 1, 0, 10);
            settingText.text = (currentSettingsIndex * 10).ToString();
            Manager.GetManager<SoundManager>().SetSFXVolume(currentSettingsIndex / 10f);
        }

        public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
        {
            this.settingText = settingText;

            // A missing key keeps the current index, 0 on first use; a stored value is used as it
            // is.
            if (settingsData.ContainsKey(key))
            {
                currentSettingsIndex = settingsData[key];
            }

            settingText.text = (currentSettingsIndex * 10).ToString();
            Manager.GetManager<SoundManager>().SetSFXVolume(currentSettingsIndex / 10f);
        }

        public void ResetSetting(Dictionary<string, int> settingsData)
        {
            // Uses the label kept by InitSettings, so InitSettings must run first.
            if (settingsData.ContainsKey(key))
            {
                currentSettingsIndex = settingsData[key];
            }

            settingText.text = (currentSettingsIndex * 10).ToString();
            Manager.GetManager<SoundManager>().SetSFXVolume(currentSettingsIndex / 10f);
        }

        public void Refresh()
        {
        }
    }
}
