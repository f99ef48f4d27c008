/*
 * Mirrors the user's coin and gem totals and the currency display flag from UserModel.UserData for
 * binding, and handles the add-coin and add-gem buttons. Init weakly subscribes to the three
 * UserData properties, copies the current totals, and then sets ShowDisplay to true. Both add
 * commands do nothing before the tutorial ends. After that they publish a camera tap and, with the
 * cheat switch on, grant currency directly. Otherwise they open the IAP product panel for that
 * currency, unless a buy panel is already open.
 */
using LanteFen.Messages;
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;

namespace LanteFen.ViewModels
{
	public class UserCurrencyOverlayViewModel : BaseViewModel
	{
		private bool _showDisplay;
		private int _userCoin;
		private int _userGem;
		private bool _isCheatEnabled;

		public UserCurrencyOverlayViewModel()
		{
		}

		public bool ShowDisplay
		{
			get { return _showDisplay; }
			set
			{
				_showDisplay = value;
				RaisePropertyChanged(() => ShowDisplay);
			}
		}

		public int UserCoin
		{
			get { return _userCoin; }
			set
			{
				// Equal values return early; a change passes both old and new values with the
				// notification, for example 500 and 650.
				if (_userCoin == value) return;
				var oldValue = _userCoin;
				_userCoin = value;
				RaisePropertyChanged(() => UserCoin, oldValue, value);
			}
		}

		public int UserGem
		{
			get { return _userGem; }
			set
			{
				if (_userGem == value) return;
				var oldValue = _userGem;
				_userGem = value;
				RaisePropertyChanged(() => UserGem, oldValue, value);
			}
		}

		public bool IsCheatEnabled
		{
			// Reads and writes the feature switch settings rather than a field, so the value is
			// shared with anything else using those settings.
			get { return FeatureSwitch.CurrentSettings.IsCheatEnabled; }
			set
			{
				FeatureSwitch.CurrentSettings.IsCheatEnabled = value;
				RaisePropertyChanged(() => IsCheatEnabled);
			}
		}

		#region Commands

		private ICommand _addCoinCommand;
		private ICommand _addGemCommand;

		public ICommand AddCoinCommand
		{
			get { return _addCoinCommand ?? (_addCoinCommand = new MvxCommand(DoAddCoin)); }
		}

		public void DoAddCoin()
		{
			if (UserModel.IsTutorialEnded() == false) return;

			// Published before either branch, so character entries see a tap even when no panel
			// opens.
			Publish(new CameraTapMessage(this));

			if (IsCheatEnabled)
			{
				// Cheat Mode
				UserModel.EarnCoin(100000000, "Cheat", string.Empty);
			}
			else
			{
				// Keeps a second purchase panel from opening while one is already shown.
				if (UserModel.UserData.BuyPanelOpened) return;

				// Show IAP Dialog Panel
				ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
				{
					SelectedProductType = "coin",
					UpdateUIProcess = true
				}, true);
			}
		}

		public ICommand AddGemCommand
		{
			get { return _addGemCommand ?? (_addGemCommand = new MvxCommand(DoAddGem)); }
		}

		public void DoAddGem()
		{
			if (UserModel.IsTutorialEnded() == false) return;

			Publish(new CameraTapMessage(this));

			if (IsCheatEnabled)
			{
				// Cheat Mode
				UserModel.EarnGem(100000000, "Cheat", string.Empty);
			}
			else
			{
				if (UserModel.UserData.BuyPanelOpened) return;

				// Show IAP Dialog Panel
				ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
				{
					SelectedProductType = "gem",
					UpdateUIProcess = true
				}, true);
			}
		}

		#endregion

		#region Initialize

		public void Init()
		{
			// Events
			var userData = UserModel.UserData;
			AddDisposable(userData.WeakSubscribe(() => userData.UserCoin, UpdateUserCoin));
			AddDisposable(userData.WeakSubscribe(() => userData.UserGem, UpdateUserGem));
			AddDisposable(userData.WeakSubscribe(() => userData.ShowCurrencyDisplay, OnShowDisplay));

			// Updates
			UpdateUserCoin();
			UpdateUserGem();

			// First Reactive Notify
			ShowDisplay = true;
		}

		private void OnShowDisplay(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			// Runs only from the ShowCurrencyDisplay subscription, copying the flag straight
			// across.
			ShowDisplay = UserModel.UserData.ShowCurrencyDisplay;
		}

		private void UpdateUserCoin(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateUserCoin();
		}

		private void UpdateUserCoin()
		{
			var userData = UserModel.UserData;
			UserCoin = userData.UserCoin;
		}

		private void UpdateUserGem(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateUserGem();
		}

		private void UpdateUserGem()
		{
			var userData = UserModel.UserData;
			UserGem = userData.UserGem;
		}

		#endregion
	}
}
