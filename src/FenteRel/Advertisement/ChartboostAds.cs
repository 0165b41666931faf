/*
 * Wraps Chartboost behind the Advertise interface for interstitials and rewarded videos at the
 * default location; banners report unavailable and do nothing. InitializeAd must run first, since
 * it hooks the SDK callbacks and sets auto-caching. Availability checks and show calls that find
 * nothing ready queue a cache request. The callbacks report closes and completed videos to
 * AdManager.
 */
using UnityEngine;
using ChartboostSDK;
using FenteRel.CSD;

namespace FenteRel.Advertisement
{
    public class ChartboostAds : Advertise
    {
        /// <summary>
        /// Passed to Chartboost.setAutoCacheAds during InitializeAd.
        /// </summary>
        public bool autoCacheEnable = true;

        /// <summary>
        /// Set on completion and read and cleared on close, so each video's close is judged on its
        /// own.
        /// </summary>
        bool rewardedVideoCompleted;

        public ChartboostAds()
        {
        }

        public void InitializeAd()
        {
            // Each call adds another subscription to every callback, so calling this twice runs
            // each handler twice.
            RegisterDelegates();
            Chartboost.setAutoCacheAds(autoCacheEnable);
        }

        public bool IsBannerAvailable()
        {
            return false;
        }

        public bool IsInterstitialAvailable()
        {
            // A miss returns false and queues a cache request, so a later check can succeed.
            if (Chartboost.hasInterstitial(CBLocation.Default))
                return true;
            else
                CacheInterstitialAd();
            return false;
        }

        public bool IsVideoAvailable()
        {
            if (Chartboost.hasRewardedVideo(CBLocation.Default))
                return true;
            else
                CacheVideoAd();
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
            if (Chartboost.hasInterstitial(CBLocation.Default))
                Chartboost.showInterstitial(CBLocation.Default);
            else
                CacheInterstitialAd();
        }

        public void ShowVideoAd()
        {
            if (Chartboost.hasRewardedVideo(CBLocation.Default))
            {
                // AdManager hears about the start before the video is requested.
                Manager.AdManager.OnVideoAdStart();
                Chartboost.showRewardedVideo(CBLocation.Default);
            }
            else
                CacheVideoAd();
        }

        private void CacheInterstitialAd()
        {
            Chartboost.cacheInterstitial(CBLocation.Default);
        }

        private void CacheVideoAd()
        {
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }

        private void RegisterDelegates()
        {
            Chartboost.didInitialize += didInitialize;
            Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
            Chartboost.didCloseInterstitial += didCloseInterstitial;
            Chartboost.didCacheInterstitial += didCacheInterstitial;
            Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
            Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
            Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
            Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
            Chartboost.willDisplayVideo += willDisplayVideo;
        }

        private void DeRegisterDelegates()
        {
            // Removes exactly the handlers that RegisterDelegates adds.
            Chartboost.didInitialize -= didInitialize;
            Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
            Chartboost.didCloseInterstitial -= didCloseInterstitial;
            Chartboost.didCacheInterstitial -= didCacheInterstitial;
            Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
            Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
            Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
            Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
            Chartboost.willDisplayVideo -= willDisplayVideo;
        }

        void didInitialize(bool status)
        {
            Debug.Log(string.Format("didInitialize: {0}", status));
            // Both ad types are cached once the SDK reports in; the status is only logged.
            CacheInterstitialAd();
            CacheVideoAd();
        }

        void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
        {
            // Load failures are only logged and are not passed on to AdManager.
            Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
        }

        void didCloseInterstitial(CBLocation location)
        {
            Debug.Log("didCloseInterstitial: " + location);
            Manager.AdManager.OnInterstitialClosed(AdProvider.Chartboost);
        }

        void didCacheInterstitial(CBLocation location)
        {
            Debug.Log("didCacheInterstitial: " + location);
        }

        void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
        {
            Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
        }

        /// <summary>
        /// Closing a rewarded video before it completes is reported as a failure; a completed view
        /// has already sent OnVideoAdFinished from didCompleteRewardedVideo.
        /// </summary>
        void didCloseRewardedVideo(CBLocation location)
        {
            Debug.Log("didCloseRewardedVideo: " + location);
            if (!rewardedVideoCompleted)
                Manager.AdManager.OnFailedToDisplayAd(AdProvider.Chartboost);
            // Cleared so the next video starts out as not completed.
            rewardedVideoCompleted = false;
        }

        void didCacheRewardedVideo(CBLocation location)
        {
            Debug.Log("didCacheRewardedVideo: " + location);
        }

        void didCompleteRewardedVideo(CBLocation location, int reward)
        {
            Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
            // Set before reporting, so the close callback that follows does not also report a
            // failure.
            rewardedVideoCompleted = true;
            Manager.AdManager.OnVideoAdFinished(AdProvider.Chartboost);
        }

        void willDisplayVideo(CBLocation location)
        {
            Debug.Log("willDisplayVideo: " + location);
        }
    }
}
