/*
 * Simulated store that lets the purchase flow run without a real store. Calls must come in order:
 * Init sets Inited, RegisterProducts sets Available only if Inited is already true, and Purchase
 * and Consume need Available. A successful simulated purchase goes straight through Consume, so
 * listeners receive PurchaseSucceeded. The static switch chooses between success and failure.
 */
using EvdaFen;

namespace EvdaFen.Services.Iap
{
	public class IapMockService : IapService 
	{
		/// <summary>
		/// Static, so one setting applies to every mock instance; set it to false before Purchase
		/// to get PurchaseFailed instead.
		/// </summary>
		public static bool PurchaseWillSuccess = true;
		
		#region implemented abstract members of IapService

		public override void Init(string apiKey)
		{
			Inited = true;
		}

		public override void RegisterProducts(string[] skus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Register products");
			if(!Inited)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Register aborted: IAP is NOT inited.");
			}
			else
			{
				Available = true;
			}
		}

		public override void Purchase(string sku)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start purchase");
			if(!Available)
			{
				// An unavailable purchase only logs the error and raises no event, so listeners
				// hear nothing.
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase aborted: IAP is NOT available.");
			}
			else
			{
				if(PurchaseWillSuccess)
				{
					EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Purchase Succeeded: " + sku);

					// There is no real order, so a single empty order id is passed;
					// Purchase("gem") raises success with orderIds [""] and skus ["gem"].
					Consume(new string[]{string.Empty}, sku);
				}
				else
				{
					EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase failed: Simulated Failure");

					RaisePurchaseFailed();
				}
			}
		}

		public override void Consume(string[] orderIds, params string[] skus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start consume");
			if(!Available)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Consume aborted: IAP is NOT available.");
			}
			else
			{
				RaisePurchaseSucceeded(orderIds, skus);
			}
		}

		#endregion
	}
}
