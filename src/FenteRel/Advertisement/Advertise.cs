namespace FenteRel.Advertisement
{
    /// <summary>
    /// One ad network as AdManager drives it: availability checks and show calls for banners,
    /// interstitials and rewarded videos. Results go back through Manager.AdManager.
    /// </summary>
    public interface Advertise
    {
        void InitializeAd();
        bool IsBannerAvailable();
        bool IsInterstitialAvailable();
        bool IsVideoAvailable();
        void ShowBannerAd();
        void HideBannerAd();
        void ShowInterstitialAd();
        void ShowVideoAd();
    }
}
