using System;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.MvvmCross.Binding.Unity.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
	/// <summary>
	/// A screen holding collection views: disposables and messenger subscriptions added by the view are released when it is
	/// disposed.
	/// </summary>
	public abstract class BaseCollectionViewController : MvxCollectionViewController
	{
		private readonly ViewSubscriptions _subscriptions = new ViewSubscriptions();

		protected void AddDisposable(IDisposable disposable)
		{
			_subscriptions.AddDisposable(disposable);
		}

		protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			_subscriptions.Publish(message);
		}

		protected MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			return _subscriptions.Subscribe(deliveryAction);
		}

		protected void Unsubscribe(MvxSubscriptionToken token)
		{
			_subscriptions.Unsubscribe(token);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_subscriptions.Dispose();
			base.Dispose(disposing);
		}
	}
}
