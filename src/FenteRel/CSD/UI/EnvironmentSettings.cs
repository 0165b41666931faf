/*
 * Keeps the selected environment quality as an index into three localization terms and applies the
 * matching Unity quality level. Next and previous wrap around the list. InitSettings and
 * ResetSetting load the saved index and apply it. InitSettings must run first, because it is the
 * only method that fetches the Localize component that the others use.
 */
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using FenteRel.ScriptableFramework.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class EnvironmentSettings : IGameSettings
	{
		public int currentSettingsIndex = 0;
		public List<string> environmentSettingsList = new List<string> { "LOW", "MEDIUM", "HIGH" };
		Localize settingTextLocalize;
		/// <summary>
		/// Runs in step with environmentSettingsList: index 0 selects quality level 7, index 1
		/// selects 6 and index 2 selects 5. Both lists need the same length.
		/// </summary>
		private List<int> qualityLevels = new List<int> { 7, 6, 5 };
		string key = "EnvironmentSettings";


		public void SetNextSetting()
		{
			currentSettingsIndex++;
			if (currentSettingsIndex >= environmentSettingsList.Count)
			{
				currentSettingsIndex = 0;
			}
			settingTextLocalize.SetTerm(environmentSettingsList[currentSettingsIndex]);
			QualitySettings.SetQualityLevel(qualityLevels[currentSettingsIndex]);
		}

		public void SetPreviousSetting()
		{
			currentSettingsIndex--;
			if (currentSettingsIndex < 0)
			{
				currentSettingsIndex = environmentSettingsList.Count - 1;
			}
			settingTextLocalize.SetTerm(environmentSettingsList[currentSettingsIndex]);
			QualitySettings.SetQualityLevel(qualityLevels[currentSettingsIndex]);
		}

		public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
		{
			settingTextLocalize = settingText.GetComponent<Localize>();
			// When the key is missing, the current index is applied unchanged.
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				// An out-of-range saved value falls back to the first entry; for example, a saved
				// 5 becomes 0, which means "LOW" and quality level 7.
				if (currentSettingsIndex < 0 || currentSettingsIndex >= environmentSettingsList.Count)
				{
					currentSettingsIndex = 0;
				}
			}

			settingTextLocalize.SetTerm(environmentSettingsList[currentSettingsIndex]);
			QualitySettings.SetQualityLevel(qualityLevels[currentSettingsIndex]);
		}

		public void ResetSetting(Dictionary<string, int> settingsData)
		{
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				if (currentSettingsIndex < 0 || currentSettingsIndex >= environmentSettingsList.Count)
				{
					currentSettingsIndex = 0;
				}
			}

			settingTextLocalize.SetTerm(environmentSettingsList[currentSettingsIndex]);
			QualitySettings.SetQualityLevel(qualityLevels[currentSettingsIndex]);
		}

		/// <summary>
		/// Reapplies only the quality level; the label is left as it is.
		/// </summary>
		public void Refresh()
		{
			QualitySettings.SetQualityLevel(qualityLevels[currentSettingsIndex]);
		}
	}
}
