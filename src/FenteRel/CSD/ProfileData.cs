/*
 * Carries a profile's cloud-saved state between the DataManager and JSON. SetProfileData copies
 * currencies, per-car serialized configs, drag race wins, game settings and the data version out
 * of the DataManager, and LoadProfileData writes them back. JsonConvert serializes the public
 * fields for upload and fills them on download, so a downloaded instance only has to call
 * LoadProfileData. Keys follow the DataManager's own collections: currencies by CurrencyType and
 * cars by config id.
 */
using UnityEngine;
using FenteRel.CSD.Data;
using System.Collections.Generic;

namespace FenteRel.CSD
{
    public class ProfileData
    {
        public Dictionary<CurrencyType, long> currencies = new Dictionary<CurrencyType, long>();
        public int dragRaceWinCount;

        public Dictionary<int, string> carDatas = new Dictionary<int, string>();
        public Dictionary<string, int> gameSettingsData = new Dictionary<string, int>();

        public float dataVersion;

        public void SetProfileData()
        {
            DataManager dataManager = Manager.GetManager<DataManager>();

            dataVersion += 0.0001f;

            //Save Currency Value
            foreach (KeyValuePair<CurrencyType, ScriptableFramework.Variables.LongVariableSecure> item in dataManager.currencies.currenciesData)
            {
                // Dictionary.Add throws on a repeated key, so SetProfileData expects a fresh
                // instance whose dictionaries are still empty.
                currencies.Add(item.Key, item.Value.Value);
            }

            //Save Car Data
            foreach (CarConfig item in dataManager.carContainer.carConfigs)
            {
                // Each car is stored as the text GetSerializeText returns, keyed by its id; on
                // load that text goes back through SaveConfig.
                carDatas.Add(item.id, item.carConfigData.GetSerializeText(true));
            }

            dragRaceWinCount = (int)dataManager.DragRaceWinCount;

            gameSettingsData = dataManager.GameSettingsData;

            // The stored version is the DataManager's, which ProfileManager compares against a
            // downloaded copy's version.
            dataVersion = dataManager.GameDataVersion;
        }

        public void LoadProfileData()
        {
            DataManager dataManager = Manager.GetManager<DataManager>();

            //Load Currency Value
            foreach (KeyValuePair<CurrencyType, ScriptableFramework.Variables.LongVariableSecure> item in dataManager.currencies.currenciesData)
            {
                // A currency or car id that the downloaded data lacks (one added since it was
                // saved) keeps its local value.
                long value;
                if (currencies.TryGetValue(item.Key, out value))
                    item.Value.Value = value;
            }

            //Load Car Data
            foreach (CarConfig item in dataManager.carContainer.carConfigs)
            {
                CarConfigData carConfigData = item.carConfigData.GetConfig(true);
                string carData;
                if (carDatas.TryGetValue(item.id, out carData))
                    item.carConfigData.SaveConfig(carData);
            }

            dataManager.DragRaceWinCount = dragRaceWinCount;

            dataManager.GameSettingsData = gameSettingsData;

            dataManager.GameDataVersion = dataVersion;
        }
    }
}
