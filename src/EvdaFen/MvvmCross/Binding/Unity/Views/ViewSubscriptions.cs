/*
 * Holds what a view must release: the disposables it adds and the tokens of its messenger
 * subscriptions, with the messenger resolved on first use. Dispose disposes the tokens first, then
 * the disposables, and empties both lists, so a second call has nothing left to dispose.
 */
using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// What a view holds until it is disposed: its disposables (weak subscriptions) and its
	/// messenger subscriptions.
	/// </summary>
	public sealed class ViewSubscriptions
	{
		private readonly List<IDisposable> _disposables = new List<IDisposable>();
		private readonly List<MvxSubscriptionToken> _tokens = new List<MvxSubscriptionToken>();
		private IMvxMessenger _messenger;

		public IMvxMessenger Messenger
		{
			// Resolved only here, so a view that never publishes or subscribes never asks for a
			// messenger.
			get { return _messenger ?? (_messenger = Mvx.Resolve<IMvxMessenger>()); }
		}

		public void AddDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			Messenger.Publish(message);
		}

		public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
		{
			var token = Messenger.Subscribe(deliveryAction);
			_tokens.Add(token);
			return token;
		}

		public void Unsubscribe(MvxSubscriptionToken token)
		{
			// A null token is ignored; a token not held in the list is still disposed.
			if (token == null)
				return;
			_tokens.Remove(token);
			token.Dispose();
		}

		public void Dispose()
		{
			foreach (var token in _tokens.ToArray())
				token.Dispose();
			_tokens.Clear();
			foreach (var disposable in _disposables.ToArray())
				disposable.Dispose();
			_disposables.Clear();
		}
	}
}
