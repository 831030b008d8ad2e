// Stand-in for Unity Ads (UnityEngine.Advertisements): a video ready once initialized; Show logs a line and reports it watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool sInitialized;

		public static void Initialize(string gameId)
		{
			sInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return sInitialized;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Unity Ads video " + placementId + " shown");
			options.resultCallback(ShowResult.Finished);
		}
	}
}
