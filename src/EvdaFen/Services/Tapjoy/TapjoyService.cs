/*
 * Stands in for Tapjoy offers and currency with failures only. Init logs and reports false through
 * InitCompleted, and the three currency calls raise their failure event with the shared message. A
 * placement request raises RequestFailed, and every other call does nothing. No success or content
 * event is ever raised here. Each event fires inside the call that causes it, so listeners must
 * subscribe before making the call.
 */
using System;
using UnityEngine;

namespace EvdaFen.Services.Tapjoy
{
	/// <summary>
	/// Tapjoy offers and currency. The Tapjoy SDK does not run on this platform: Init reports
	/// failure, currency requests fail and no placement has content.
	/// </summary>
	public class TapjoyService : ITapjoyService
	{
		private const string NotAvailable = "Tapjoy is not available on this platform";

		public event Action<bool>				InitCompleted;

		public event Action<string>				RequestSucceed;
		public event Action<string>				RequestFailed;

		public event Action<string>				ContentIsReady;
		public event Action<string>				ContentAppeared;
		public event Action<string>				ContentDisappeared;

		public event Action<string, int>		CurrencyRequestSucceeded;
		public event Action<string>				CurrencyRequestFailed;

		public event Action						SpendCurrencySucceeded;
		public event Action<string>				SpendCurrencyFailed;

		public event Action						AwardCurrencySucceeded;
		public event Action<string>				AwardCurrencyFailed;

		public event Action<int>				CurrencyEarned;

		/// <summary>
		/// Raises the given failure event with NotAvailable, or does nothing when no handler is
		/// attached. The event comes in as a delegate value, so this one helper serves all three
		/// currency calls.
		/// </summary>
		private static void Fail(Action<string> failed)
		{
			if (failed != null)
			{
				failed(NotAvailable);
			}
		}

		public void Init(string applicationId, bool showDefaultEarnedCurrencyAlert = false, string userId = null)
		{
			Debug.LogWarning(NotAvailable);
			if (InitCompleted != null)
			{
				// Raised at once, before Init returns.
				InitCompleted(false);
			}
		}

		public void SetDebugEnabled(bool shouldEnable)
		{
		}

		public void GetCurrencyBalance()
		{
			Fail(CurrencyRequestFailed);
		}

		public void SpendCurrency(int points)
		{
			Fail(SpendCurrencyFailed);
		}

		public void AwardCurrency(int points)
		{
			Fail(AwardCurrencyFailed);
		}

		public void SetCurrencyMultiplier(int multiplier)
		{
		}

		public void ActionComplete(string action)
		{
		}

		public void TrackEvent(string eventName, string category, string param1 = null, string param2 = null)
		{
		}

		public void SetUserCohortVariable(int index, string value)
		{
		}

		public void SetUserLevel(int level)
		{
		}

		public void RequestPlacement(string placementName)
		{
			if (RequestFailed != null)
			{
				// Passes the placement's name rather than NotAvailable, so a listener can tell
				// which request failed.
				RequestFailed(placementName);
			}
		}

		public bool IsPlacementContentAvailable(string placementName)
		{
			return false;
		}

		public void ShowPlacementContent(string placementName)
		{
		}
	}
}
