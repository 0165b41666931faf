/*
 * Routes ad requests to provider objects keyed by AdProvider and reports the outcome through three
 * static events. Video and interstitial requests go through providers in an order read from remote
 * settings, and the first provider that reports availability is shown. Banners try providers in
 * dictionary order and retry every five seconds until one is shown or HideBanner stops the retry.
 * Only the purpose of the latest request is kept, so every event reports that purpose, and
 * providers call the public On... methods to turn their results into events. When no video is
 * found and fallback is allowed, a dialog offers an interstitial, and closing it is reported as a
 * successful video.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FenteRel.Advertisement;
using FenteRel.CSD;

namespace FenteRel.CSD
{
    public class AdManager : Manager
    {
        /// <summary>
        /// Each Advertise is found by its provider. Start calls InitializeAd on every value, so
        /// entries must be present before Start runs. The enumeration order of this dictionary
        /// decides which banner is tried first.
        /// </summary>
        public Dictionary<AdProvider, Advertise> advertisements = new Dictionary<AdProvider, Advertise>();

        /// <summary>
        /// When true, a failed video search opens the confirmation dialog instead of raising
        /// onNoAdAvailable. ShowVideo overwrites this value with its argument on each call.
        /// </summary>
        public bool canShowInterstitialIfNoVideo;

        /// <summary>
        /// Purpose of the most recent request. Each event reports this value rather than the
        /// purpose of the call that started the ad.
        /// </summary>
        string adPurposeToShow;

        /// <summary>
        /// Set to true after the player confirms the interstitial fallback. When true,
        /// OnInterstitialClosed reports a VIDEO success, and ShowInterstitialAd raises
        /// onNoAdAvailable if nothing could be shown. The other interstitial entry points reset it
        /// to false.
        /// </summary>
        bool isInterstitialInstedVideo;

        #region Notifiers Declaration
        public delegate void OnAdShownSuccessfully(AdType adType, AdProvider adProvider, string adPurpose);
        public static event OnAdShownSuccessfully onAdShowSuccessfully;

        void RaiseOnAdShownSuccessfully(AdType adType, AdProvider adProvider, string adPurpose)
        {
            // An event with no subscribers is null, so calling it without this check would throw.
            if (onAdShowSuccessfully != null)
            {
                onAdShowSuccessfully(adType, adProvider, adPurpose);
            }
        }

        public delegate void OnFailedToShowAd(string adPurpose);
        public static event OnFailedToShowAd onFailedToShowAd;

        void RaiseOnFailedToShowAd(string adPurpose)
        {
            if (onFailedToShowAd != null)
            {
                onFailedToShowAd(adPurpose);
            }
        }


        public delegate void OnNoAdAvailable(string adPurpose);
        public static event OnNoAdAvailable onNoAdAvailable;

        void RaiseOnNoAdAvailable(string adPurpose)
        {
            if (onNoAdAvailable != null)
            {
                onNoAdAvailable(adPurpose);
            }
        }
        #endregion

        public override void Awake()
        {
            base.Awake();
        }

        public void Start()
        {
            InitializeAdvertisements();
        }

        void InitializeAdvertisements()
        {
            foreach (KeyValuePair<AdProvider, Advertise> item in advertisements)
            {
                item.Value.InitializeAd();
            }
        }

        /// <summary>
        /// Builds the provider list in the order given and skips providers with no entry in
        /// advertisements. For example, the order [B, A, C] with only A and B registered yields [B,
        /// A], and an input that repeats a provider yields repeated entries.
        /// </summary>
        public List<Advertise> GetAdSortingOrder(List<AdProvider> providers)
        {
            List<Advertise> list = new List<Advertise>();
            foreach (AdProvider provider in providers)
            {
                if (advertisements.ContainsKey(provider))
                {
                    list.Add(advertisements[provider]);
                }
            }

            return list;
        }

        /// <summary>
        /// Shows the interstitial of the first provider, in remote order, that reports one
        /// available. When none is found, onNoAdAvailable is raised only in the video-fallback
        /// case, and a plain interstitial request that finds nothing raises no event.
        /// </summary>
        void ShowInterstitialAd()
        {
            bool didShown = false;
            List<Advertise> adList = GetAdSortingOrder(Manager.RemoteSettingsManager.interstitialAdOrder);
            foreach (Advertise item in adList)
            {
                if (item.IsInterstitialAvailable())
                {
                    item.ShowInterstitialAd();
                    didShown = true;
                    break;
                }
            }

            if (!didShown && isInterstitialInstedVideo)
            {
                RaiseOnNoAdAvailable(adPurposeToShow);
            }
        }

        /// <summary>
        /// Shows the video of the first provider, in remote order, that has a video ready. The loop
        /// breaks after showing, so at most one video is requested per call.
        /// </summary>
        void ShowVideoAd()
        {
            bool didShown = false;
            List<Advertise> adList = GetAdSortingOrder(Manager.RemoteSettingsManager.videoAdOrder);
            foreach (Advertise item in adList)
            {
                if (item.IsVideoAvailable())
                {
                    item.ShowVideoAd();
                    didShown = true;
                    break;
                }
            }

            // When nothing was shown, the player is either offered the interstitial fallback or a
            // no-ad event is raised for the stored purpose.
            if (!didShown)
            {
                if (canShowInterstitialIfNoVideo)
                {
                    ShowConfirmationForInterstitialAd();
                }
                else
                {
                    RaiseOnNoAdAvailable(adPurposeToShow);
                }
            }
        }

        /// <summary>
        /// Shows the banner of the first provider with one available. Otherwise it starts
        /// WaitAndRequestBanner, which calls this method again after five seconds, so the polling
        /// continues until a banner appears.
        /// </summary>
        public void ShowBanner()
        {
            bool didShown = false;

            foreach (KeyValuePair<AdProvider, Advertise> item in advertisements)
            {
                if (item.Value.IsBannerAvailable())
                {
                    didShown = true;
                    item.Value.ShowBannerAd();
                    break;
                }
            }

            if (!didShown)
            {
                // Started by name so that HideBanner can stop it with the same name.
                StartCoroutine("WaitAndRequestBanner");
            }
        }

        public void HideBanner()
        {
            // The pending retry is stopped first so that a banner is not shown again after it is
            // hidden.
            StopCoroutine("WaitAndRequestBanner");
            foreach (KeyValuePair<AdProvider, Advertise> item in advertisements)
            {
                item.Value.HideBannerAd();
            }
        }

        public void ShowInterstitial(string adPurpose)
        {
            adPurposeToShow = adPurpose;
            isInterstitialInstedVideo = false;
            ShowInterstitialAd();
        }

        /// <summary>
        /// Invoke takes a delay in seconds, so a delayTime of 3 shows the ad three seconds later.
        /// The purpose is stored now, and any request made during the delay replaces it.
        /// </summary>
        public void ShowInterstitialBydelay(string adPurpose, int delayTime)
        {
            adPurposeToShow = adPurpose;
            isInterstitialInstedVideo = false;
            Invoke("ShowInterstitialAd", delayTime);
        }

        public void ShowVideo(string adPurpose, bool canShowInterstitialIfNoVideo)
        {
            this.canShowInterstitialIfNoVideo = canShowInterstitialIfNoVideo;
            adPurposeToShow = adPurpose;
            ShowVideoAd();
        }

        void ShowConfirmationForInterstitialAd()
        {
           // The confirm callback starts the interstitial fallback, and the cancel callback
           // reports that no ad is available.
           GlobalUIManager.GetView<UI.MessageView>().Show("SHOW INTERSTITIAL INSTED VIDEO?", "NO VIDEO AVAILABLE", 0f, OnConfirmShowInterstitialAd, OnCancelShowInterstitialAd, UI.DialogType.CONFIRM, 0);
        }

        public void OnConfirmShowInterstitialAd()
        {
            isInterstitialInstedVideo = true;
            ShowInterstitialAd();
        }

        public void OnCancelShowInterstitialAd()
        {
            RaiseOnNoAdAvailable(adPurposeToShow);
        }

        /// <summary>
        /// Providers call this when an interstitial closes. It raises an event only in the fallback
        /// case, reporting a VIDEO success with the provider that showed the interstitial.
        /// </summary>
        public void OnInterstitialClosed(AdProvider adProvider)
        {
            if (isInterstitialInstedVideo)
            {
                RaiseOnAdShownSuccessfully(AdType.VIDEO, adProvider, adPurposeToShow);
            }
        }

        /// <summary>
        /// Providers call this when their video is unavailable. It reports the stored purpose, not
        /// the provider.
        /// </summary>
        public void NoVideoAdAvailable(AdProvider adProvider)
        {
            RaiseOnNoAdAvailable(adPurposeToShow);
        }

        /// <summary>
        /// Providers call this when a video completes. It reports a VIDEO success for the stored
        /// purpose.
        /// </summary>
        public void OnVideoAdFinished(AdProvider adProvider)
        {
            RaiseOnAdShownSuccessfully(AdType.VIDEO, adProvider, adPurposeToShow);
        }

        public void OnFailedToDisplayAd(AdProvider adProvider)
        {
            RaiseOnFailedToShowAd(adPurposeToShow);
        }

        public void OnVideoAdStart()
        {
         
        }

        /// <summary>
        /// Skips the remote ordering and uses the first Admob entry found in the dictionary. If
        /// there is no such entry, or it has no interstitial ready, onNoAdAvailable is raised at
        /// once.
        /// </summary>
        public void ShowAdmobInterstitial (string adPurposeToShow)
        {
            this.adPurposeToShow = adPurposeToShow;
            isInterstitialInstedVideo = false;
            Admob admob = null;
            
            foreach(var item in advertisements)
            {
                if(item.Value is Admob)
                {
                    admob = (Admob)item.Value;
                    break;
                }
            }

            if (admob != null && admob.IsInterstitialAvailable())
            {
                Debug.Log("Showing Chartboost Ad");
                admob.ShowInterstitialAd();
            }
            else
            {
                RaiseOnNoAdAvailable(this.adPurposeToShow);
            }
        }

        /// <summary>
        /// Same lookup as the Admob interstitial path, but for video. It leaves
        /// isInterstitialInstedVideo unchanged.
        /// </summary>
        public void ShowAdmobVideoAd(string adPurposeToShow)
        {
            this.adPurposeToShow = adPurposeToShow;
            Admob admob = null;
            
            foreach(var item in advertisements)
            {
                if(item.Value is Admob)
                {
                    admob = (Admob)item.Value;
                    break;
                }
            }

            if (admob != null && admob.IsVideoAvailable())
            {
                Debug.Log("Showing Chartboost Ad");
                admob.ShowVideoAd();
            }
            else
            {
                RaiseOnNoAdAvailable(this.adPurposeToShow);
            }
        }

        /// <summary>
        /// Uses the first ChartboostAds entry found. A missing entry or an unready interstitial
        /// raises onNoAdAvailable immediately.
        /// </summary>
        public void ShowChartboostIntertitialAd (string adPurposeToShow)
        {
            this.adPurposeToShow = adPurposeToShow;
            isInterstitialInstedVideo = false;
            ChartboostAds chartboostAds = null;
            foreach (var item in advertisements)
            {
                if (item.Value is ChartboostAds)
                {
                    chartboostAds = (ChartboostAds)item.Value;
                    break;
                }
            }

            if (chartboostAds != null && chartboostAds.IsInterstitialAvailable())
            {
                Debug.Log("Showing Chartboost Ad");
                chartboostAds.ShowInterstitialAd();
            }
            else
            {
                RaiseOnNoAdAvailable(this.adPurposeToShow);
            }
        }

        /// <summary>
        /// Uses the first ChartboostAds entry for video. The purpose is stored before the check, so
        /// a failure reports the new purpose.
        /// </summary>
        public void ShowChartboostVideoAd(string adPurposeToShow)
        {
            this.adPurposeToShow = adPurposeToShow;
            ChartboostAds chartboostAds = null;
            foreach (var item in advertisements)
            {
                if (item.Value is ChartboostAds)
                {
                    chartboostAds = (ChartboostAds)item.Value;
                    break;
                }
            }

            if (chartboostAds != null && chartboostAds.IsVideoAvailable())
            {
                Debug.Log("Showing Chartboost Ad");
                chartboostAds.ShowVideoAd();
            }
            else
            {
                RaiseOnNoAdAvailable(this.adPurposeToShow);
            }
        }

        /// <summary>
        /// Uses the first UnityAds entry for video. If there is none, or it has no video ready,
        /// onNoAdAvailable is raised for the stored purpose.
        /// </summary>
        public void ShowUnityVideoAd(string adPurposeToShow)
        {
            this.adPurposeToShow = adPurposeToShow;
            UnityAds unityAds = null;
            foreach (var item in advertisements)
            {
                if (item.Value is UnityAds)
                {
                    unityAds = (UnityAds)item.Value;
                    break;
                }
            }

            if (unityAds != null && unityAds.IsVideoAvailable())
            {
                Debug.Log("Showing Chartboost Ad");
                unityAds.ShowVideoAd();
            }
            else
            {
                RaiseOnNoAdAvailable(this.adPurposeToShow);
            }
        }

        /// <summary>
        /// Waits five seconds and then calls ShowBanner, which starts this coroutine again if still
        /// no banner is available.
        /// </summary>
        IEnumerator WaitAndRequestBanner()
        {
            yield return new WaitForSeconds(5f);
            ShowBanner();
        }
    }
}
