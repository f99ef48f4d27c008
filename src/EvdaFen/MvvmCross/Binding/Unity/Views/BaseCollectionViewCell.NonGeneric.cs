using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// A cell of a collection view (a list element or a world object): disposables and messenger subscriptions added by the view are released when it is
	/// disposed.
	/// </summary>
	public abstract class BaseCollectionViewCell : MvxCollectionViewCell
	{
		private readonly ViewSubscriptions _subscriptions = new ViewSubscriptions();

		/// <summary>
		/// Runs the bindings once the cell has its data context (at once if it has one already).
		/// </summary>
		protected void DelayBind(Action bindingAction)
		{
			MvxBindingContextOwnerExtensions.DelayBind(this, bindingAction);
		}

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
