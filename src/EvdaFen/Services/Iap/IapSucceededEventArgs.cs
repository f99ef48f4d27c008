using System;

namespace EvdaFen.Services.Iap {
	/// <summary>
	/// Event args for the Iap success event.
	/// </summary>
	public class IapSucceededEventArgs : EventArgs {
		/// <summary>
		/// Order id reported for the successful purchase.
		/// </summary>
		public string OrderId;

		/// <summary>
		/// Product id purchased.
		/// </summary>
		public string Sku;
	}
}
