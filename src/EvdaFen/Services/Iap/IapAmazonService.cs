/*
 * Amazon store variant of the IAP service, driven by the flags held in the base class. Init and
 * RegisterProducts only trace. Purchase only logs an error when Available is false. Consume raises
 * PurchaseSucceeded whenever Available is true. Nothing in this class sets Available.
 */
using EvdaFen;
using UnityEngine;

namespace EvdaFen.Services.Iap
{
	public class IapAmazonService : IapService 
	{
		#region implemented abstract members of IapService

		public override void Init(string apiKey)
		{
			
		}

		public override void RegisterProducts(string[] skus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Register products");
		}

		public override void Purchase(string sku)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start purchase");
			if(!Available)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase aborted: IAP is NOT available.");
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
				// Success is reported at once with the caller's order ids and skus passed through
				// unchanged.
				RaisePurchaseSucceeded(orderIds, skus);
			}
		}

		#endregion
	}
}
