// Stand-in for AdMob's GoogleMobileAds.Api.InterstitialAd: loads at once; Show logs a line and closes the ad.
using System;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		// Loading never fails here, so failed-load handlers are not kept.
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
		public event EventHandler<EventArgs> OnAdClosed;

		string mAdUnitId;
		bool mLoaded;

		public InterstitialAd(string adUnitId)
		{
			mAdUnitId = adUnitId;
		}

		public void LoadAd(AdRequest request)
		{
			mLoaded = true;
		}

		public bool IsLoaded()
		{
			return mLoaded;
		}

		public void Show()
		{
			UnityEngine.Debug.Log("AdMob interstitial " + mAdUnitId + " shown");
			mLoaded = false;
			if (OnAdClosed != null) {
				OnAdClosed(this, EventArgs.Empty);
			}
		}
	}
}
