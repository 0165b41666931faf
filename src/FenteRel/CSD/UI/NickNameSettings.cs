/*
 * Shows the stored user name from Manager.DataManager in the setting text; next and previous
 * change nothing.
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
	public class NickNameSettings : IGameSettings
	{
		TMP_Text settingText;
		Localize settingTextLocalize;
		public void SetNextSetting()
		{

		}

		public void SetPreviousSetting()
		{

		}

		public void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText)
		{
			this.settingText = settingText;
			// A null or empty name leaves the label blank.
			if (!string.IsNullOrEmpty(Manager.DataManager.UserName))
			{
				Debug.Log("Not Empty : " + Manager.DataManager.UserName);
				this.settingText.text = Manager.DataManager.UserName;
			}
			else
			{
				this.settingText.text = string.Empty;
			}
		}

		/// <summary>
		/// Clears the stored name but does not touch the label, and ignores settingsData.
		/// </summary>
		public void ResetSetting(Dictionary<string, int> settingsData)
		{
			Manager.DataManager.UserName = string.Empty;
		}

		public void Refresh()
		{
		}
	}
}
