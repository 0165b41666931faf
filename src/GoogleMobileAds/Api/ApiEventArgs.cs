/*
 * Event argument types that carry a reward's type and amount, a load-failure message, or a fetched
 * custom native template ad.
 */
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;
    using System;

	public class Reward : EventArgs {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

	public class AdFailedToLoadEventArgs : EventArgs {
        public string Message { get; set; }
    }

	public class CustomNativeEventArgs : EventArgs {
        // The ad fetched.
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
