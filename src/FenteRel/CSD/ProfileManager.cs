/*
 * Chooses, connects and cloud-syncs the player's profile. Start reads the last profile type from
 * ObscuredPrefs and either shows the login view or connects that profile. Once connected, a
 * non-guest profile fetches its saved data from the web API, and static events carry the result to
 * the handlers this manager subscribes in Awake. The current profile holds the version last seen
 * in the cloud. Comparing it with the DataManager's game data version decides whether to offer a
 * download, upload local data or do nothing. Saves run on pause, and only when local data is newer
 * than that cloud version.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FenteRel.CSD.Profiles;
using System;
using FenteRel.CSD.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace FenteRel.CSD
{ 
    public class ProfileManager : Manager
    {
        #region Events

        public delegate void OnGameProfileConnected();
        public static event OnGameProfileConnected onGameProfileConnected;

        public static void RaiseOnGameProfileConnected()
        {
            if (onGameProfileConnected != null)
            {
                onGameProfileConnected();
            }
        }

        public delegate void OnProfileDataLoaded(ProfileData data);
        public static event OnProfileDataLoaded onProfileDataLoaded;

        public static void RaiseOnProfileDataLoaded(ProfileData data)
        {
            if (onProfileDataLoaded != null)
            {
                onProfileDataLoaded(data);
            }
        }

        public delegate void OnNoProfileData();
        public static event OnNoProfileData onNoProfileData;

        public static void RaiseOnNoProfileData()
        {
            if (onNoProfileData != null)
            {
                onNoProfileData();
            }
        }

        public delegate void OnProfileDataSaved(bool isSuccess);
        public static event OnProfileDataSaved onProfileDataSaved;

        public static void RaiseOnProfileDataSaved(bool isSuccess)
        {
            if (onProfileDataSaved != null)
            {
                onProfileDataSaved(isSuccess);
            }
        }

        #endregion

        /// <summary>
        /// Persisted in ObscuredPrefs under "ProfileType", so the choice survives restarts; None,
        /// the value when nothing is stored, makes Start show the login view.
        /// </summary>
        public ProfileType ProfileType { get { return (ProfileType)ObscuredPrefs.GetInt("ProfileType", (int)ProfileType.None); } set { ObscuredPrefs.SetInt("ProfileType", (int)value); } }

        public Profile currentProfile;
        public Dictionary<ProfileType, Profile> profiles = new Dictionary<ProfileType, Profile>();

        public string fetchDataWebAPILink;
        public string saveDataWebAPILink;
        public ObscuredString headerAuthorization;

        /// <summary>
        /// Holds a newer cloud copy while the update dialog is open; the confirm and cancel
        /// handlers read it and then clear it.
        /// </summary>
        private ProfileData downloadedData;



        private void ProfileManager_onProfileDataSaved(bool isSuccess)
        {
            if (isSuccess)
            {
                // After a successful upload the cloud matches local data, so SaveProfile skips
                // further uploads until GameDataVersion rises again.
                currentProfile.profileDataVerison = DataManager.GameDataVersion;
            }
        }

        private void OnConfirmDataUpdate()
        {
            // LoadProfileData also sets GameDataVersion to the downloaded version, which equals
            // the recorded cloud version, so the next SaveProfile uploads nothing.
            downloadedData.LoadProfileData();
            downloadedData = null;

            SceneManager.LoadGarageScene();
        }

        private void OnCancelDataUpdate()
        {
            // Keeping local data: the local version is recorded as the cloud's, and the game
            // version is raised to the downloaded one. SaveProfile then sees an older cloud and
            // uploads local data stamped with the newer number. Example: local 1.5, cloud 1.8
            // gives profile version 1.5 and game version 1.8, and since 1.5 < 1.8 the upload runs.
            currentProfile.profileDataVerison = DataManager.GameDataVersion;
            DataManager.GameDataVersion = downloadedData.dataVersion;
            downloadedData = null;

            SaveProfile();
        }

        private void ProfileManager_onProfileDataLoaded(ProfileData data)
        {
            // Recorded first so that SaveProfile in the branch below compares against the cloud's
            // version. With local 1.5 and cloud 1.2, 1.2 < 1.5, so the local data is uploaded.
            currentProfile.profileDataVerison = data.dataVersion;

            //Lower Version => Downlaoded Higher
            if (DataManager.GameDataVersion < data.dataVersion)
            {
                Debug.Log("Profile -> : NeedToUpdateData");

                downloadedData = data;
                // Confirm replaces local data with the download and reloads the garage; cancel
                // keeps local data and uploads it over the cloud copy.
                GlobalUIManager.GetView<MessageView>().Show("NEED TO UPDATE DATA DETAIL", "NEED TO UPDATE DATA TITLE", 0.0f,
                    OnConfirmDataUpdate, OnCancelDataUpdate, DialogType.CONFIRM);
                
            }
            //Higher Version => Downloaded Lower
            else if (DataManager.GameDataVersion > data.dataVersion)
            {
                Debug.Log("Profile -> : Updating Data");

                SaveProfile();

                currentProfile.profileDataVerison = data.dataVersion;
            }
            else //Same Version
            {
                Debug.Log("Profile -> : Data Is Upto Date");

                currentProfile.profileDataVerison = DataManager.GameDataVersion;
            }
        }

        private void ProfileManager_onNoProfileData()
        {
        }

        public override void Awake()
        {
            base.Awake();
            
            RegisterDelegates();
            InitializeAllProfiles();
        }

        private void Update()
        {
            // Pressing U runs the same save path as the app being paused.
            if (Input.GetKeyDown(KeyCode.U))
            {
                OnApplicationPause(true);
            }
        }

        public void Start()
        {
            CheckProfile(ProfileType);            
        }

        private void OnApplicationPause(bool isPause)
        {
            // Unity calls this on both pause and resume; only pausing saves.
            if (isPause)
            {
                SaveProfile();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        

        #region Private Methods

        public void CheckProfile(ProfileType type)
        {
            if (type == ProfileType.None)
            {
                StartCoroutine("SelectProfile");
            }
            else
            {
                // The type must be a key in profiles, or the indexer throws.
                SetProfile(profiles[type]);
            }
        }

        public void OnProfileSelect(ProfileType type)
        {
            CheckProfile(type);   
        }

        public void SaveProfile()
        {
            // Nothing is uploaded before a profile is set, for guests, or for a profile that is
            // not connected.
            if (currentProfile != null && currentProfile.ProfileType != ProfileType.Guest && currentProfile.isConnected)
            {
                if (currentProfile.profileDataVerison < DataManager.GameDataVersion)
                {
                    StartCoroutine(SaveProfileData());
                }
            }
        }

        private void RegisterDelegates()
        {
            // The events are static; these handlers turn load and save results into version
            // bookkeeping on this instance's current profile.
            onNoProfileData += ProfileManager_onNoProfileData;
            onProfileDataLoaded += ProfileManager_onProfileDataLoaded;
            onProfileDataSaved += ProfileManager_onProfileDataSaved;
        }

        private void InitializeAllProfiles()
        {
            foreach (KeyValuePair<ProfileType, Profile> item in profiles)
            {
                item.Value.Init();
            }
        }

        private void SetProfile(Profile profile)
        {
            currentProfile = profile;

            // Connect reports back through one of the two callbacks; an already connected profile
            // goes straight to the connected path.
            if (!currentProfile.isConnected)
            {
                currentProfile.Connect(OnProfileConnected, OnProfileConnectionFailed);
            }
            else
            {
                OnProfileConnected();
            }
        }
        #endregion


        #region Coroutines

        IEnumerator SelectProfile()
        {
            // The login view is shown only once an event system exists, and then only after one
            // more second.
            while (!View.CurrentEventSystem)
            {
                yield return null;
            }

            yield return new WaitForSeconds(1);

            GlobalUIManager.ShowView<GameLoginView>();
        }

        void OnProfileConnected()
        {
            Debug.Log("Profile Name : " + currentProfile.profileName + " : " + currentProfile.profileID);

            // Stored so that the next Start connects this profile without showing the login view.
            ProfileType = currentProfile.ProfileType;

            // A saved user name is kept unless it is empty or "guest" in any letter case.
            if (string.IsNullOrEmpty(DataManager.UserName) || DataManager.UserName.ToLower().Equals("guest"))
            {
                DataManager.UserName = currentProfile.profileName;
            }

            if (ProfileType != ProfileType.Guest && ProfileType != ProfileType.None)
            {
                // Stopping the fetch by name first means a reconnect restarts it rather than
                // running two fetches at once.
                StopCoroutine("LoadProfileData");
                StartCoroutine("LoadProfileData");
            }

            GlobalUIManager.HideView<GameLoginView>();

            RaiseOnGameProfileConnected();
        }

        void OnProfileConnectionFailed()
        {
            if (currentProfile.ProfileType == ProfileType.GameCenter)
            {
                GlobalUIManager.GetView<MessageView>().Show("GAME CENTER ENABLE INFO", "FAILED", 0, null, null, DialogType.MESSAGE);
            }

            Debug.Log("Profile Connection Failed");
        }



        IEnumerator LoadProfileData()
        {
            WWWForm form = new WWWForm();
            form.AddField("type", currentProfile.apiFieldID);
            form.AddField("id", currentProfile.profileID);
  

            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", headerAuthorization.ToString());

            WWW www = new WWW(fetchDataWebAPILink, form.data, header);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                try
                {
                    // The response must be a JSON object with a "data" entry whose text is the
                    // profile JSON; an optional "id" entry is kept as the profile's database id.
                    var returnValue =  ANMiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

                    if (returnValue != null && returnValue.ContainsKey("data"))
                    {
                        var data = JsonConvert.DeserializeObject<ProfileData>(returnValue["data"].ToString());

                        if (returnValue != null && returnValue.ContainsKey("id"))
                        {
                            currentProfile.dbProfileID = returnValue["id"].ToString();
                        }

                        RaiseOnProfileDataLoaded(data);

                        Debug.Log("Profile -> : Profile Loaded Success");
                    }
                    else
                    {
                        RaiseOnNoProfileData();
                        Debug.Log("Profile -> : No Data Found");
                    }
                }
                catch(Exception e)
                {
                    // A malformed response is reported as no saved data, but it tells nothing of
                    // the cloud copy's version: as after a network error, nothing is uploaded over
                    // it until a later load succeeds.
                    RaiseOnNoProfileData();
                    currentProfile.profileDataVerison = float.MaxValue;

                    Debug.Log("Profile -> : Exception in Data : " + e);
                }
            }
            else
            {
                // On a network error no event is raised; the cloud copy's version is unknown, so
                // SaveProfile uploads nothing over it until a later load succeeds.
                currentProfile.profileDataVerison = float.MaxValue;
                Debug.Log("Profile -> : Data fetching failed : " + www.error);
            }
        }

        IEnumerator SaveProfileData()
        {
            Debug.Log("Profile -> : Saving Profile");

            WWWForm form = new WWWForm();
            // Unlike the fetch, the save form posts the profile id under a field named by
            // apiFieldID.
            form.AddField(currentProfile.apiFieldID, currentProfile.profileID);

            ProfileData data = new ProfileData();
            // A fresh instance, so its dictionaries are empty for SetProfileData's Add calls; it
            // is stamped with the current GameDataVersion.
            data.SetProfileData();

            string json = JsonConvert.SerializeObject(data);

            form.AddField("data", json);

            Dictionary<string, string> header = new Dictionary<string, string>();
            header.Add("Authorization", headerAuthorization.ToString());

            WWW www = new WWW(saveDataWebAPILink, form.data, header);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Profile -> : Data Saving Success : " + www.text);
                // On success the saved handler sets the cloud version to the game version. On
                // failure it stays below the game version, so the next pause tries again.
                RaiseOnProfileDataSaved(true);
            }
            else
            {
                Debug.Log("Profile -> : Data Saving Error : " + www.error);
                RaiseOnProfileDataSaved(false);
            }
        }

        #endregion
    }
}
