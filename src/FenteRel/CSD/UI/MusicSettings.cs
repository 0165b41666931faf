/*
 * Holds music volume as a step from 0 to 10. The label shows the step times 10, and the sound
 * manager receives the step divided by 10; for example, step 7 shows "70" and sets a volume of
 * 0.7. Next and previous stop at the ends instead of wrapping. InitSettings must run before the
 * other methods, because it stores the label text.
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
	public class MusicSettings : IGameSettings
	{
		public int currentSettingsIndex = 0;
		TMP_Text settingText;
		string key = "MusicSettings";

		public void SetNextSetting()
		{
			// Clamps rather than wraps: at step 10, Next stays at 10, and at step 0, Previous
			// stays at 0.
			currentSettingsIndex = Mathf.Clamp(currentSettingsIndex + 1, 0, 10);
			settingText.text = (currentSettingsIndex * 10).ToString();
			Manager.GetManager<SoundManager>().SetMusicVolume(currentSettingsIndex / 10f);


		}

		public void SetPreviousSetting()
		{
			currentSettingsIndex = Mathf.Clamp(currentSettingsIndex - 1, 0, 10);
			settingText.text = (currentSettingsIndex * 10).ToString();
			Manager.GetManager<SoundManager>().SetMusicVolume(currentSettingsIndex / 10f);
		}

		public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
		{
			this.settingText = settingText;
			if (settingsData.ContainsKey(key))
			{
				// Unlike the other settings, the loaded value has no range check here; the clamp
				// applies only on the next step.
				currentSettingsIndex = settingsData[key];
			}
			settingText.text = (currentSettingsIndex * 10).ToString();

			Manager.GetManager<SoundManager>().SetMusicVolume(currentSettingsIndex / 10f);
		}

		public void ResetSetting(Dictionary<string, int> settingsData)
		{
			if (settingsData.ContainsKey(key))
			{
				currentSettingsIndex = settingsData[key];
			}
			settingText.text = (currentSettingsIndex * 10).ToString();
			Manager.GetManager<SoundManager>().SetMusicVolume(currentSettingsIndex / 10f);
		}

		public void Refresh()
		{
		}
	}
}
