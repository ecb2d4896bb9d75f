/*
 * Adapter readiness; NotReady is zero and so is the default value.
 */
namespace GoogleMobileAds.Api
{
    public enum AdapterState
    {
        NotReady,
        Ready
    }
}
