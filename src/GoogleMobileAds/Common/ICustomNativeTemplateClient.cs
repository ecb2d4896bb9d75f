/*
 * Reads a custom native template's id and its assets by key, either as image bytes or as text. It
 * also reports clicks per asset name and records impressions.
 */
using System.Collections.Generic;
namespace GoogleMobileAds.Common
{
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId ();
        byte[] GetImageByteArray (string key);
        List<string> GetAvailableAssetNames ();
        string GetText (string key);
        void PerformClick (string assetName);
        void RecordImpression ();
    }
}
