/*
 * Shows Unity Ads rewarded videos with a game ID and placement list chosen by platform: an iPhone
 * player uses the iOS values and any other platform uses the Android ones. Banners and
 * interstitials report unavailable and do nothing. ShowVideoAd plays the first ready placement and
 * reports the start, or reports that none is available. The show result then reaches AdManager as
 * either a finished video or a failure.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace FenteRel.Advertisement
{
    public class UnityAds : Advertise
    {
        [Sirenix.OdinInspector.FoldoutGroup("iOS")]
        public string iOSAppID = "YOUR_IOS_GAME_ID";
        [Sirenix.OdinInspector.FoldoutGroup("iOS")]
        public List<string> iOSPlacementIdList = new List<string>() { "defaultVideoAndPictureZone", "rewardedVideoZone" };

        [Sirenix.OdinInspector.FoldoutGroup("Android")]
        public string androidAppID = "YOUR_ANDROID_GAME_ID";
        [Sirenix.OdinInspector.FoldoutGroup("Android")]
        public List<string> androidPlacementIdList = new List<string>() { "video", "rewardedVideo" };

        public void InitializeAd()
        {
            // Initialises with the game ID of the platform it runs on, and the false argument turns
            // test mode off.
            UnityEngine.Advertisements.Advertisement.Initialize(Application.platform == RuntimePlatform.IPhonePlayer ? iOSAppID : androidAppID, false);
        }

        public bool IsBannerAvailable()
        {
            return false;
        }

        public bool IsInterstitialAvailable()
        {
            return false;
        }

        /// <summary>
        /// Returns true as soon as any placement in the list of the platform it runs on is ready.
        /// </summary>
        public bool IsVideoAvailable()
        {
            // Any platform other than an iPhone player, the editor included, uses the Android
            // list.
            List<string> placementIdList = Application.platform == RuntimePlatform.IPhonePlayer ? iOSPlacementIdList : androidPlacementIdList;
            Debug.Log("Count : " + placementIdList.Count + " - : " + placementIdList.ToArray());
            for (int i = 0; i < placementIdList.Count; i++)
            {
                if (UnityEngine.Advertisements.Advertisement.IsReady(placementIdList[i]))
                    return true;
            }
            return false;
        }

        public void ShowBannerAd()
        {
        }

        public void HideBannerAd()
        {
        }

        public void ShowInterstitialAd()
        {

        }

        public void ShowVideoAd()
        {
            bool found = false;
            // Every show routes its outcome to HandleShowResult.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            List<string> placementIdList = Application.platform == RuntimePlatform.IPhonePlayer ? iOSPlacementIdList : androidPlacementIdList;
            // The list order is the priority order; with the default Android list, "video" is
            // tried before "rewardedVideo".
            for (int i = 0; i < placementIdList.Count; i++)
            {
                if (UnityEngine.Advertisements.Advertisement.IsReady(placementIdList[i]))
                {
                    UnityEngine.Advertisements.Advertisement.Show(placementIdList[i], options);
                    // The start is reported only after a ready placement has been asked to show.
                    FenteRel.CSD.Manager.AdManager.OnVideoAdStart();
                    found = true;
                    break;
                }
            }
            // An empty list or no ready placement ends here.
            if (!found)
            {
                FenteRel.CSD.Manager.AdManager.NoVideoAdAvailable(FenteRel.CSD.AdProvider.UnityAds);
            }
        }

        private void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    Debug.Log("The ad was successfully shown.");
                    FenteRel.CSD.Manager.AdManager.OnVideoAdFinished(FenteRel.CSD.AdProvider.UnityAds);
                    break;
                // A skip counts as a failure just like an error, so only a finished view is
                // rewarded.
                case ShowResult.Skipped:
                    Debug.Log("The ad was skipped before reaching the end.");
                    FenteRel.CSD.Manager.AdManager.OnFailedToDisplayAd(FenteRel.CSD.AdProvider.UnityAds);
                    break;
                case ShowResult.Failed:
                    Debug.Log("The ad failed to be shown.");
                    FenteRel.CSD.Manager.AdManager.OnFailedToDisplayAd(FenteRel.CSD.AdProvider.UnityAds);
                    break;
            }
        }
    }
}
