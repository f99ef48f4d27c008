/*
 * iOS variant of the IAP service. Init is empty, and RegisterProducts only logs an error when
 * Inited is false. Purchase and Consume raise PurchaseFailed when Available is false, and do
 * nothing further when it is true. Neither flag is set in this class.
 */
using EvdaFen;
using UnityEngine;

namespace EvdaFen.Services.Iap
{
	public class IapIosService : IapService 
	{
		#region implemented abstract members of IapService

		public override void Init(string apiKey)
		{
		}

		public override void RegisterProducts(string[] skus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Register products");
			if(!Inited)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Register aborted: IAP is NOT inited.");
			}
		}

		public override void Purchase(string sku)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start purchase");
			if(!Available)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Purchase aborted: IAP is NOT available.");

				Debug.Log("Purchase aborted: IAP is NOT available.");

				// Raising the failure gives purchase listeners an outcome even though no purchase
				// was attempted.
				RaisePurchaseFailed();
			}
		}

		public override void Consume(string[] orderIds, params string[] skus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start consume");
			if(!Available)
			{
				EvdaFenDebugTrace.TaggedError(GetType().Name, "Consume aborted: IAP is NOT available.");

				// A consume that cannot run is reported through the same purchase-failed event as
				// a failed purchase.
				RaisePurchaseFailed();
			}
		}

		#endregion
	}
}
