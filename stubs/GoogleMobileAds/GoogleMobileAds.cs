// Stand-in for Google Mobile Ads (AdMob): no network. A load request fills on a later frame; a shown rewarded video
// rewards and closes on a later frame; a test can make loads fail through AdMobHost. The event-args classes live
// in src/GoogleMobileAds/Api, so these events carry plain EventArgs.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Hosting;
using UnityEngine.Hosting;

namespace GoogleMobileAds.Common
{
    public class CustomNativeTemplateAd { }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public sealed class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50), SmartBanner = new AdSize(0, 0);
        public int Width { get; private set; }
        public int Height { get; private set; }
        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public sealed class AdRequest
    {
        AdRequest() { }
        public sealed class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    // What the three ad kinds share: a load that fills on a later frame and the load events.
    public abstract class AdMobAd
    {
        internal bool m_Loaded;
        public event EventHandler<EventArgs> OnAdLoaded, OnAdFailedToLoad, OnAdOpening, OnAdClosed;

        internal void Load(Action loaded = null)
        {
            Later.Run(() =>
            {
                m_Loaded = AdMobHost.Ready;
                if (m_Loaded && loaded != null) loaded();
                Raise(m_Loaded ? OnAdLoaded : OnAdFailedToLoad);
            });
        }
        public bool IsLoaded() { return m_Loaded; }
        internal void Raise(EventHandler<EventArgs> h) { if (h != null) h(this, EventArgs.Empty); }
        internal void Opening() { UnityEngine.Debug.Log("AdMob " + GetType().Name + " shown"); Raise(OnAdOpening); }
        internal void Closed() { UnityEngine.Debug.Log("AdMob " + GetType().Name + " closed"); Raise(OnAdClosed); }
    }

    public class InterstitialAd : AdMobAd
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { Load(); }
        // Opens now; the player closes it on a later frame.
        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            AdMobHost.Shown.Add("interstitial");
            Opening();
            Later.Run(Closed);
        }
        public void Destroy() { m_Loaded = false; }
    }

    public class RewardBasedVideoAd : AdMobAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<EventArgs> OnAdRewarded;
        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId) { Load(); }
        // Watched to the end: rewarded, then closed.
        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            AdMobHost.Shown.Add("rewardedVideo");
            Opening();
            Later.Run(() =>
            {
                Raise(OnAdRewarded);
                Closed();
            });
        }
    }

    // A loaded banner is on screen unless hidden (AdMobHost.BannerVisible).
    public class BannerView : AdMobAd
    {
        bool m_Hidden;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { Load(Refresh); }
        public void Show() { m_Hidden = false; Refresh(); }
        public void Hide() { m_Hidden = true; Refresh(); }
        public void Destroy() { m_Loaded = false; Refresh(); }
        void Refresh()
        {
            bool visible = m_Loaded && !m_Hidden;
            if (visible != AdMobHost.BannerVisible) UnityEngine.Debug.Log("AdMob banner " + (visible ? "shown" : "hidden"));
            AdMobHost.BannerVisible = visible;
        }
    }
}

namespace GoogleMobileAds.Hosting
{
    // Test switch: whether ads load; what was shown.
    public static class AdMobHost
    {
        public static bool Ready = true;
        public static readonly List<string> Shown = new List<string>();
        public static bool BannerVisible { get; internal set; }

        public static void Reset()
        {
            Ready = true;
            Shown.Clear();
            BannerVisible = false;
        }
    }
}
