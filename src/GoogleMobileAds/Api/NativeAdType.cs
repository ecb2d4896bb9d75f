/*
 * Native ad kinds; CustomTemplate is the only member and also the default.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate
    }
}
