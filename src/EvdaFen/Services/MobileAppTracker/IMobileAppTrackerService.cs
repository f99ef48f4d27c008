/*
 * Declares a conversion-tracking contract. Init takes an advertiser id and a conversion key, the
 * Measure calls record named events, MATEvent objects or sessions, and setters assign user, device
 * and platform attributes. The three events each carry one string, and the iOS and Android regions
 * group the platform-specific setters.
 */
namespace EvdaFen.Services.MobileAppTracker
{
	using System;

	public interface IMobileAppTrackerService
	{
		event Action<string>				    TrackerSucceeded;
		event Action<string>				    TrackerFailed;
		event Action<string>				    TrackerEnqueueRequested;

		void Init(string advertiserId, string conversionKey);

		void MeasureEvent(string eventName);
		/// <summary>
		/// Takes a MATSDK.MATEvent object instead of just a name.
		/// </summary>
		void MeasureEvent(MATSDK.MATEvent matEvent);
		void MeasureSession();

		void SetAge(int age);
		void SetAllowDuplicates(bool allow);
		void SetAppAdTracking(bool adTrackingEnabled);
		void SetDebugMode(bool debug);
		void SetExistingUser(bool isExistingUser);
		void SetFacebookUserId(string fbUserId);
		/// <summary>
		/// Gender is passed as a bare int, and this interface defines no mapping for its values.
		/// </summary>
		void SetGender(int gender);
		void SetGoogleUserId(string googleUserId);
		/// <summary>
		/// Takes latitude, longitude and altitude as doubles, in that order.
		/// </summary>
		void SetLocation(double latitude, double longitude, double altitude);
		void SetPackageName(string packageName);
		void SetPayingUser(bool isPayingUser);
		void SetTwitterUserId(string twitterUserId);
		void SetUserEmail(string userEmail);
		void SetUserId(string userId);
		void SetUserName(string userName);
		/// <summary>
		/// The only getter among the user setters; it pairs with SetPayingUser.
		/// </summary>
		bool GetIsPayingUser();

		string GetMATId();
		string GetOpenLogId();

		#region iOS API
		void SetAppleAdvertisingIdentifier(string advertiserIdentifier, bool trackingEnabled); 
		void SetAppleVendorIdentifier(string vendorIdentifier);
		void SetJailbroken(bool isJailbroken);
		void SetShouldAutoDetectJailbroken(bool isAutoDetectJailbroken);
		void SetShouldAutoGenerateVendorIdentifier(bool shouldAutoGenerate);
		void SetUseCookieTracking(bool useCookieTracking);
		#endregion

		#region Android API
		void SetAndroidId(string androidId);
		void SetDeviceId(string deviceId);
		void SetMacAddress(string macAddress);
		void SetGoogleAdvertisingId(string adId, bool isLATEnabled);
		void SetCurrencyCode(string currency_code);
		void SetDelegate(bool enable);
		void SetSiteId(string site_id);
		void SetTRUSTeId(string tpid);
		#endregion
	}
}
