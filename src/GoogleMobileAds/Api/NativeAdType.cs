namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Native ad types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// CustomTemplate ad type.
        /// </summary>
        CustomTemplate
    }
}
