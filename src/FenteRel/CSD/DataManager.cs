using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using com.FenteRel.Network;
using Newtonsoft.Json;
using FenteRel.CSD.Data;
using FenteRel.Upgrades;
using UnityEngine;

namespace FenteRel.CSD
{
    public class DataManager : Manager
    {
        public CarContainer carContainer;
        public GameMode selectedGameMode;
        public Currency currencies;		
        /// <summary>
        /// Prefix for most prefs keys below. Changing it makes those getters read a fresh, empty
        /// set of keys.
        /// </summary>
        public string gameLaunchType = "Beta_";

        public delegate void OnDataChange();

        /// <summary>
        /// Static, so every subscriber hears changes from any caller of RaiseOnDataChange. This
        /// instance subscribes in Awake to bump GameDataVersion.
        /// </summary>
        public static event OnDataChange onDataChange;

        /// <summary>
        /// One entry per unlocked car that still has at least one locked visual part. Built by
        /// InitLockPart and shrunk by RemovePartFormLockList.
        /// </summary>
        List<LockPartsDetail> lockVisuleParts;

        public static void RaiseOnDataChange() { if (onDataChange != null) { onDataChange(); } }

        /// <summary>
        /// Raised by 0.0001 on each data-change event, so a higher stored value means more changes
        /// have been recorded under this launch type.
        /// </summary>
        public ObscuredFloat GameDataVersion
        {
            get
            {
                return ObscuredPrefs.GetFloat(gameLaunchType+ "GameDataVersion", 0f);
            }
            set
            {
                ObscuredPrefs.SetFloat(gameLaunchType + "GameDataVersion", value);
            }
        }

        public ObscuredInt DragRaceWinCount
        {
            get
            {
                return ObscuredPrefs.GetInt(gameLaunchType + "DragRaceWinCount", 0);
            }
            set
            {
                ObscuredPrefs.SetInt(gameLaunchType + "DragRaceWinCount", value);
            }
        }

        public ObscuredInt SelectedCarID
        {
            // If nothing has been saved yet, the default is the id of the first car config, so
            // carContainer must have at least one config.
            get { return  ObscuredPrefs.GetInt(gameLaunchType+"SelectedCar", carContainer.carConfigs[0].id); }
            set { ObscuredPrefs.SetInt(gameLaunchType + "SelectedCar", value); }
        }

        public bool IsTutorialPlayed
        {
            get { return ObscuredPrefs.GetBool(gameLaunchType + "IsTutorialPlayed", false); }
            set { ObscuredPrefs.SetBool(gameLaunchType + "IsTutorialPlayed", value); }
        }

        public Dictionary<string, int> GameSettingsData
        {
            get
            {
                // An empty or missing stored string falls back to freshly computed defaults rather
                // than an empty dictionary.
                string gameSettingData = ObscuredPrefs.GetString(gameLaunchType + "GameSettings", string.Empty);
                if (string.IsNullOrEmpty(gameSettingData))
                {
                    return GetDefaultGameSettingData();
                }
                else
                {
                    // A saved dictionary is returned as stored. Keys added to the defaults later
                    // are not merged into it.
                    return JsonConvert.DeserializeObject<Dictionary<string, int>>(gameSettingData);                    
                }
            }
            set
            {                
                ObscuredPrefs.SetString(gameLaunchType + "GameSettings", JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Recomputed on every read, so it reflects the current device's memory and language rather
        /// than what was saved.
        /// </summary>
        public Dictionary<string, int> DefaultGameSettingData
        {
            get
            {
                return GetDefaultGameSettingData();
            }
        }

        public string UserName
        {
            get { return ObscuredPrefs.GetString(gameLaunchType + "UserName", string.Empty); }
            set { ObscuredPrefs.SetString(gameLaunchType + "UserName", value); }
        }

        /// <summary>
        /// Not prefixed with gameLaunchType, so this one flag is shared by all launch types and
        /// defaults to true.
        /// </summary>
        public bool IsBetaEnable
        {
            get { return ObscuredPrefs.GetBool("IsBetaEnable", true); }
            set { ObscuredPrefs.SetBool("IsBetaEnable", value); }
        }
        
        public string GetMultiplayerGameModeName()
        {
            // Initial value covers any mode not listed in the switch.
            string gameModeName = "Free Roam";
            switch (selectedGameMode)
            {
                case GameMode.FreeRoam:
                    gameModeName = "Free Roam";
                    break;
                case GameMode.DragRace:
                    gameModeName = "Drag Race";
                    break;             
                case GameMode.ClimbingChallenge:
                    gameModeName = "Climbing Challenge";
                    break;
            }
            return gameModeName;
        }

        public int GetMultiplayerMaxRoomPlayer()
        {
            // Modes not listed in the switch get 2 players.
            int maxPlayerForGamemode = 2;
            switch (selectedGameMode)
            {
                case GameMode.FreeRoam:
                    maxPlayerForGamemode = 6;
                    break;
                case GameMode.DragRace:
                    maxPlayerForGamemode = 2;
                    break;
                case GameMode.ClimbingChallenge:
                    maxPlayerForGamemode = 4;
                    break;
            }
            return maxPlayerForGamemode;
        }


        /// <summary>
        /// Builds lockVisuleParts only from cars whose config reports them unlocked. For each body
        /// part and visual upgrade key, it stores the part indexes not yet unlocked, grouped under
        /// the upgrade's display name.
        /// </summary>
        public void InitLockPart()
        {
            lockVisuleParts = new List<LockPartsDetail>();
            for (int i = 0; i < carContainer.carConfigs.Count; i++)
            {
                CarConfig carConfig = carContainer.carConfigs[i];
                CarConfigData carData = carConfig.carConfigData.GetConfig(true);
                // Cars that are still locked are skipped entirely, so their parts can never come
                // from GetRandomLockedVisualPart.
                if (carData.isUnlocked)
                {
                    // loop each part
                    LockPartsDetail carLockParts = new LockPartsDetail { carIndex = i };
                    lockVisuleParts.Add(carLockParts);
                    for (int j = 0; j < carConfig.bodyUpgrade.parts.Length; j++)
                    {
                        VehicleBodyUpgrade vehiclePart = (VehicleBodyUpgrade)carConfig.bodyUpgrade.parts[j];
                        List <string> keys = new List<string>(vehiclePart.visualUpgrades.Keys);
                        foreach (string key in keys)
                        {
                            string unlockedPart = carConfig.carConfigData.GetUnlockedVisualUpgradesData(key);
                            string partName = vehiclePart.visualUpgrades[key].name;
                            // The unlocked data is read as comma-separated integer indexes into
                            // that upgrade's parts array.
                            List<int> partsIndexes = unlockedPart.Split(',').Select(int.Parse).ToList();
                            List<int> lockedParts =CreateNumberList(vehiclePart.visualUpgrades[key].parts.Length, partsIndexes);
                            // The dictionary is keyed by display name, so if two body parts share
                            // an upgrade name, only the first one's locked list is kept.
                            if (lockedParts.Count>0 && !carLockParts.lockpart.ContainsKey(partName))
                            {
                                List<LoackPartsDetailHelper> perPartHelper = new List<LoackPartsDetailHelper>();
                                for (int n = 0; n < lockedParts.Count; n++)
                                {
                                    // Each helper records the body-part index and the original
                                    // config key, because the dictionary key holds only the
                                    // display name.
                                    perPartHelper.Add(new LoackPartsDetailHelper { partId = lockedParts[n], partName= vehiclePart.visualUpgrades[key].parts[lockedParts[n]].name, carBodyId = j,dataConfigKey=key});
                                }
                                carLockParts.lockpart.Add(partName, perPartHelper);

                            }                            
                        }

                    }
                    // Dropping cars with nothing locked means every entry left has at least one
                    // non-empty list. The random picker relies on this.
                    if (carLockParts.lockpart.Count==0)
                    {
                        lockVisuleParts.Remove(carLockParts);
                    }
                }                 
            }
        }


        /// <summary>
        /// Returns null once every locked part has been handed out. Otherwise it picks a car entry,
        /// then an upgrade group, then a part, each uniformly at random, so parts in small groups
        /// are more likely to be drawn than parts in large ones.
        /// </summary>
        public LockPartData GetRandomLockedVisualPart()
        {
            if (lockVisuleParts.Count==0)
            {
                return null;
            }
            LockPartData partData = new LockPartData();
            int lockIndex = UnityEngine.Random.Range(0, lockVisuleParts.Count);
            partData.carId = lockVisuleParts[lockIndex].carIndex;
            int partDataCount = UnityEngine.Random.Range(0, lockVisuleParts[lockIndex].lockpart.Count);
            // partKey here is the upgrade display name, used both in the sprite path and as
            // partName. The config key is kept in details.dataConfigKey.
            partData.partKey =lockVisuleParts[lockIndex].lockpart.ElementAt(partDataCount).Key;

            var partDataValue = lockVisuleParts[lockIndex].lockpart.ElementAt(partDataCount).Value;
            int randomPartId = UnityEngine.Random.Range(0, partDataValue.Count);
            partData.partID = partDataValue[randomPartId].partId;
            partData.details = partDataValue[randomPartId];

            partData.partSpritePath = carContainer.carConfigs[partData.carId].carName + "/V - Upgrades/" + partData.partKey + "/Renders/"+ partData.details.partName;
            partData.partName = partData.partKey;
            
            // Removes the drawn part so the next call cannot return it. lockIndex is a position in
            // lockVisuleParts, not a car id.
            RemovePartFormLockList(lockIndex, partData.partKey, partData.details);
            return partData;
        }


        /// <summary>
        /// Picks a random car, body part, upgrade and part without looking at lock state, so it can
        /// return parts the player already owns or parts of locked cars.
        /// </summary>
        public LockPartData GetRandomPart()
        {
            LockPartData partData = new LockPartData();
            partData.carId = UnityEngine.Random.Range(0, carContainer.carConfigs.Count);
            CarConfig carConfig = carContainer.carConfigs[partData.carId];
            CarConfigData carData = carConfig.carConfigData.GetConfig(true);

            int bodyId = UnityEngine.Random.Range(0, carConfig.bodyUpgrade.parts.Length);

            VehicleBodyUpgrade vehiclePart = (VehicleBodyUpgrade)carConfig.bodyUpgrade.parts[bodyId];
            partData.partKey = vehiclePart.visualUpgrades.ElementAt(UnityEngine.Random.Range(0, vehiclePart.visualUpgrades.Count)).Key;
            // The upper bound of the integer Random.Range is exclusive and the lower bound is 1,
            // so index 0 is never chosen. An upgrade with 3 parts yields 1 or 2.
            partData.partID = UnityEngine.Random.Range(1,vehiclePart.visualUpgrades[partData.partKey].parts.Length);
            partData.partSpritePath = carContainer.carConfigs[partData.carId].carName + "/V - Upgrades/" + vehiclePart.visualUpgrades[partData.partKey].name + "/Renders/"+ vehiclePart.visualUpgrades[partData.partKey].parts[partData.partID].name;
            partData.partName = partData.partKey;

            return partData;
        }


        /// <summary>
        /// Removes the helper by reference, then drops the group if it is empty, then drops the car
        /// entry if it has no groups left. This keeps the invariant set by InitLockPart.
        /// </summary>
        void RemovePartFormLockList(int carid,string partKey,LoackPartsDetailHelper partId)
        {
            lockVisuleParts[carid].lockpart[partKey].Remove(partId);
            if (lockVisuleParts[carid].lockpart[partKey].Count == 0)
            {
               lockVisuleParts[carid].lockpart.Remove(partKey);
            }

            if (lockVisuleParts[carid].lockpart.Count == 0)
            {
                lockVisuleParts.RemoveAt(carid);
            }
        }



        /// <summary>
        /// Lists the indexes from 1 to number minus 1 that are not in partsIndexes. Index 0 is
        /// never treated as locked. For example, number 5 with partsIndexes [0,2] gives [1,3,4].
        /// </summary>
        List<int> CreateNumberList(int number, List<int> partsIndexes)
        {
            List<int> parts = new List<int>();
            for (int i = 1; i < number; i++)
            {
                if (!partsIndexes.Contains(i))
                {
                    parts.Add(i);
                }
            }
            return parts;
        }


        private Dictionary<string, int> GetDefaultGameSettingData()
        {
            // Quality and refresh entries follow the device's memory, and language follows the
            // system language. The other values are fixed starting choices.
            return new Dictionary<string, int>()
            {
                {"EnvironmentSettings", GetQualityLevelAccordingToDeviceConfig()},
                {"TextureQualitySettings", GetQualityLevelAccordingToDeviceConfig()},
                {"RefreshRateSettings", GetRefreshRateAccordingToDeviceConfig()},
                {"SoundSettings", 10},
                {"MusicSettings", 10},
                {"LanguageSettings", GetDeviceLanguageIndex()},
                {"SelectedGameControllerMode", 0},
                {"SelectedSteeringControl", 1},
                {"SelectedThrottleControl", 0},
                {"SelectedGearControl", 0}
            };
        }

        private void CheckAndLoginToNetwork()
        {
            // Does nothing until a user name has been saved. Otherwise it sets the Photon nickname
            // and connects only if not already connected, so repeated calls do not reconnect.
            if (!string.IsNullOrEmpty(UserName))
            {
                PhotonNetwork.player.NickName = UserName;
                if (!NetworkManager.Instance.IsConnectedToPhoton()) { NetworkManager.Instance.Connect(UserName); }
            }
        }

        private int GetQualityLevelAccordingToDeviceConfig()
        {            
            // Both memory sizes are in megabytes. For example, 3072 system and 2048 graphics give
            // 2, 1536 and 1024 give 1, and 4096 with 512 graphics gives 0, because both tiers need
            // at least 1024 graphics memory.
            if (SystemInfo.systemMemorySize >= 2048 && SystemInfo.graphicsMemorySize >= 1024)
            {
                return 2;
            }
            else if (SystemInfo.systemMemorySize >= 1024 && SystemInfo.graphicsMemorySize >= 1024)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        private int GetRefreshRateAccordingToDeviceConfig()
        {
            // Same thresholds as the quality level, shifted up by one, giving 3, 2 or 1.
            if (SystemInfo.systemMemorySize >= 2048 && SystemInfo.graphicsMemorySize >= 1024)
            {
                return 3;
            }
            else if (SystemInfo.systemMemorySize >= 1024 && SystemInfo.graphicsMemorySize >= 1024)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }

        private int GetDeviceLanguageIndex()
        {
            // Only Arabic maps to 1. Every other system language maps to 0.
            if (Application.systemLanguage == SystemLanguage.Arabic)
            {
                return 1;
            }
            return 0;
        }

        public override void Awake()
        {
            base.Awake();
            onDataChange += DataManager_onDataChange;
            // Runs in Awake so the locked-part list exists before any Start or later call draws
            // from it.
            InitLockPart();
        }

        private void DataManager_onDataChange()
        {
            // Each data change adds 0.0001 to the persisted version, which is written straight
            // back to prefs through the setter.
            GameDataVersion += 0.0001f;
        }

        private void Start()
        {
            // Subscribing covers later profile connections. The direct call covers a user name
            // that was already saved before this point.
            ProfileManager.onGameProfileConnected += CheckAndLoginToNetwork;
            CheckAndLoginToNetwork();
        }

        private void Update()
        {

        }

        static Func<string, int> ave;
    }
    public class LockPartsDetail
    {
        public int carIndex;
        /// <summary>
        /// Maps an upgrade display name to the parts of it that are still locked for this car.
        /// </summary>
        public Dictionary<string, List<LoackPartsDetailHelper>> lockpart = new Dictionary<string, List<LoackPartsDetailHelper>>();
    }
    public class LoackPartsDetailHelper
    {
        public string partName;
        public int partId;
        public int carBodyId;
        public string dataConfigKey;

    }
    public class LockPartData
    {
        public int carId;
        public string partKey;
        public int partID;
        public string partSpritePath;
        public string partName;
        /// <summary>
        /// The helper entry that was drawn. It gives the body-part index and config key needed to
        /// find the part in the car's data again.
        /// </summary>
        public LoackPartsDetailHelper details;
    }
}
