/*
 * Defines in-app purchase states and types along with two logging contracts. The first logs named
 * events with a parameter dictionary and exposes IsThreadable. The second logs purchases,
 * application launches, sessions and level-ups.
 */
using System;
using System.Collections.Generic;

namespace EvdaFen.Diagnostics
{
	public enum IapState
	{
		IapStart,
		IapSuccess,
		IapFail
	}

	public enum IapType
	{
		IapNormal,
		IapOfferWall
	}

	public interface IEventLoggable
	{
		bool IsThreadable {get;}
		void LogEvent(string eventName, Dictionary<string, object> parameters);
	}

	public interface IStatisticsCollectable
	{
		/// <summary>
		/// Callers may omit both param and receipt, because each has a default.
		/// </summary>
		void LogIAP(string sku, IapState state, IapType type, Dictionary<string, object> param = null, string receipt = "");
		void LogApplicationLaunched(Dictionary<string, object> param = null, Action<string, bool> callback = null);
		void LogSession();
		void LogLevelUp(int level, Dictionary<string, object> param = null);
	}
}
