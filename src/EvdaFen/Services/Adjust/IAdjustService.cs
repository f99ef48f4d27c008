/*
 * Declares an attribution-tracking contract over Adjust SDK types. AppDidLaunch sets the token,
 * environment, log level and event buffering, and TrackEvent and TrackRevenue each take an
 * optional parameter dictionary. SetEnabled and IsEnabled pair as a setter and a getter.
 */
namespace EvdaFen.Services.Adjust
{
	using System;
	using System.Collections.Generic;

	public interface IAdjustService
	{
		void AppDidLaunch(string appToken, com.adjust.sdk.AdjustUtil.AdjustEnvironment environment, com.adjust.sdk.AdjustUtil.LogLevel logLevel, System.Boolean eventBuffering);
		void TrackEvent(string eventToken, Dictionary<string, string> parameters = null);
		void TrackRevenue(double cents, string eventToken = null, Dictionary<string, string> parameters = null);

		void SetResponseDelegate(Action<com.adjust.sdk.ResponseData> responseDelegate);

		void SetEnabled(bool enabled);
		bool IsEnabled();
	}
}
