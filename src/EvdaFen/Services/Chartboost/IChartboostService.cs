/*
 * Declares an ad contract for three kinds of ad: interstitials, more-apps and rewarded videos.
 * Each kind has Cache, HasCached and Show methods keyed by a location string, plus Succeeded,
 * Failed and Finished events. Init takes an app id, a signature and a first-session flag that
 * defaults to true.
 */
namespace EvdaFen.Services.Chartboost
{
	using System;

	public interface IChartboostService
	{
		event Action<string>			    CacheInterstitialSucceeded;
		event Action<string, string>	    CacheInterstitialFailed;
		event Action<string, string>	    InterstitialFinished;

		event Action<string>			    CacheMoreAppsSucceeded;
		event Action<string, string>	    CacheMoreAppsFailed;
		event Action<string, string>	    MoreAppsFinished;

		event Action<string>			    CacheRewardedVideoSucceeded;
		event Action<string, string>	    CacheRewardedVideoFailed;
		event Action<string, string>	    RewardedVideoFinished;

		event Action<int>				    RewardedVideoCompleted;

		void Init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession = true);
		void SetImpressionsUseActivities(bool impressionsUseActivities);

		/// <summary>
		/// Every location parameter defaults to the literal "None", so all calls that omit it pass
		/// that same string.
		/// </summary>
		void CacheInterstitial(string location = "None");
		bool HasCachedInterstitial(string location = "None");
		void ShowInterstitial(string location = "None");

		void CacheMoreApps(string location = "None");
		bool HasCachedMoreApps(string location = "None");
		void ShowMoreApps(string location = "None");

		void CacheRewardedVideo(string location = "None");
		bool HasCachedRewardedVideo(string location = "None");
		void ShowRewardedVideo(string location = "None");
	}
}
