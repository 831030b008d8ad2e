using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using GoogleMobileAds.Api;

/// <summary>
/// Ads of two networks: AdMob ("admob") for the banner and the interstitial, Unity Ads ("unity")
/// for the rewarded video.
/// </summary>
public class AdManager
{
	const string ADMOB_BANNER_ID = "admob-banner";
	const string ADMOB_INTERS_ID = "admob-interstitial";
	const string UNITY_GAME_ID = "unity-game";
	const string UNITY_VIDEO_ID = "rewardedVideo";

	static AdManager mInstance;

	public static AdManager getInstance()
	{
		if (mInstance == null) {
			mInstance = new AdManager ();
		}
		return mInstance;
	}

	// Open panels that want the banner; it shows while this is above 0.
	public int mBannerCount = 0;

	// Names of the networks with a video ready, refreshed by checkVideo.
	public List<string> mArrayAvails_video = new List<string> ();

	public UnityEvent mEventVideoChange = new UnityEvent ();
	public UnityEvent mEventVideoFin = new UnityEvent ();

	BannerView mBannerView;
	InterstitialAd mInterstitial;

	AdManager()
	{
		mBannerView = new BannerView (ADMOB_BANNER_ID, AdPosition.Bottom);
		mBannerView.LoadAd (new AdRequest ());
		mBannerView.Hide ();

		requestInters ();

		Advertisement.Initialize (UNITY_GAME_ID);
	}

	public void bannerCount(bool isAdd)
	{
		mBannerCount += isAdd ? 1 : -1;
		if (mBannerCount > 0) {
			mBannerView.Show ();
		} else {
			mBannerView.Hide ();
		}
	}

	// An interstitial shows once, so a new one is loaded after each close.
	void requestInters()
	{
		mInterstitial = new InterstitialAd (ADMOB_INTERS_ID);
		mInterstitial.OnAdFailedToLoad += (sender, args) => Debug.Log ("AdMob interstitial failed to load: " + args.Message);
		mInterstitial.OnAdClosed += (sender, args) => requestInters ();
		mInterstitial.LoadAd (new AdRequest ());
	}

	public void showInters(string name)
	{
		if (name == "admob" && mInterstitial.IsLoaded ()) {
			mInterstitial.Show ();
		}
	}

	public void checkVideo()
	{
		List<string> avails = new List<string> ();
		if (Advertisement.IsReady (UNITY_VIDEO_ID)) {
			avails.Add ("unity");
		}

		if (!avails.SequenceEqual (mArrayAvails_video)) {
			mArrayAvails_video = avails;
			mEventVideoChange.Invoke ();
		}
	}

	public void showVideo(string name)
	{
		if (name == "unity") {
			ShowOptions options = new ShowOptions ();
			options.resultCallback = onUnityVideoResult;
			Advertisement.Show (UNITY_VIDEO_ID, options);
		}
	}

	void onUnityVideoResult(ShowResult result)
	{
		if (result == ShowResult.Finished) {
			mEventVideoFin.Invoke ();
		}
	}
}
