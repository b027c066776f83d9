// Stand-in for the Google Mobile Ads plug-in: only the types that src/GoogleMobileAds names, and
// RewardBasedVideoAd.IsLoaded, which the BRIRARA_Lib stand-in loads and plays.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class RewardBasedVideoAd
    {
        internal bool loaded;

        public bool IsLoaded() => loaded;
    }
}
