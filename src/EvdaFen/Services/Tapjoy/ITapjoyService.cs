/*
 * Declares a currency and placement contract. Init takes an application id, an optional alert flag
 * and a user id. Placement content is requested, checked and shown by name, and currency is
 * fetched, spent or awarded in points. Every method returns void except
 * IsPlacementContentAvailable, so the events are the interface's only report of results; for
 * example, CurrencyRequestSucceeded carries a string and an int.
 */
namespace EvdaFen.Services.Tapjoy
{
	using System;

	public interface ITapjoyService
	{
		event Action<bool>									InitCompleted;

		event Action<string>								RequestSucceed;
		event Action<string>								RequestFailed;

		event Action<string>								ContentIsReady;
		event Action<string>								ContentAppeared;
		event Action<string>								ContentDisappeared;

		event Action<string, int>							CurrencyRequestSucceeded;
		event Action<string>								CurrencyRequestFailed;

		event Action										SpendCurrencySucceeded;
		event Action<string>								SpendCurrencyFailed;

		event Action										AwardCurrencySucceeded;
		event Action<string>								AwardCurrencyFailed;

		event Action<int>									CurrencyEarned;

		void Init(string applicationId, bool showDefaultEarnedCurrencyAlert = false, string userId = null);
		void SetDebugEnabled(bool shouldEnable);

		void GetCurrencyBalance();
		void SpendCurrency(int points);
		void AwardCurrency(int points);

		void SetCurrencyMultiplier(int multiplier);
		void ActionComplete(string action);
		/// <summary>
		/// category is required, while param1 and param2 default to null.
		/// </summary>
		void TrackEvent(string eventName, string category, string param1 = null, string param2 = null);
		void SetUserCohortVariable(int index, string value);
		void SetUserLevel(int level);

		void RequestPlacement(string placementName);
		bool IsPlacementContentAvailable(string placementName);
		void ShowPlacementContent(string placementName);
	}
}
