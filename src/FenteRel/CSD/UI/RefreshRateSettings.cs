/*
 * Cycles the target frame rate through 24, 30, 42 and 60, writes the label as "<rate> hz", and
 * sets Application.targetFrameRate. Next and previous wrap, so Next from 60 gives 24 and Previous
 * from 24 gives 60. InitSettings and ResetSetting load the saved index, fall back to 0 (24) when
 * it is out of range, and apply it. InitSettings must run first, because it stores the label.
 */
using System.Collections.Generic;
using I2.Loc;
using Newtonsoft.Json;
using TMPro;
using FenteRel.ScriptableFramework.Variables;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD.UI
{
	public class RefreshRateSettings : IGameSettings
	{
		public int currentSettingsIndex = 0;
		public List<int> refreshRateList = new List<int> { 24, 30, 42, 60 };
		TMP_Text settingText;
		string key = "RefreshRateSettings";
		public void SetNextSetting()
		{
			currentSettingsIndex++;
			if (currentSettingsIndex >= refreshRateList.Count)
			{
				currentSettingsIndex = 0;
			}
			// For example, index 2 shows "42 hz" and targets 42 frames per second.
			settingText.text = refreshRateList[currentSettingsIndex] + " hz";

			Application.targetFrameRate = refreshRateList[currentSettingsIndex];

		}

		public void SetPreviousSetting()
		{
			currentSettingsIndex--;
			if (currentSettingsIndex < 0)
			{
				currentSettingsIndex = refreshRateList.Count - 1;
			}
			settingText.text = refreshRateList[currentSettingsIndex] + " hz";
			Application.targetFrameRate = refreshRateList[currentSettingsIndex];
		}

		public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
		{
			this.settingText = settingText;
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				// A saved index of 4 or more, or a negative one, selects 24.
				if (currentSettingsIndex < 0 || currentSettingsIndex >= refreshRateList.Count)
				{
					currentSettingsIndex = 0;
				}
			}
			settingText.text = refreshRateList[currentSettingsIndex] + " hz";
			Application.targetFrameRate = refreshRateList[currentSettingsIndex];
		}

		public void ResetSetting(Dictionary<string, int> settingsData)
		{
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
				if (currentSettingsIndex < 0 || currentSettingsIndex >= refreshRateList.Count)
				{
					currentSettingsIndex = 0;
				}
			}
			settingText.text = refreshRateList[currentSettingsIndex] + " hz";
			Application.targetFrameRate = refreshRateList[currentSettingsIndex];
		}

		public void Refresh()
		{
		}
	}
}
