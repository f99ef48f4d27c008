using System;
using System.ComponentModel;
using UnityEngine;

namespace EvdaFen.Services.Iap
{
	/// <summary>
	/// Base of the store services. Instantiate picks the store of the platform the game runs on
	/// and keeps it as Instance. Inited and Available raise PropertyChanged when they change.
	/// </summary>
	public abstract class IapService : IIapService
	{
		public event EventHandler<IapSucceededEventArgs>	PurchaseSucceeded;
		public event EventHandler<EventArgs>				PurchaseFailed;
		public event PropertyChangedEventHandler			PropertyChanged;

		public static IapService Instance { get; private set; }

		private bool _inited;
		private bool _available;

		public bool Inited
		{
			get { return _inited; }
			protected set
			{
				if (_inited != value)
				{
					_inited = value;
					RaisePropertyChanged("Inited");
				}
			}
		}

		public bool Available
		{
			get { return _available; }
			set
			{
				if (_available != value)
				{
					_available = value;
					RaisePropertyChanged("Available");
				}
			}
		}

		/// <summary>
		/// Android builds sell through the Amazon store and every other platform through the iOS
		/// store; a platform without its store never becomes available.
		/// </summary>
		public static IapService Instantiate()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				Instance = new IapAmazonService();
			}
			else
			{
				Instance = new IapIosService();
			}
			return Instance;
		}

		public abstract void Init(string iapKey);
		public abstract void RegisterProducts(string[] skus);
		public abstract void Purchase(string sku);
		public abstract void Consume(string[] orderIds, params string[] skus);

		/// <summary>
		/// Raises PurchaseSucceeded once per sku, paired with the order id at the same index.
		/// </summary>
		protected void RaisePurchaseSucceeded(string[] orderIds, string[] skus)
		{
			for (int i = 0; i < skus.Length; i++)
			{
				if (PurchaseSucceeded != null)
				{
					PurchaseSucceeded(this, new IapSucceededEventArgs { OrderId = i < orderIds.Length ? orderIds[i] : null, Sku = skus[i] });
				}
			}
		}

		protected void RaisePurchaseFailed()
		{
			if (PurchaseFailed != null)
			{
				PurchaseFailed(this, EventArgs.Empty);
			}
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
