// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api): the game imports this namespace but uses nothing from it.
namespace GoogleMobileAds.Api
{
    internal static class ApiNamespace
    {
    }
}
