/*
 * Texture quality setting with three options (LOW, MEDIUM, HIGH), stored as an index that wraps at
 * both ends. Each change sets the option name as the label's localization term and applies Unity's
 * QualitySettings.masterTextureLimit.
 */
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;

namespace FenteRel.CSD.UI
{
    public class TextureQualitySettings : IGameSettings
    {
        /// <summary>
        /// Entries are localization terms; with three of them, 2 - index spans limits 2 to 0.
        /// </summary>
        public List<string> textureQualitySettingsList = new List<string>()
        {
            "LOW",
            "MEDIUM",
            "HIGH"
        };

        private Localize settingTextLocalize;
        private string key = "TextureQualitySettings";
        public int currentSettingsIndex = 0;

        public void SetNextSetting()
        {
            currentSettingsIndex++;
            if (currentSettingsIndex >= textureQualitySettingsList.Count)
            {
                currentSettingsIndex = 0;
            }

            settingTextLocalize.SetTerm(textureQualitySettingsList[currentSettingsIndex]);

            // Index 0 (LOW) gives limit 2, a quarter-resolution mip, and index 2 (HIGH) gives 0,
            // full resolution.
            QualitySettings.masterTextureLimit = 2 - currentSettingsIndex;
        }

        public void SetPreviousSetting()
        {
            currentSettingsIndex--;
            if (currentSettingsIndex < 0)
            {
                currentSettingsIndex = textureQualitySettingsList.Count - 1;
            }

            settingTextLocalize.SetTerm(textureQualitySettingsList[currentSettingsIndex]);

            QualitySettings.masterTextureLimit = 2 - currentSettingsIndex;
        }

        public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
        {
            // Needs a Localize component on the label; ResetSetting reuses it, so InitSettings
            // must run first.
            settingTextLocalize = settingText.GetComponent<Localize>();

            // A missing key keeps the current index; a stored value outside 0-2 falls back to 0
            // (LOW).
            if (settingsData.ContainsKey(key))
            {
                currentSettingsIndex = settingsData[key];
                if (currentSettingsIndex < 0 || currentSettingsIndex >= textureQualitySettingsList.Count)
                {
                    currentSettingsIndex = 0;
                }
            }

            settingTextLocalize.SetTerm(textureQualitySettingsList[currentSettingsIndex]);

            QualitySettings.masterTextureLimit = 2 - currentSettingsIndex;
        }

        public void ResetSetting(Dictionary<string, int> settingsData)
        {
            if (settingsData.ContainsKey(key))
            {
                currentSettingsIndex = settingsData[key];
                if (currentSettingsIndex < 0 || currentSettingsIndex >= textureQualitySettingsList.Count)
                {
                    currentSettingsIndex = 0;
                }
            }

            settingTextLocalize.SetTerm(textureQualitySettingsList[currentSettingsIndex]);

            QualitySettings.masterTextureLimit = 2 - currentSettingsIndex;
        }

        /// <summary>
        /// Reapplies the limit for the current index without changing it; GameSettingsView calls it
        /// after an environment change.
        /// </summary>
        public void Refresh()
        {
            QualitySettings.masterTextureLimit = 2 - currentSettingsIndex;
        }
    }
}
