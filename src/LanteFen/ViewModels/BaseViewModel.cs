using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	/// <summary>
	/// Base of the game's view models: the user model and services, messenger subscriptions kept
	/// until closed, disposables released on dispose, and the close command of a panel.
	/// </summary>
	public abstract class BaseViewModel : MvxViewModel, IDisposable
	{
		public class BaseViewModelParameters
		{
			/// <summary>
			/// Set when the panel is opened by the main menu's UI process: the panel then marks a
			/// panel as opened and closes on a ClosePanelMessage.
			/// </summary>
			public bool UpdateUIProcess { get; set; }
		}

		private readonly List<IDisposable> _disposables = new List<IDisposable>();
		private readonly List<MvxSubscriptionToken> _subscriptionTokens = new List<MvxSubscriptionToken>();
		private MvxSubscriptionToken _onClosePanelToken;
		private ICommand _closeCommand;
		private ICommand _updateGameCommand;
		private bool _disposed;

		private UserModel _userModel;
		private IMvxMessenger _messenger;
		private IStatisticsService _iStatisticsService;
		private IVoiceOverService _iVoiceOverService;
		private IMvxSound _iMvxSound;

		public UserModel UserModel
		{
			get
			{
				if (_userModel == null)
				{
					_userModel = Mvx.Resolve<UserModel>();
				}

				return _userModel;
			}
		}

		protected IMvxMessenger Messenger
		{
			get
			{
				if (_messenger == null)
				{
					_messenger = Mvx.Resolve<IMvxMessenger>();
				}

				return _messenger;
			}
		}

		public IStatisticsService IStatisticsService
		{
			get
			{
				if (_iStatisticsService == null)
				{
					_iStatisticsService = Mvx.Resolve<IStatisticsService>();
				}

				return _iStatisticsService;
			}
		}

		public IVoiceOverService IVoiceOverService
		{
			get
			{
				if (_iVoiceOverService == null)
				{
					_iVoiceOverService = Mvx.Resolve<IVoiceOverService>();
				}

				return _iVoiceOverService;
			}
		}

		public IMvxSound IMvxSound
		{
			get
			{
				if (_iMvxSound == null)
				{
					_iMvxSound = Mvx.Resolve<IMvxSound>();
				}

				return _iMvxSound;
			}
		}

		/// <summary>
		/// Raises the change with the old and the new value.
		/// </summary>
		protected void RaisePropertyChanged<T>(Expression<Func<T>> property, T oldValue, T newValue)
		{
			RaisePropertyChanged(new PropertyChangedExtendedEventArgs<T>(GetPropertyNameFromExpression(property), oldValue, newValue));
		}

		#region Close

		public ICommand CloseCommand
		{
			get { return _closeCommand ?? (_closeCommand = new MvxCommand(() => DoClose())); }
		}

		/// <summary>
		/// Closes the view of this view model and releases its subscriptions and disposables.
		/// </summary>
		protected virtual bool DoClose()
		{
			if (_onClosePanelToken != null)
			{
				Unsubscribe(_onClosePanelToken);
				_onClosePanelToken = null;
			}

			var result = Close(this);
			Dispose();
			return result;
		}

		/// <summary>
		/// Marks a panel as opened, so the main menu holds back its UI process, and closes this
		/// panel when a ClosePanelMessage comes.
		/// </summary>
		protected void SubscribeClosePanelMessage()
		{
			UpdateUIPanelOpened(true);
			if (_onClosePanelToken == null)
			{
				_onClosePanelToken = Subscribe<ClosePanelMessage>(OnClosePanel);
			}
		}

		private void OnClosePanel(ClosePanelMessage message)
		{
			DoClose();
		}

		protected void UpdateUIPanelOpened(bool flag)
		{
			UserModel.UpdateUIPanelOpened(flag);
		}

		protected void UpdateEditMode(bool flag)
		{
			UserModel.UpdateEditMode(flag);
		}

		protected void UpdateMapCutsceneStarted(bool flag)
		{
			UserModel.UpdateMapCutsceneStarted(flag);
		}

		protected void UpdateFactoryPanelOpened(bool flag)
		{
			UserModel.UpdateFactoryPanelOpened(flag);
		}

		#endregion

		#region Game progress

		/// <summary>
		/// Brings the game up to the current game time and commits what changed.
		/// </summary>
		public ICommand UpdateGameCommand
		{
			get { return _updateGameCommand ?? (_updateGameCommand = new MvxCommand(DoUpdateGame)); }
		}

		private void DoUpdateGame()
		{
			UserModel.UpdateGameProgress(GameTime.CurrentGameTime);
			UserModel.CommitDatabase();
		}

		#endregion

		#region Navigation

		/// <summary>
		/// The view model of the view shown last.
		/// </summary>
		protected IMvxViewModel GetCurrentViewModel()
		{
			return Mvx.Resolve<IMvxUnityViewPresenter>().GetCurrentViewModel();
		}

		/// <summary>
		/// Shows the view model with its parameters; whether it is wanted as a modal goes to the
		/// presenter in the presentation bundle.
		/// </summary>
		protected bool ShowViewModel<TViewModel>(object parameterValuesObject, bool showAsModal) where TViewModel : IMvxViewModel
		{
			var presentationBundle = new MvxBundle(new Dictionary<string, string> { { "ShowAsModal", showAsModal.ToString() } });
			return ShowViewModel<TViewModel>(parameterValuesObject, presentationBundle);
		}

		protected void UpdatePanelHideMainMenu(bool flag)
		{
			UserModel.UpdatePanelHideMainMenu(flag);
		}

		#endregion

		#region Messenger

		protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			Messenger.Publish(message);
		}

		/// <summary>
		/// The token is kept by the view model, so the subscription lives until it is unsubscribed
		/// or the view model is disposed.
		/// </summary>
		protected MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage
		{
			var token = Messenger.Subscribe(deliveryAction, MvxReference.Weak, tag);
			_subscriptionTokens.Add(token);
			return token;
		}

		protected void Unsubscribe(MvxSubscriptionToken token)
		{
			if (token == null)
			{
				return;
			}

			_subscriptionTokens.Remove(token);
			token.Dispose();
		}

		#endregion

		#region Interaction requests

		protected void RaiseRequest<T>(InteractionRequest<T> request, T context)
		{
			InvokeOnMainThread(() => request.Raise(context));
		}

		/// <summary>
		/// A request without context; callers that pass one pass null.
		/// </summary>
		protected void RaiseRequest(InteractionRequest request, object context = null)
		{
			InvokeOnMainThread(() => request.Raise());
		}

		#endregion

		#region IDisposable Implementation

		protected void AddDisposable(IDisposable disposable)
		{
			_disposables.Add(disposable);
		}

		protected void RemoveDisposable(IDisposable disposable)
		{
			_disposables.Remove(disposable);
		}

		public IDisposable WeakSubscribe<T>(Expression<Func<T>> property, EventHandler<System.ComponentModel.PropertyChangedEventArgs> handler)
		{
			return Cirrious.CrossCore.WeakSubscription.MvxWeakSubscriptionExtensionMethods.WeakSubscribe(this, property, handler);
		}

		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			_disposed = true;
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				Clear();
			}
		}

		/// <summary>
		/// Drops every messenger subscription and releases every disposable the view model holds.
		/// </summary>
		protected void Clear()
		{
			foreach (var token in _subscriptionTokens.ToArray())
			{
				token.Dispose();
			}
			_subscriptionTokens.Clear();

			foreach (var disposable in _disposables.ToArray())
			{
				disposable.Dispose();
			}
			_disposables.Clear();
		}

		#endregion
	}
}
