/*
 * Describes one car as an asset: its id, name strings, the resource names for its preview sprite,
 * its performance and visual upgrade definitions, wheel settings per axle and a linked
 * CarConfigData. It can save itself as JSON into ObscuredPrefs under "CarConfig_" plus its id.
 * Deserialize builds a fresh instance from such JSON.
 */
using System.Collections.Generic;
using FenteRel.CSD.Utility;
using Sirenix.OdinInspector;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using FenteRel.Upgrades;

namespace FenteRel.CSD.Data
{
    [Serializable]
    [CreateAssetMenu (menuName ="CSD/Car Config")]
    public class CarConfig : SerializedScriptableObject
    {
        [ReadOnly, TabGroup("Primary")] public int id;
        [TabGroup ("Primary")] public bool isStreamingAsset;
        [TabGroup ("Primary")] public string carName;
        [TabGroup ("Primary")] public string carNameVisual;
        [TabGroup ("Primary")] public string carNameShort;
        [TabGroup ("Primary")] public string carLogo;
        [TabGroup ("Primary")] public string previewSprite;
        [FoldoutGroup("Performance Upgrades")] public List<Engine> engine;
        [FoldoutGroup("Visual Upgrades")] public VehicleVisualUpgrade bodyUpgrade;
        [FoldoutGroup("Visual Upgrades")] public VehiclePartUpgrade paintColorUpgrade;
        [FoldoutGroup("Visual Upgrades")] public VehiclePartUpgrade paintMaterialUpgrade;
        [FoldoutGroup("Car Data")] public CarConfigData carConfigData;
        [TabGroup ("Wheels")] public Dictionary<WheelAxle, WheelConfig> wheelsConfig;
        public Sprite PreviewSprite
        {
            // Loads on every access from the path "<carName>/Renders/UI/<previewSprite>";
            // Resources.Load gives null when nothing is found there.
            get { return Resources.Load<Sprite> (carName + "/Renders/UI/" + previewSprite);}
        }

        public Dictionary<string, VehicleVisualUpgrade> VisualUpgrades
        {
            // Takes the body part at carConfigData.installedBodyIndex. The cast throws if that
            // part is not a VehicleBodyUpgrade, and an index outside the parts list also throws.
            get{ return ((VehicleBodyUpgrade)bodyUpgrade.parts[carConfigData.installedBodyIndex]).visualUpgrades;}
        }

        public void SaveConfig()
        {
            ObscuredPrefs.SetString ("CarConfig_" + id, JsonUtility.ToJson(this));
        }

        public CarConfig DeepCopy()
        {
            // MemberwiseClone is shallow, so the copy shares its lists, dictionaries and
            // referenced assets with the source.
            return (CarConfig)MemberwiseClone ();
        }

        public static CarConfig Deserialize(string serializedData)
        {
            CarConfig output = ScriptableObject.CreateInstance<CarConfig> ();
            // A ScriptableObject has to be created through CreateInstance and then filled by
            // overwrite; fields missing from the JSON keep the new instance's defaults.
            JsonUtility.FromJsonOverwrite (serializedData, output);
            return output;
        }

        public static string Serialize(CarConfig carConfig)
        {
            return JsonUtility.ToJson (carConfig);
        }

        public static string EditorSerialize(CarConfig carConfig)
        {
            return JsonUtility.ToJson (carConfig);
        }
    }
}
