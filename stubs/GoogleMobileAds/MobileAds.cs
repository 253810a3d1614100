// Stand-in for GoogleMobileAds.Api.MobileAds (Google Mobile Ads plugin): starting the SDK needs nothing here.
namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }
}
