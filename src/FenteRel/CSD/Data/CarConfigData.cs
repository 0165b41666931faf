/*
 * Holds one car's player state: unlock flag, paint, installed and unlocked body and visual
 * upgrades, engine upgrades, tuning and best test-drive results. It stores this as JSON in
 * ObscuredPrefs under gameLaunchType + "CarConfig_" + linkedCarId. The first patched load on each
 * instance first merges in visual-upgrade entries that exist in the m_DefaultData template but are
 * missing from the stored data, and rewrites the stored entry if anything was added. Deserialize
 * keeps m_DefaultData unchanged, and Serialize leaves it out of its output. Lookups by upgrade key
 * use the per-body dictionaries at installedBodyIndex, and the "Body" key maps to separate fields.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using FenteRel.CSD.Utility;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FenteRel.Upgrades;

namespace FenteRel.CSD.Data
{
    [System.Serializable]
    [CreateAssetMenu (menuName = "CSD/Car Config Data")]
    public class CarConfigData : SerializedScriptableObject
    {
        public const string BodyKey = "Body";
        DataManager m_DataManager;
        /// <summary>
        /// Fetched from Manager the first time it is needed, then cached.
        /// </summary>
        public DataManager DataManager {
            get {
                if (m_DataManager == null) {
                    m_DataManager = Manager.GetManager<DataManager> ();
                }

                return m_DataManager;
            }
        }

        #region Primary Data

        [FoldoutGroup ("Primary")] [ReadOnly, OnValueChanged ("OnDataChanged", true)] public int linkedCarId;
        [FoldoutGroup ("Primary")] [OnValueChanged ("OnDataChanged", true)] public bool isUnlocked;
        [FoldoutGroup ("Primary")] [OnValueChanged ("OnDataChanged", true)] public Color bodyColor = Color.white;
        [FoldoutGroup ("Primary")] [OnValueChanged ("OnDataChanged", true)]public int unlockPrice;
        [FoldoutGroup ("Primary")] [OnValueChanged ("OnDataChanged", true)]public PaintMaterialType materialType;

        #endregion

        #region Visual Upgrades
        [FoldoutGroup ("Visual Upgrades")] [OnValueChanged ("OnDataChanged", true)] public int installedBodyIndex;
        [FoldoutGroup ("Visual Upgrades")] [OnValueChanged ("OnDataChanged", true)] public string unlockedBodyIndex = "0";
        [FoldoutGroup ("Visual Upgrades")] [OnValueChanged ("OnDataChanged", true)] public List<Dictionary<string,int>> visualUpgrades;
        [FoldoutGroup ("Visual Upgrades")] [OnValueChanged ("OnDataChanged", true)] public List<Dictionary<string,string>> unlockedVisualUpgrades;
        [FoldoutGroup ("Visual Upgrades")] [OnValueChanged ("OnDataChanged", true)] public TuneSettings tuneSettingData;

        #endregion

        #region Performance Upgrades

        [FoldoutGroup ("Performance Upgrades")][OnValueChanged ("OnDataChanged", true)] public List<EngineData> engineData;
        [FoldoutGroup ("Performance Upgrades")] [OnValueChanged ("OnDataChanged", true)] public int installedEngineIndex;
        [FoldoutGroup ("Performance Upgrades")] [OnValueChanged ("OnDataChanged", true)] public int lastInstalledEngineIndex;

        #endregion
        
        #region Car Performance Stats

        [FoldoutGroup ("Car Performance Stats")] [OnValueChanged ("OnDataChanged", true)] public TestDrivePerformance testDrivePerformance;

        #endregion

        #region Constructors
        /// <summary>
        /// JSON template whose visual-upgrade keys PatchData treats as the full set a saved config
        /// should have.
        /// </summary>
        [ReadOnly, TitleAttribute("Default Data")] public string m_DefaultData;

        /// <summary>
        /// Marked NonSerialized so it is never written to JSON; once PatchData sets it, this
        /// instance is never patched again.
        /// </summary>
        [System.NonSerialized] bool patched;

        #endregion Constructors

        public CarConfigData DeepCopy()
        {
            // This is a shallow copy, so the upgrade lists and dictionaries stay shared with the
            // original.
            return (CarConfigData)MemberwiseClone ();
        }


        public void SaveConfig()
        {
            // Writes the full JSON, including m_DefaultData, and raises the data-change event; the
            // string overload stores the text as given and raises nothing.
            ObscuredPrefs.SetString (DataManager.gameLaunchType + "CarConfig_" + linkedCarId, JsonUtility.ToJson(this));
            DataManager.RaiseOnDataChange();
        }

        public void SaveConfig(string data)
        {
            ObscuredPrefs.SetString (DataManager.gameLaunchType + "CarConfig_" + linkedCarId, data);
        }

        public CarConfigData GetConfig(bool applyPatch = true)
        {
           
            // If nothing is stored yet, this object's current JSON is the fallback, so the load
            // simply reapplies the current state.
            string data = ObscuredPrefs.GetString (DataManager.gameLaunchType + "CarConfig_" + linkedCarId, JsonUtility.ToJson(this));
            return Deserialize (data, applyPatch);
        }

        public string GetSerializeText(bool applyPatch = true)
        {
            // Returns the stored text, or this object's JSON if nothing is stored, without
            // patching; applyPatch has no effect here.
            return ObscuredPrefs.GetString (DataManager.gameLaunchType +"CarConfig_" + linkedCarId, JsonUtility.ToJson(this));
        }

        public CarConfigData Deserialize(string serializedData, bool applyPatch = true)
        {
            // Saved first so the overwrite below cannot replace the template with whatever
            // m_DefaultData the stored JSON contains.
            string tempDefaultData = m_DefaultData;


            if (!patched && applyPatch)
            {
                // PatchData can also rewrite the stored prefs entry as a side effect.
                serializedData = PatchData (serializedData);
            }
            // Fills this instance in place, and the method returns this same object rather than a
            // copy.
            JsonUtility.FromJsonOverwrite (serializedData, this);

            m_DefaultData = tempDefaultData;

            return this;
        }

        public string Serialize()
        {
            string tempDefaultData = m_DefaultData;

            // Blanked so the template is not embedded in the output, then restored right after.
            m_DefaultData = string.Empty;

            string jsonData = JsonUtility.ToJson (this);
            m_DefaultData = tempDefaultData;
            return jsonData;
        }

        public void SetMaterialType(string materialName)
        {
            // Matches enum names exactly, so case matters; if no name matches, materialType keeps
            // its old value.
            System.Array paintMaterialTypes = System.Enum.GetValues(typeof(PaintMaterialType));
            foreach (PaintMaterialType paintMaterialType in paintMaterialTypes)
            {
                if(paintMaterialType.ToString() == materialName)
                    materialType = paintMaterialType;
            }
        }

        string PatchData(string serializedData)
        {
            string data = serializedData;

            // Both configs are parsed into temporary instances so the merge never touches this
            // object.
            CarConfigData carConfig = ScriptableObject.CreateInstance<CarConfigData> ();
            CarConfigData defaultCarConfig = ScriptableObject.CreateInstance<CarConfigData>();

            JsonUtility.FromJsonOverwrite (serializedData, carConfig);
            JsonUtility.FromJsonOverwrite (m_DefaultData, defaultCarConfig);

            bool isManipulated = false;

            // For example, if the template has three dictionaries and the stored data has two, the
            // third is appended whole. For the first two, keys are compared only when the key
            // counts differ, and each missing key is added with its template value. Keys that
            // already exist keep their stored values.
            for (int i = 0; i < defaultCarConfig.visualUpgrades.Count; i++) 
            {
                if (i < carConfig.visualUpgrades.Count) {
                    if (carConfig.visualUpgrades [i].Keys.Count != defaultCarConfig.visualUpgrades [i].Keys.Count) {
                        foreach (var obj in defaultCarConfig.visualUpgrades[i])
                        {
                            if(!carConfig.visualUpgrades [i].ContainsKey(obj.Key))
                            {
                                isManipulated = true;
                                carConfig.visualUpgrades [i].Add (obj.Key, obj.Value);
                            }
                        }
                    }
                } else {
                    isManipulated = true;
                    // The template's dictionary object itself is appended.
                    carConfig.visualUpgrades.Add (defaultCarConfig.visualUpgrades [i]);
                }
            }

            // This uses the same merge rule as visualUpgrades, applied to the unlocked-state
            // dictionaries.
            for (int i = 0; i < defaultCarConfig.unlockedVisualUpgrades.Count; i++) 
            {
                if (i < carConfig.unlockedVisualUpgrades.Count) {
                    if (carConfig.unlockedVisualUpgrades [i].Keys.Count != defaultCarConfig.unlockedVisualUpgrades [i].Keys.Count) {
                        foreach (var obj in defaultCarConfig.unlockedVisualUpgrades[i])
                        {
                            if(!carConfig.unlockedVisualUpgrades [i].ContainsKey(obj.Key))
                            {
                                isManipulated = true;
                                carConfig.unlockedVisualUpgrades [i].Add (obj.Key, obj.Value);
                            }
                        }
                    }
                } else {
                    isManipulated = true;
                    carConfig.unlockedVisualUpgrades.Add (defaultCarConfig.unlockedVisualUpgrades [i]);
                }
            }

            // The stored entry is rewritten only when a key or dictionary was actually added.
            if (isManipulated) {
                data = JsonUtility.ToJson (carConfig);
                ObscuredPrefs.SetString (DataManager.gameLaunchType + "CarConfig_" + linkedCarId, data);
            }

            // This is set even when nothing was merged, so the comparison runs once per instance.
            patched = true;

            return data;
        }

        public string GetUnlockedVisualUpgradesData(string key)
        {
            // "Body" reads the separate unlockedBodyIndex string; any other key must exist in the
            // dictionary for the installed body, or the indexer throws KeyNotFoundException.
            if (key == BodyKey)
                return unlockedBodyIndex;
            
            return unlockedVisualUpgrades[installedBodyIndex][key];
        }

        public void SetUnlockedVisualUpgradesData(string key, string value)
        {
            // A key other than "Body" is added or overwritten in the dictionary for the currently
            // installed body.
            if (key == BodyKey)
                unlockedBodyIndex = value;
            else
                unlockedVisualUpgrades [installedBodyIndex] [key] = value;
        }

        public int GetVisualUpgradeID(string visualUpgradeKey)
        {
            if (visualUpgradeKey == BodyKey)
                return installedBodyIndex;
                
            // "Body" gives the installed body index; other keys return the level stored for the
            // installed body and throw if the key is absent.
            return visualUpgrades [installedBodyIndex] [visualUpgradeKey];
        }

#region Editor
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public void OnDataChanged()
    {
        
    }

    public string EditorSerialize(CarConfig carConfig)
    {
        return JsonUtility.ToJson (carConfig);
    }

    public void SetDefaultData()
    {
    }

#endregion
    
    }
    /// <summary>
    /// Unlock flag and four upgrade levels for a single engine entry.
    /// </summary>
    [System.Serializable]
    public class EngineData
    {
        public bool isUnlocked;
        public int engineUpgrade;
        public int intakeUpgrade;
        public int transmissionUpgrade;
        public int turboUpgrade;
    }

    [System.Serializable]
    public class TuneSettings
    {
        public int frontTireCamber;
        public int rearTireCamber;
        public int frontTireTrackWidth;
        public int rearTireTrackWidth;
    }

    [System.Serializable]
    public class TestDrivePerformance
    {
        //Best time are in seconds
        public float bestQuaterTime, bestHalfTime, bestCompleteTime, bestTo100Time, bestHighSpeedTime;
        //Best speed are in km/h
        public float quaterSpeed, halfSpeed; 
    }
}
