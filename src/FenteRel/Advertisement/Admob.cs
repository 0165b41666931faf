/*
 * Connects the Advertise calls to GoogleMobileAds and reports each outcome to Manager.AdManager
 * under AdProvider.Admob. InitializeAd must run before anything else. It creates the banner, adds
 * handlers to the shared RewardBasedVideoAd instance and starts the first interstitial and video
 * loads. The Show and Is methods then check for null or IsLoaded before they use an ad.
 * m_IsRewarded links the reward callback of a video to its close callback, so a close with no
 * reward can be reported as a failure.
 */
using System;
using GoogleMobileAds.Api;
using FenteRel.CSD;

namespace FenteRel.Advertisement
{
    /// <summary>
    /// AdMob adapter for the Advertise interface: a bottom banner, an interstitial and a rewarded
    /// video. An interstitial or video is loaded again once it has been shown.
    /// </summary>
    public class Admob : Advertise
    {
        public string appID = "YOUR_ADMOB_APP_ID";
        public string bannerID = "YOUR_BANNER_ID";
        public string interstitialID = "YOUR_INTERSTITIAL_ID";
        public string rewardedVideoID = "YOUR_REWARDED_VIDEO_ID";

        BannerView m_Banner;
        bool m_IsBannerLoaded;
        InterstitialAd m_Interstitial;
        RewardBasedVideoAd m_RewardedVideo;
        /// <summary>
        /// Cleared just before each video is shown, set by HandleVideoRewarded and read by
        /// HandleVideoClosed.
        /// </summary>
        bool m_IsRewarded;

        public void InitializeAd()
        {
            MobileAds.Initialize(appID);

            m_Banner = new BannerView(bannerID, AdSize.Banner, AdPosition.Bottom);
            m_Banner.OnAdLoaded += HandleBannerLoaded;
            m_Banner.LoadAd(new AdRequest.Builder().Build());
            // The banner loads hidden and is shown only through ShowBannerAd. m_IsBannerLoaded is
            // set by OnAdLoaded and nothing here ever clears it.
            m_Banner.Hide();

            // The video object is the SDK's single shared instance. Handlers are added every time
            // InitializeAd runs, so InitializeAd must run only once or each callback would fire
            // more than once.
            m_RewardedVideo = RewardBasedVideoAd.Instance;
            m_RewardedVideo.OnAdRewarded += HandleVideoRewarded;
            m_RewardedVideo.OnAdClosed += HandleVideoClosed;
            RequestInterstitial();
            RequestVideo();
        }

        public bool IsBannerAvailable()
        {
            return m_IsBannerLoaded;
        }

        public bool IsInterstitialAvailable()
        {
            return m_Interstitial != null && m_Interstitial.IsLoaded();
        }

        public bool IsVideoAvailable()
        {
            return m_RewardedVideo != null && m_RewardedVideo.IsLoaded();
        }

        public void ShowBannerAd()
        {
            if (m_Banner != null)
                m_Banner.Show();
        }

        public void HideBannerAd()
        {
            if (m_Banner != null)
                m_Banner.Hide();
        }

        public void ShowInterstitialAd()
        {
            if (IsInterstitialAvailable())
                m_Interstitial.Show();
        }

        /// <summary>
        /// Without a loaded video the manager is told at once, as UnityAds does.
        /// </summary>
        public void ShowVideoAd()
        {
            if (IsVideoAvailable())
            {
                // Reset first, so a reward from an earlier video cannot make this video count as
                // rewarded.
                m_IsRewarded = false;
                Manager.AdManager.OnVideoAdStart();
                m_RewardedVideo.Show();
            }
            else
            {
                Manager.AdManager.NoVideoAdAvailable(AdProvider.Admob);
            }
        }

        void RequestInterstitial()
        {
            m_Interstitial = new InterstitialAd(interstitialID);
            m_Interstitial.OnAdClosed += HandleInterstitialClosed;
            m_Interstitial.LoadAd(new AdRequest.Builder().Build());
        }

        void RequestVideo()
        {
            m_RewardedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedVideoID);
        }

        void HandleBannerLoaded(object sender, EventArgs args)
        {
            m_IsBannerLoaded = true;
        }

        void HandleInterstitialClosed(object sender, EventArgs args)
        {
            // The shown interstitial is destroyed and a new one is requested straight away.
            // IsInterstitialAvailable becomes true again once the new one loads.
            m_Interstitial.Destroy();
            RequestInterstitial();
            Manager.AdManager.OnInterstitialClosed(AdProvider.Admob);
        }

        void HandleVideoRewarded(object sender, EventArgs args)
        {
            m_IsRewarded = true;
            Manager.AdManager.OnVideoAdFinished(AdProvider.Admob);
        }

        /// <summary>
        /// A video closed before its reward counts as a failure to display.
        /// </summary>
        void HandleVideoClosed(object sender, EventArgs args)
        {
            // The next video starts loading first. If the reward arrived, OnVideoAdFinished has
            // already been sent, so a rewarded close reports nothing more.
            RequestVideo();
            if (!m_IsRewarded)
                Manager.AdManager.OnFailedToDisplayAd(AdProvider.Admob);
        }
    }
}
