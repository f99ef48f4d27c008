using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.Services.Adjust
{
	/// <summary>
	/// Adjust attribution. The Adjust SDK does not run on this platform, so events are not sent
	/// and no response ever arrives; the service reports itself disabled.
	/// </summary>
	public class AdjustService : IAdjustService
	{
		public void AppDidLaunch(string appToken, com.adjust.sdk.AdjustUtil.AdjustEnvironment environment, com.adjust.sdk.AdjustUtil.LogLevel logLevel, System.Boolean eventBuffering)
		{
			Debug.LogWarning("Adjust is not available on this platform");
		}

		public void TrackEvent(string eventToken, Dictionary<string, string> parameters = null)
		{
		}

		public void TrackRevenue(double cents, string eventToken = null, Dictionary<string, string> parameters = null)
		{
		}

		public void SetResponseDelegate(Action<com.adjust.sdk.ResponseData> responseDelegate)
		{
		}

		public void SetEnabled(bool enabled)
		{
		}

		public bool IsEnabled()
		{
			return false;
		}
	}
}
