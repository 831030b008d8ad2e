// Stand-in for AdMob's GoogleMobileAds.Api.BannerView: a banner that loads at once and shows nothing but a log line.
namespace GoogleMobileAds.Api
{
	public enum AdPosition { Bottom }

	public class BannerView
	{
		string mAdUnitId;

		public BannerView(string adUnitId, AdPosition position)
		{
			mAdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			UnityEngine.Debug.Log("AdMob banner " + mAdUnitId + " loaded");
		}

		public void Show()
		{
			UnityEngine.Debug.Log("AdMob banner " + mAdUnitId + " shown");
		}

		public void Hide()
		{
			UnityEngine.Debug.Log("AdMob banner " + mAdUnitId + " hidden");
		}
	}
}
