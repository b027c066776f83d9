using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines the callbacks for an AdLoaderClient. Interface intended for internal usage.
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// The result arrives through one of the events above, not as a return value.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
