/*
 * Switches the game language among the entries in languageList through LocalizationManager and
 * shows the chosen language's label. Next and previous wrap around the list. InitSettings and
 * ResetSetting load the saved index, fall back to 0 when it is out of range, then apply it.
 * InitSettings has to run first, because it stores the text the label is written to.
 */
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace FenteRel.CSD.UI
{
	public class LanguageSettings : IGameSettings
	{
		public int currentSettingsIndex = 0;
		/// <summary>
		/// Each entry is passed as-is to LocalizationManager.CurrentLanguage, so it must match a
		/// language name known to the localization setup.
		/// </summary>
		public List<string> languageList = new List<string> { "English", "Arabic" };
		public List<string> languageListText = new List<string> { "ENGLISH", "عربى" };
		TMP_Text settingText;

		string key = "LanguageSettings";

		/// <summary>
		/// Picks the label from the language that is active, not from the index. Arabic gets its
		/// label passed through the right-to-left fix; any other language shows "ENGLISH".
		/// </summary>
		private void SetSelectedLanguageText()
		{
			string languageText = "ENGLISH";
			if (LocalizationManager.CurrentLanguage.Equals("Arabic"))
			{
				languageText = LocalizationManager.ApplyRTLfix("عربى");
			}
			settingText.text = languageText;
		}

		public void SetNextSetting()
		{
			currentSettingsIndex++;
			if (currentSettingsIndex >= languageList.Count)
			{
				currentSettingsIndex = 0;
			}
			LocalizationManager.CurrentLanguage = languageList[currentSettingsIndex];
			SetSelectedLanguageText();
		}

		public void SetPreviousSetting()
		{
			currentSettingsIndex--;
			if (currentSettingsIndex < 0)
			{
				currentSettingsIndex = languageList.Count - 1;
			}
			LocalizationManager.CurrentLanguage = languageList[currentSettingsIndex];
			SetSelectedLanguageText();
		}

		public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
		{
			this.settingText = settingText;

			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				// A saved index outside the list selects English (index 0).
				if (currentSettingsIndex < 0 || currentSettingsIndex >= languageList.Count)
				{
					currentSettingsIndex = 0;
				}
			}
			LocalizationManager.CurrentLanguage = languageList[currentSettingsIndex];
			SetSelectedLanguageText();
		}

		public void ResetSetting(Dictionary<string, int> settingsData)
		{
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				if (currentSettingsIndex < 0 || currentSettingsIndex >= languageList.Count)
				{
					currentSettingsIndex = 0;
				}
			}
			LocalizationManager.CurrentLanguage = languageList[currentSettingsIndex];
			SetSelectedLanguageText();
		}

		/// <summary>
		/// Has nothing to reapply; the language is set directly when the index changes.
		/// </summary>
		public void Refresh()
		{
		}
	}
}
