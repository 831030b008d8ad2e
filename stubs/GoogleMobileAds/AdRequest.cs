// Stand-in for AdMob's GoogleMobileAds.Api.AdRequest: an empty request that the stand-in ads load at once.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
	}
}
