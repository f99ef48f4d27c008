/*
 * Declares a video-ad service contract. Init takes an app version, an app id and any number of
 * zone ids. The availability, getter, Show and Offer calls query or play ads, and the four SDK
 * delegate events are declared for outcomes. Most of these calls come in pairs: one overload takes
 * no zone and the other takes a zoneId argument.
 */
namespace EvdaFen.Services.Adcolony
{
	public interface IAdColonyService
	{
		event AdColony.VideoStartedDelegate              VideoStarted;
		event AdColony.VideoFinishedDelegate             VideoFinished;
		event AdColony.V4VCResultDelegate                V4VCResult;
		event AdColony.AdAvailabilityChangeDelegate      AdAvailabilityChanged;
		
		void Init(string appVersion, string appId, params string[] zoneIds);
		void SetCustomID(string customId);
		string GetCustomID();
		
		bool IsVideoAvailable();
		bool IsVideoAvailable(string zoneId);
		
		bool IsV4VCAvailable();
		bool IsV4VCAvailable(string zoneId);
		
		string GetDeviceID();
		string GetOpenUDID();
		string GetODIN1();
		int GetV4VCAmount();
		int GetV4VCAmount(string zoneId);
		string GetV4VCName();
		string GetV4VCName(string zoneId);
		
		bool ShowVideoAd();
		bool ShowVideoAd(string zoneId);
		
		bool ShowV4VC(bool popupResult);
		bool ShowV4VC(bool popupResult, string zoneId);
		
		void OfferV4VC(bool popupResult);
		void OfferV4VC(bool popupResult, string zoneId);
		
		string StatusForZone(string zoneId);
	}
}
