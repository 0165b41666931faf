// Stand-in for the Chartboost SDK (ChartboostSDK): no network. The SDK reports itself initialized on a later frame
// after its first use; a cache request fills on a later frame; a shown rewarded video completes and closes; a test can
// make caching fail through ChartboostHost.
using System;
using System.Collections.Generic;
using ChartboostSDK.Hosting;
using UnityEngine.Hosting;

namespace ChartboostSDK
{
    public enum CBImpressionError { Internal, NoAdFound, ImpressionAlreadyVisible }

    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string m_Name;
        CBLocation(string name) { m_Name = name; }
        public override string ToString() { return m_Name; }
    }

    public static class Chartboost
    {
        static bool s_Started, s_AutoCache;
        static readonly HashSet<CBLocation> s_Interstitials = new HashSet<CBLocation>(), s_Videos = new HashSet<CBLocation>();

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> willDisplayVideo;

        static void Start()
        {
            if (s_Started) return;
            s_Started = true;
            Later.Run(() => { var h = didInitialize; if (h != null) h(true); });
        }

        public static void setAutoCacheAds(bool autoCacheAds) { Start(); s_AutoCache = autoCacheAds; }
        public static bool hasInterstitial(CBLocation location) { Start(); return s_Interstitials.Contains(location); }
        public static bool hasRewardedVideo(CBLocation location) { Start(); return s_Videos.Contains(location); }

        public static void cacheInterstitial(CBLocation location)
        {
            Start();
            Later.Run(() =>
            {
                if (!ChartboostHost.Ready) { Raise(didFailToLoadInterstitial, location, CBImpressionError.NoAdFound); return; }
                s_Interstitials.Add(location);
                Raise(didCacheInterstitial, location);
            });
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Start();
            Later.Run(() =>
            {
                if (!ChartboostHost.Ready) { Raise(didFailToLoadRewardedVideo, location, CBImpressionError.NoAdFound); return; }
                s_Videos.Add(location);
                Raise(didCacheRewardedVideo, location);
            });
        }

        // The player watches the interstitial and closes it on a later frame.
        public static void showInterstitial(CBLocation location)
        {
            Start();
            if (!s_Interstitials.Remove(location)) { Later.Run(() => Raise(didFailToLoadInterstitial, location, CBImpressionError.NoAdFound)); return; }
            ChartboostHost.Shown.Add("interstitial");
            Later.Run(() =>
            {
                Raise(didCloseInterstitial, location);
                if (s_AutoCache) cacheInterstitial(location);
            });
        }

        // The video completes and then closes.
        public static void showRewardedVideo(CBLocation location)
        {
            Start();
            if (!s_Videos.Remove(location)) { Later.Run(() => Raise(didFailToLoadRewardedVideo, location, CBImpressionError.NoAdFound)); return; }
            ChartboostHost.Shown.Add("rewardedVideo");
            Later.Run(() =>
            {
                Raise(willDisplayVideo, location);
                var h = didCompleteRewardedVideo;
                // The reward amount is always 1 in this stub, while the real SDK passes the reward
                // set for the ad.
                if (h != null) h(location, 1);
                Raise(didCloseRewardedVideo, location);
                if (s_AutoCache) cacheRewardedVideo(location);
            });
        }

        static void Raise(Action<CBLocation> h, CBLocation l) { if (h != null) h(l); }
        static void Raise(Action<CBLocation, CBImpressionError> h, CBLocation l, CBImpressionError e) { if (h != null) h(l, e); }

        internal static void Clear()
        {
            s_Started = s_AutoCache = false;
            s_Interstitials.Clear();
            s_Videos.Clear();
        }
    }
}

namespace ChartboostSDK.Hosting
{
    // Test switch: whether ads load; what was shown.
    public static class ChartboostHost
    {
        public static bool Ready = true;
        public static readonly List<string> Shown = new List<string>();

        // Back to defaults; the SDK forgets its cache and initializes again on next use (event handlers stay).
        public static void Reset()
        {
            Ready = true;
            Shown.Clear();
            Chartboost.Clear();
        }
    }
}
