using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Gives access to a loaded custom native template ad. Its assets are looked up by the names
    /// GetAvailableAssetNames returns.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        // Returns the custom native template's ID.
        string GetTemplateId();

        // Returns the image asset with the associated assetName.
        byte[] GetImageByteArray(string key);

        // Returns all asset names associated with a native template.
        List<string> GetAvailableAssetNames();

        // Returns a string asset with the associated assetName.
        string GetText(string key);

        // Performs a click action for specified asset.
        void PerformClick(string assetName);

        // Records an impression for this native ad.
        void RecordImpression();
    }
}
