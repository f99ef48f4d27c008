using System;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// A bindable part of a screen: disposables and messenger subscriptions added by the view are released when it is
	/// disposed.
	/// </summary>
	public abstract class BaseView : MvxView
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
