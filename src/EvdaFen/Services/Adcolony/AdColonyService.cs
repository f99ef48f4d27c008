/*
 * Answers the AdColony ad interface on a platform where the SDK does not run. Every availability
 * check returns false, every reward amount 0, every name or id an empty string, and every zone
 * status "off", so callers go straight down their no-ad path. Only the custom id is remembered
 * between calls.
 */
using UnityEngine;

namespace EvdaFen.Services.Adcolony
{
	/// <summary>
	/// AdColony video ads. The AdColony SDK does not run on this platform, so no zone ever has a
	/// video and nothing is shown.
	/// </summary>
	public class AdColonyService : IAdColonyService
	{
		public event AdColony.VideoStartedDelegate              VideoStarted;
		public event AdColony.VideoFinishedDelegate             VideoFinished;
		public event AdColony.V4VCResultDelegate                V4VCResult;
		public event AdColony.AdAvailabilityChangeDelegate      AdAvailabilityChanged;

		/// <summary>
		/// Starts empty, so GetCustomID returns an empty string until SetCustomID is called, and
		/// after that returns whatever was given, null included.
		/// </summary>
		private string customId = string.Empty;

		/// <summary>
		/// Only logs a warning. The version, app id and zone ids are ignored, so no other method
		/// depends on Init having run.
		/// </summary>
		public void Init(string appVersion, string appId, params string[] zoneIds)
		{
			Debug.LogWarning("AdColony is not available on this platform");
		}

		public void SetCustomID(string customId)
		{
			this.customId = customId;
		}

		public string GetCustomID()
		{
			return customId;
		}

		public bool IsVideoAvailable()
		{
			return false;
		}

		public bool IsVideoAvailable(string zoneId)
		{
			return false;
		}

		public bool IsV4VCAvailable()
		{
			return false;
		}

		public bool IsV4VCAvailable(string zoneId)
		{
			return false;
		}

		public string GetDeviceID()
		{
			return string.Empty;
		}

		public string GetOpenUDID()
		{
			return string.Empty;
		}

		public string GetODIN1()
		{
			return string.Empty;
		}

		public int GetV4VCAmount()
		{
			return 0;
		}

		public int GetV4VCAmount(string zoneId)
		{
			return 0;
		}

		public string GetV4VCName()
		{
			return string.Empty;
		}

		public string GetV4VCName(string zoneId)
		{
			return string.Empty;
		}

		/// <summary>
		/// Returning false tells a caller that checks the result that no video was shown.
		/// </summary>
		public bool ShowVideoAd()
		{
			return false;
		}

		public bool ShowVideoAd(string zoneId)
		{
			return false;
		}

		public bool ShowV4VC(bool popupResult)
		{
			return false;
		}

		public bool ShowV4VC(bool popupResult, string zoneId)
		{
			return false;
		}

		/// <summary>
		/// Does nothing, so no V4VC result is ever reported to the caller.
		/// </summary>
		public void OfferV4VC(bool popupResult)
		{
		}

		public void OfferV4VC(bool popupResult, string zoneId)
		{
		}

		/// <summary>
		/// "off": the zone serves no ads.
		/// </summary>
		public string StatusForZone(string zoneId)
		{
			// The same answer for any zone id, null included.
			return "off";
		}
	}
}
