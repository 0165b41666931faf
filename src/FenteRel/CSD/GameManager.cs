/*
 * Top-level startup manager. Awake keeps the screen on, turns Unity logging on or off from
 * isLogEnabled and starts a server version check, which restarts each time the app resumes from
 * pause. Start loads the initial scene directly in the editor; on devices it plays the intro first
 * and loads the scene when the intro completes. The version check sends the authorization header,
 * compares the response's "android" number with androidVersion and offers an update prompt.
 * OnGameHack disconnects from Photon, freezes time, loads the hack scene and destroys the root
 * object.
 */
using FenteRel.CSD;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using ANMiniJSON;
using FenteRel.CSD.AI;
using FenteRel.CSD.UI;
using FenteRel.ScriptableFramework.Sound;
using FenteRel.ScriptableFramework.Variables;
using UnityEngine;
using FenteRel.VPExtensions;
using System;
using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;

namespace FenteRel.CSD
{
    /// <summary>
    /// Game manager class, master manager of all game states. Handling Entire Game.
    /// </summary>
    public class GameManager : Manager
    {

        public bool isLogEnabled;
        public bool isDragRaceAIEnabled;
        public DragRaceAiConfig dragRaceAiConfig;
        /// <summary>
        /// A compile-time constant; ShowBetaInfo does not read it.
        /// </summary>
        const bool beta = true;

        public string iosVersion;
        public string androidVersion;

        public string iosApplicationURL = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";
        public string androidApplicationURL = "http://play.google.com/store/apps/details?id=com.example.climbingsanddune3d1";
        public ObscuredString headerAuthorization;
        public override void Awake()
        {
            base.Awake();
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Debug.unityLogger.logEnabled = isLogEnabled;
            // Started by name so that OnApplicationPause can stop it by the same string; Unity
            // only stops string-started coroutines this way.
            StartCoroutine("WaitAndVarifyGameVersion");
        }

        void Start()
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
            {
                StartStandard();

            }
            else
            {
                StartIntro();
            }

        }

        public void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                // Stopping first keeps a single version request in flight after each resume.
                StopCoroutine("WaitAndVarifyGameVersion");
                StartCoroutine("WaitAndVarifyGameVersion");
            }
        }
      

        public void OnGameHack(string hackType)
        {
            PhotonNetwork.Disconnect();
            // A timeScale of 0 halts scaled gameplay before the scene switch.
            Time.timeScale = 0;
            SceneManager.LoadHackScene();
            // Destroying the root removes this manager's whole hierarchy along with it.
            Destroy(transform.root.gameObject);
            Debug.Log("Hack Detected : "+hackType);
        }

        void StartIntro()
        {
            GlobalUIManager.GetView<IntroView>().Show(OnCompleteIntro);

            GetManager<SoundManager>().PlayGarageMusic();

        }

        void StartStandard()
        {
            SceneManager.LoadInitialScene();
        }

        void ShowBetaInfo()
        {
            // The default of 1 makes the view show on the first call; storing 0 stops it from
            // showing again on this device.
            if (PlayerPrefs.GetInt("CSD_BETA", 1) == 1)
            {
                PlayerPrefs.SetInt("CSD_BETA", 0);
                GlobalUIManager.ShowView<BetaInfoView>();
            }
        }

        IEnumerator WaitAndVarifyGameVersion()
        {


            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Authorization", headerAuthorization);
            WWW www = new WWW("https://appservices.example/csd/version", null, headers);


            yield return www;

            // On a request error, the check ends with only a log line and no prompt.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Web eeror in Version Retriving : " + www.error);
                yield break;
            }


            if (!string.IsNullOrEmpty(www.text))
            {
                Dictionary<string, object> versionStorage = Json.Deserialize(www.text) as Dictionary<string, object>;

                if (versionStorage.ContainsKey("android"))
                {
                    // For example, a server value of 12 with androidVersion "11" gives 11 < 12 and
                    // shows the prompt, while equal or higher versions show nothing. Both values
                    // must parse as integers, or int.Parse throws.
                    int serverVersinon = int.Parse(versionStorage["android"].ToString());
                    int ourVersion = int.Parse(androidVersion);
                    if (ourVersion < serverVersinon)
                    {
                        GlobalUIManager.GetView<StaticMessageView>().Show("FOR BETTER GAME EXPERIENCE PLEASE UPDATE YOUR GAME", "UPDATE", OnConfirmUpdateButton);
                    }
                }
            }

        }
        public void OnConfirmUpdateButton()
        {
            Application.OpenURL(androidApplicationURL);
        }

        void OnCompleteIntro()
        {

            StartStandard();
            // The scene load starts first; the intro view is hidden one second later through a
            // DOTween delayed call.
            DOVirtual.DelayedCall(1, () =>
            {
                GlobalUIManager.GetView<IntroView>().Hide(false);
            });
        }

    }
}
