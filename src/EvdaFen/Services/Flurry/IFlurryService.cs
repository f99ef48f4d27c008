/*
 * Extends IEventLoggable with Init by app key. The isTimed flag of LogEvent pairs with the two
 * EndTimedEvent overloads, one of which adds parameters.
 */
namespace EvdaFen.Services.Flurry
{
	using System.Collections.Generic;
	using EvdaFen.Diagnostics;

	public interface IFlurryService : IEventLoggable
	{
		void Init(string appKey);
		void LogEvent(string eventName);
		void LogEvent(string eventName, bool isTimed);
		void EndTimedEvent(string eventName);
		void EndTimedEvent(string eventName, Dictionary<string, object> parameters);
	}
}
