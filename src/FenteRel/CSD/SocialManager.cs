/*
 * Shares screenshots through the Android share sheet and opens social profiles, reporting
 * completion through static events after fixed delays. A share starts either from
 * TakeScreenShotAndShare, which captures the screen in a coroutine, or from SocialShareWithTexture
 * with a ready texture. Both store the purpose and end in GeneralShare, which writes a PNG, picks
 * the title by language and opens the share intent. The actual outcome is never observed:
 * coroutines wait two seconds after a share, or three after opening Instagram, and then raise the
 * events with the stored purpose. Profile links open the native app when
 * CheckIfAppIsPresentByPackageID finds it installed, and the web page otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace FenteRel.CSD
{
    public class SocialManager : Manager
    {
        public delegate void OnSocialFollowDone(string followPurpose);

        public delegate void OnSocialSharingDone(string sharePurpose);

        #region Public Properties

        public RawImage screenShotImage;

        #endregion

        #region Private Properties

        /// <summary>
        /// Texture for the pending share. The sharing-done coroutine destroys it and sets it to
        /// null two seconds after GeneralShare.
        /// </summary>
        private Texture2D imageToShare;
        /// <summary>
        /// Purposes are kept from the request until the delayed callback. A new request before the
        /// delay ends replaces them, so only the newest one is reported.
        /// </summary>
        private string    sharePurpose;
        private string    followPurpose;

        public string url        = "https://itunes.apple.com/ae/app/climbing-sand-dune-%D9%83%D9%86%D9%82-%D8%A7%D9%84%D8%AA%D8%B7%D8%B9%D9%8A%D8%B3/id886998934?mt=8";
        public string androidUrl = "https://play.google.com/store/apps/details?id=com.example.climbingsanddune3d1";
        /// <summary>
        /// Used whenever the current language code is anything other than ar.
        /// </summary>
        public string title      = "HI! Did you try this awesome game.";
        public string arabicTitle = "بالخيييير! العب معنا باللعبة اونلاين موجودين باللعبة هذه";
        #endregion

        public static event OnSocialSharingDone onSocialSharingDone;

        public static void RaiseOnSocialSharingDone(string sharePurpose)
        {
            if (SocialManager.onSocialSharingDone != null)
            {
                SocialManager.onSocialSharingDone(sharePurpose);
            }
        }

        public static event OnSocialFollowDone onSocialFollowDone;

        public static void RaiseOnSocialFollowDone(string followPurpose)
        {
            if (SocialManager.onSocialFollowDone != null)
            {
                SocialManager.onSocialFollowDone(followPurpose);
            }
        }

        #region Unity MonoBehaviour Functions

        public override void Awake()
        {
            base.Awake();


        }

        #endregion

        #region Public Functions

        /// <summary>
        /// uiCamera is turned off during the capture, so that camera's UI is left out of the
        /// screenshot.
        /// </summary>
        public void TakeScreenShotAndShare(string sharePurpose, Camera uiCamera)
        {
            this.sharePurpose = sharePurpose;
            StartCoroutine(CaptureScreenShot(uiCamera));
        }

        /// <summary>
        /// The manager takes ownership of the texture and destroys it after the share delay, so
        /// callers must not keep using it.
        /// </summary>
        public void SocialShareWithTexture(string sharePurpose, Texture2D screenShot)
        {
            Debug.Log("Sharing Requested");
            this.sharePurpose = sharePurpose;
            imageToShare      = screenShot;
            GeneralShare();
        }

        public void FollowOnTwitter()
        {
            if (CheckIfAppIsPresentByPackageID("com.twitter.android"))
            {
                Application.OpenURL("twitter://user?user_id=1000000001");
            }
            else
            {
                Application.OpenURL("https://twitter.com/exampledunegamer");
            }
        }

        public void FollowOnYoutube()
        {
            Application.OpenURL("youtube://www.youtube.com/channel/UCexampleDuneChannel0000");
        }

        /// <summary>
        /// Restarting the coroutine by name resets the three-second timer, so repeated taps raise
        /// the follow event once, with the last purpose.
        /// </summary>
        public void FollowOnInstagram(string followPurpose)
        {
            this.followPurpose = followPurpose;
            if (CheckIfAppIsPresentByPackageID("com.instagram.android"))
            {
                Application.OpenURL("instagram://user?username=exampledunegamer");
            }
            else
            {
                Application.OpenURL("https://www.instagram.com/exampledunegamer/");
            }

            StopCoroutine("WaitAndSendFollowCallBack");
            StartCoroutine("WaitAndSendFollowCallBack");
        }

        public void FollowOnInstagramMembers(string instaID)
        {
            if (CheckIfAppIsPresentByPackageID("com.instagram.android"))
            {
                Application.OpenURL("instagram://user?username=" + instaID);
            }
            else
            {
                Application.OpenURL("https://www.instagram.com/" + instaID);
            }
        }

        public void OpenYoutubeApp()
        {
            // Names are read from RemoteSettingsManager on each call, so remote updates take
            // effect without a restart.
            Application.OpenURL("https://www.youtube.com/c/" + Manager.GetManager<RemoteSettingsManager>().youtubeUserName);
        }

        public void OpenTwitterApp()
        {
            if (CheckIfAppIsPresentByPackageID("com.twitter.android"))
            {
                Application.OpenURL("twitter://user?user_id=" + Manager.GetManager<RemoteSettingsManager>().twitterUserID);
            }
            else
            {
                Application.OpenURL("https://twitter.com/" + Manager.GetManager<RemoteSettingsManager>().twitterUserName);
            }
        }

        public void OpenInstagramApp()
        {
            if (CheckIfAppIsPresentByPackageID("com.instagram.android"))
            {
                Application.OpenURL("instagram://user?username=" + Manager.GetManager<RemoteSettingsManager>().instaGramUserName);
            }
            else
            {
                Application.OpenURL("https://www.instagram.com/" + Manager.GetManager<RemoteSettingsManager>().instaGramUserName + "/");
            }
        }

        #endregion

        /// <summary>
        /// EncodeToPNG needs a readable texture. The file path is fixed, so each share overwrites
        /// the previous image file.
        /// </summary>
        private void GeneralShare()
        {
            string _title = title;
            byte[] _byte = imageToShare.EncodeToPNG();
            string filePath = Application.persistentDataPath + "/MyImage.png";
            System.IO.File.WriteAllBytes(filePath, _byte);
            if (LocalizationManager.CurrentLanguageCode.Equals("ar"))
            {
                _title = arabicTitle;
            }
            Debug.Log(_title + " \n " + url);
            GeneralShareStansAssets(imageToShare, _title);
            OnGeneralSharingDone();
        }

        private void GeneralShareStansAssets(Texture2D texture, string title)
        {
            // Opens the system share sheet so the user can pick a social network
            AndroidSocialGate.StartShareIntent("Climbing Sand Dune", title + " \n " + androidUrl, texture, "");
        }

        private void OnGeneralSharingDone()
        {
            // Stopping and then starting the coroutine by name keeps at most one delayed sharing
            // callback pending.
            StopCoroutine("WaitAndSendSharingDoneCallback");
            StartCoroutine("WaitAndSendSharingDoneCallback");
        }

        /// <summary>
        /// Walks the full installed-package list through JNI and compares each name for an exact
        /// match, returning on the first hit. It needs UnityPlayer's current activity, so it works
        /// only on Android. Each list entry is disposed as soon as its name is read.
        /// </summary>
        public bool CheckIfAppIsPresentByPackageID(string package)
        {
            print("Checking for installed app : " + package);
            AndroidJavaClass  up   = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject ca   = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject pm   = ca.Call<AndroidJavaObject>("getPackageManager");
            // Flag 0 requests basic package info, which already includes packageName.
            AndroidJavaObject list = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
            int               packageCount = list.Call<int>("size");

            for (int i = 0; i < packageCount; i++)
            {
                AndroidJavaObject app     = list.Call<AndroidJavaObject>("get", i);
                string            appName = app.Get<string>("packageName");
                app.Dispose();
                if (appName.CompareTo(package) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #region  Coroutine

        /// <summary>
        /// The wait is fixed, because the share result itself is unknown here. The texture is
        /// destroyed and unused assets are unloaded before listeners are told.
        /// </summary>
        IEnumerator WaitAndSendSharingDoneCallback()
        {
            yield return new WaitForSeconds(2);
            Destroy(imageToShare);
            imageToShare = null;
            Resources.UnloadUnusedAssets();
            RaiseOnSocialSharingDone(sharePurpose);
        }

        IEnumerator WaitAndSendFollowCallBack()
        {
            yield return new WaitForSeconds(3);
            RaiseOnSocialFollowDone(followPurpose);
        }

        IEnumerator CaptureScreenShot(Camera uiCamera)
        {
            // Temporary dissable UI camera
            uiCamera.enabled = false;

            // The share overlay is shown only for the captured frame and is hidden again right
            // after the pixels are read.
            Manager.GlobalUIManager.shareContentRect.SetActive(true);

            // The size is taken before the wait, and ReadPixels copies that whole rectangle from
            // the finished frame.
            int width  = Screen.width;
            int height = Screen.height;

            // We should only read the screen buffer after rendering is complete
            yield return new WaitForEndOfFrame();

            // Create a texture the size of the screen, RGB24 format
            imageToShare = new Texture2D(width, height, TextureFormat.RGB24, false);

            // Read screen contents into the texture
            imageToShare.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            imageToShare.Apply();
            Manager.GlobalUIManager.shareContentRect.SetActive(false);

            // Re - enable UI camera
            uiCamera.enabled = true;

            GeneralShare();

        }

        #endregion
    }
}
