using System.Collections.Generic;
using TMPro;

namespace FenteRel.CSD.UI
{
    /// <summary>
    /// One row of the settings screen: it steps through its options, shows the current one in its
    /// label and applies it. The saved data maps each setting's key to its option index.
    /// </summary>
    public interface IGameSettings
    {
        void SetNextSetting();
        void SetPreviousSetting();
        void InitSettings(Dictionary<string, int> settingsData, TMP_Text settingText);
        void ResetSetting(Dictionary<string, int> settingsData);
        /// <summary>
        /// Applies the current option again, e.g. after another setting changed the quality level.
        /// </summary>
        void Refresh();
    }
}
