/*
 * Declares an in-app purchase contract. Init takes a key, RegisterProducts and Purchase take skus,
 * and Consume takes order ids and skus. Because it extends INotifyPropertyChanged, Inited and
 * Available can be observed.
 */
namespace EvdaFen.Services.Iap
{
	using System;
	using System.ComponentModel;

	public interface IIapService : INotifyPropertyChanged
	{
		event EventHandler<IapSucceededEventArgs>	    PurchaseSucceeded;
		event EventHandler<EventArgs>				    PurchaseFailed;

		bool									        Inited { get; }
		bool									        Available { get; }

		void									        Init(string iapKey);
		void									        RegisterProducts(string[] skus);
		void									        Purchase(string sku);
		void									        Consume(string[] orderIds, params string[] skus);
	}
}
