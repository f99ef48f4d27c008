/*
 * Declares a video-ad contract: Init by app id, an availability check, and plain or incentivized
 * adverts. Events are declared for ad start, end, cache availability and viewing.
 */
namespace EvdaFen.Services.Vungle
{
	using System;

	public interface IVungleService
	{
		event Action			AdStarted;
		event Action			AdEnded;
		event Action			CachedAdAvailable;
		event Action<double, double>	AdViewed;

		void Init(string appId);
		void SetSoundEnabled(bool isEnabled);
		bool IsAdvertAvailable();
		void DisplayAdvert();
		void DisplayIncentivizedAdvert(string user = "");
	}
}
