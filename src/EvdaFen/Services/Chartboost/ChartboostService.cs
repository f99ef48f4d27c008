/*
 * Answers the Chartboost ad interface on a platform where the SDK does not run. Each cache or show
 * call reports failure at once, on the caller's thread and before returning. It does so through
 * the matching failed or finished event, with the location and a not-available reason. Every
 * HasCached check returns false. So a caller waiting for a cache result gets its failure callback
 * synchronously, and a caller that checks HasCached first never tries to show anything.
 */
using System;
using UnityEngine;

namespace EvdaFen.Services.Chartboost
{
	/// <summary>
	/// Chartboost ads. The Chartboost SDK does not run on this platform, so nothing is cached:
	/// every cache request fails and nothing is shown.
	/// </summary>
	public class ChartboostService : IChartboostService
	{
		/// <summary>
		/// Logged by Init and passed as the second argument of every failure and finish event.
		/// </summary>
		private const string NotAvailable = "Chartboost is not available on this platform";

		public event Action<string>			    CacheInterstitialSucceeded;
		public event Action<string, string>	    CacheInterstitialFailed;
		public event Action<string, string>	    InterstitialFinished;

		public event Action<string>			    CacheMoreAppsSucceeded;
		public event Action<string, string>	    CacheMoreAppsFailed;
		public event Action<string, string>	    MoreAppsFinished;

		public event Action<string>			    CacheRewardedVideoSucceeded;
		public event Action<string, string>	    CacheRewardedVideoFailed;
		public event Action<string, string>	    RewardedVideoFinished;

		public event Action<int>			    RewardedVideoCompleted;

		public void Init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession = true)
		{
			Debug.LogWarning(NotAvailable);
		}

		public void SetImpressionsUseActivities(bool impressionsUseActivities)
		{
		}

		/// <summary>
		/// Takes the event's delegate as a parameter, so the null check and the call see the same
		/// subscriber list. With no subscriber, the call does nothing.
		/// </summary>
		private static void Fail(Action<string, string> failed, string location)
		{
			if (failed != null)
			{
				failed(location, NotAvailable);
			}
		}

		/// <summary>
		/// Example: CacheInterstitial("menu") raises CacheInterstitialFailed("menu", NotAvailable)
		/// before it returns. Called with no argument, the location is "None".
		/// </summary>
		public void CacheInterstitial(string location = "None")
		{
			Fail(CacheInterstitialFailed, location);
		}

		public bool HasCachedInterstitial(string location = "None")
		{
			return false;
		}

		/// <summary>
		/// Reports the show as finished through InterstitialFinished, with the not-available
		/// reason, because this class declares no show-failed event.
		/// </summary>
		public void ShowInterstitial(string location = "None")
		{
			Fail(InterstitialFinished, location);
		}

		public void CacheMoreApps(string location = "None")
		{
			Fail(CacheMoreAppsFailed, location);
		}

		public bool HasCachedMoreApps(string location = "None")
		{
			return false;
		}

		public void ShowMoreApps(string location = "None")
		{
			Fail(MoreAppsFinished, location);
		}

		public void CacheRewardedVideo(string location = "None")
		{
			Fail(CacheRewardedVideoFailed, location);
		}

		public bool HasCachedRewardedVideo(string location = "None")
		{
			return false;
		}

		public void ShowRewardedVideo(string location = "None")
		{
			Fail(RewardedVideoFinished, location);
		}
	}
}
