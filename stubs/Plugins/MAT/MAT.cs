// Stand-in for the MobileAppTracking SDK (MATSDK): calls are accepted and dropped; nothing is measured and no callback fires.
using System;
using UnityEngine;

namespace MATSDK
{
	public class MATEvent
	{
	}

	public class MATDelegate : MonoBehaviour
	{
		public static event Action<string> onTrackerDidSucceed;
		public static event Action<string> onTrackerDidFail;
		public static event Action<string> onTrackerDidEnqueueRequest;
	}

	public class MATBinding : MonoBehaviour
	{
		public static void Init(string advertiserId, string conversionKey) { }
		public static void MeasureEvent(string eventName) { }
		public static void MeasureEvent(MATEvent matEvent) { }
		public static void MeasureSession() { }
		public static void SetAge(int age) { }
		public static void SetAllowDuplicates(bool allow) { }
		public static void SetAppAdTracking(bool adTrackingEnabled) { }
		public static void SetDebugMode(bool debug) { }
		public static void SetExistingUser(bool isExistingUser) { }
		public static void SetFacebookUserId(string fbUserId) { }
		public static void SetGender(int gender) { }
		public static void SetGoogleUserId(string googleUserId) { }
		public static void SetLocation(double latitude, double longitude, double altitude) { }
		public static void SetPackageName(string packageName) { }
		public static void SetPayingUser(bool isPayingUser) { }
		public static void SetTwitterUserId(string twitterUserId) { }
		public static void SetUserEmail(string userEmail) { }
		public static void SetUserId(string userId) { }
		public static void SetUserName(string userName) { }
		public static bool GetIsPayingUser() { return false; }
		public static string GetMATId() { return null; }
		public static string GetOpenLogId() { return null; }
		public static void SetAppleAdvertisingIdentifier(string advertiserIdentifier, bool trackingEnabled) { }
		public static void SetAppleVendorIdentifier(string vendorIdentifier) { }
		public static void SetJailbroken(bool isJailbroken) { }
		public static void SetShouldAutoDetectJailbroken(bool isAutoDetectJailbroken) { }
		public static void SetShouldAutoGenerateVendorIdentifier(bool shouldAutoGenerate) { }
		public static void SetUseCookieTracking(bool useCookieTracking) { }
		public static void SetAndroidId(string androidId) { }
		public static void SetDeviceId(string deviceId) { }
		public static void SetMacAddress(string macAddress) { }
		public static void SetGoogleAdvertisingId(string adId, bool isLATEnabled) { }
		public static void SetCurrencyCode(string currencyCode) { }
		public static void SetDelegate(bool enable) { }
		public static void SetSiteId(string siteId) { }
		public static void SetTRUSTeId(string tpid) { }
	}
}
