/*
 * Wraps the MATSDK static binding as an instance service with events. The constructor makes sure a
 * MATDelegate component exists in the scene, creating an object that carries both MATDelegate and
 * MATBinding when none is found. It then hooks the static MATDelegate callbacks onto this
 * instance's events. Every other method passes its arguments unchanged to the MATBinding method of
 * the same name and returns its result. Each new instance adds three more handlers to the static
 * callbacks and nothing here removes them, so every instance created keeps relaying callbacks.
 */
using System;
using MATSDK;
using UnityEngine;


namespace EvdaFen.Services.MobileAppTracker
{
	public class MobileAppTrackerService : IMobileAppTrackerService
	{
		/// <summary>
		/// Raised with the data string that MATDelegate.onTrackerDidSucceed delivers.
		/// </summary>
		public event Action<string> TrackerSucceeded;
		
		public event Action<string> TrackerFailed;

		/// <summary>
		/// Raised with the reference id that MATDelegate.onTrackerDidEnqueueRequest delivers.
		/// </summary>
		public event Action<string> TrackerEnqueueRequested;
		
		public MobileAppTrackerService()
		{
			// Searches loaded objects for an active MATDelegate. Null means none exists yet; when
			// one is found, no second one is added.
			var matDelegate = UnityEngine.Object.FindObjectOfType<MATDelegate>();
			if(matDelegate == null)
			{
				var go = new GameObject("MobileAppTracker");
				go.AddComponent<MATDelegate>();
				// MATBinding is added only together with a newly created delegate. When a delegate
				// already exists, no binding component is added here.
				go.AddComponent<MATBinding>();
			}

			MATDelegate.onTrackerDidSucceed += (string data) =>
			{
				// An event with no subscribers is null and invoking it would throw, so each relay
				// checks first.
				if (TrackerSucceeded != null)
				{
					TrackerSucceeded (data);
				}
			};

			MATDelegate.onTrackerDidFail += (string error) =>
			{
				if (TrackerFailed != null)
				{
					TrackerFailed (error);
				}
			};

			MATDelegate.onTrackerDidEnqueueRequest += (string refId) =>
			{
				if (TrackerEnqueueRequested != null)
				{
					TrackerEnqueueRequested (refId);
				}
			};
		}
		
		/// <summary>
		/// Hands the advertiser id and conversion key to the binding; nothing is checked or stored
		/// here.
		/// </summary>
		public void Init(string advertiserId, string conversionKey)
		{
			MATBinding.Init(advertiserId, conversionKey);
		}

		public void MeasureEvent(string eventName)
		{
			MATBinding.MeasureEvent(eventName);
		}

		public void MeasureEvent(MATEvent matEvent)
		{
			MATBinding.MeasureEvent(matEvent);
		}

		public void MeasureSession()
		{
			MATBinding.MeasureSession();
		}

		public void SetAge(int age)
		{
			MATBinding.SetAge(age);
		}

		public void SetAllowDuplicates(bool allow)
		{
			MATBinding.SetAllowDuplicates(allow);
		}

		public void SetAppAdTracking(bool adTrackingEnabled)
		{
			MATBinding.SetAppAdTracking(adTrackingEnabled);
		}

		public void SetDebugMode(bool debug)
		{
			MATBinding.SetDebugMode(debug);
		}

		public void SetExistingUser(bool isExistingUser)
		{
			MATBinding.SetExistingUser(isExistingUser);
		}

		public void SetFacebookUserId(string fbUserId)
		{
			MATBinding.SetFacebookUserId(fbUserId);
		}

		/// <summary>
		/// The gender value is passed through as an integer with no range check.
		/// </summary>
		public void SetGender(int gender)
		{
			MATBinding.SetGender(gender);
		}

		public void SetGoogleUserId(string googleUserId)
		{
			MATBinding.SetGoogleUserId(googleUserId);
		}

		public void SetLocation(double latitude, double longitude, double altitude)
		{
			MATBinding.SetLocation(latitude, longitude, altitude);
		}

		public void SetPackageName(string packageName)
		{
			MATBinding.SetPackageName(packageName);
		}

		public void SetPayingUser(bool isPayingUser)
		{
			MATBinding.SetPayingUser(isPayingUser);
		}

		public void SetTwitterUserId(string twitterUserId)
		{
			MATBinding.SetTwitterUserId(twitterUserId);
		}

		public void SetUserEmail(string userEmail)
		{
			MATBinding.SetUserEmail(userEmail);
		}

		public void SetUserId(string userId)
		{
			MATBinding.SetUserId(userId);
		}

		public void SetUserName(string userName)
		{
			MATBinding.SetUserName(userName);
		}

		/// <summary>
		/// Getters return whatever the binding reports, with no caching in this class.
		/// </summary>
		public bool GetIsPayingUser()
		{
			return MATBinding.GetIsPayingUser();
		}

		public string GetMATId()
		{
			return MATBinding.GetMATId();
		}

		public string GetOpenLogId()
		{
			return MATBinding.GetOpenLogId();
		}

		public void SetAppleAdvertisingIdentifier(string advertiserIdentifier, bool trackingEnabled)
		{
			MATBinding.SetAppleAdvertisingIdentifier(advertiserIdentifier, trackingEnabled);
		}

		public void SetAppleVendorIdentifier(string vendorIdentifier)
		{
			MATBinding.SetAppleVendorIdentifier(vendorIdentifier);
		}

		public void SetJailbroken(bool isJailbroken)
		{
			MATBinding.SetJailbroken(isJailbroken);
		}

		public void SetShouldAutoDetectJailbroken(bool isAutoDetectJailbroken)
		{
			MATBinding.SetShouldAutoDetectJailbroken(isAutoDetectJailbroken);
		}

		public void SetShouldAutoGenerateVendorIdentifier(bool shouldAutoGenerate)
		{
			MATBinding.SetShouldAutoGenerateVendorIdentifier(shouldAutoGenerate);
		}

		public void SetUseCookieTracking(bool useCookieTracking)
		{
			MATBinding.SetUseCookieTracking(useCookieTracking);
		}

		public void SetAndroidId(string androidId)
		{
			MATBinding.SetAndroidId(androidId);
		}

		public void SetDeviceId(string deviceId)
		{
			MATBinding.SetDeviceId(deviceId);
		}

		public void SetMacAddress(string macAddress)
		{
			MATBinding.SetMacAddress(macAddress);
		}

		public void SetGoogleAdvertisingId(string adId, bool isLATEnabled)
		{
			MATBinding.SetGoogleAdvertisingId(adId, isLATEnabled);
		}

		public void SetCurrencyCode(string currency_code)
		{
			MATBinding.SetCurrencyCode(currency_code);
		}

		public void SetDelegate(bool enable)
		{
			MATBinding.SetDelegate(enable);
		}

		public void SetSiteId(string site_id)
		{
			MATBinding.SetSiteId(site_id);
		}

		/// <summary>
		/// Like the other setters, this forwards the id unchanged and keeps no copy.
		/// </summary>
		public void SetTRUSTeId(string tpid)
		{
			MATBinding.SetTRUSTeId(tpid);
		}	
	}
}
