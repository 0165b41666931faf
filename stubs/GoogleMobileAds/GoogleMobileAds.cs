// Stand-in for Google Mobile Ads (AdMob): no network. A load request fills on a later frame; a shown rewarded video
// rewards and closes on a later frame, unless a test says otherwise through AdMobHost. The event-args classes live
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
        public static void Initialize(string appId) { AdMobHost.AppId = appId; }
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
        internal void Opening() { Raise(OnAdOpening); }
        internal void Closed() { Raise(OnAdClosed); }
        internal void Failed() { Raise(OnAdFailedToLoad); }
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
        // Finished: rewarded, then closed; Skipped: closed; Failed: fails to show.
        public void Show()
        {
            if (!m_Loaded) return;
            m_Loaded = false;
            AdMobHost.Shown.Add("rewardedVideo");
            var outcome = AdMobHost.VideoResult;
            if (outcome == AdMobHost.Outcome.Failed) { Later.Run(Failed); return; }
            Opening();
            Later.Run(() =>
            {
                if (outcome == AdMobHost.Outcome.Finished) Raise(OnAdRewarded);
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
        void Refresh() { AdMobHost.BannerVisible = m_Loaded && !m_Hidden; }
    }
}

namespace GoogleMobileAds.Hosting
{
    // Test switches: whether ads load and how a rewarded video ends; what was shown.
    public static class AdMobHost
    {
        public enum Outcome { Finished, Skipped, Failed }
        public static bool Ready = true;
        public static Outcome VideoResult = Outcome.Finished;
        public static readonly List<string> Shown = new List<string>();
        public static bool BannerVisible { get; internal set; }
        public static string AppId { get; internal set; }

        public static void Reset()
        {
            Ready = true;
            VideoResult = Outcome.Finished;
            Shown.Clear();
            BannerVisible = false;
            AppId = null;
        }
    }
}
