/*
 * Gem rush confirmation panel for the order boat at pierId. Init publishes a CameraTapMessage,
 * subscribes to close-panel messages, loads the fetcher and weakly watches its RemainActionTime to
 * keep RushCurrency current. RushCommand re-reads the price at click time. If the gems are
 * affordable it logs the gem use, rushes the fetcher and closes. Otherwise it opens the gem
 * product panel.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using WidodWeak = Cirrious.CrossCore.WeakSubscription.MvxWeakSubscriptionExtensionMethods;
using LanteFen.ViewModels;
using LanteFen.Services;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
	public class OrderBoatRushPanelViewModel : BaseViewModel
	{
		private LanteFen.Models.DB.UserFetcher _userOrderBoat;
		public LanteFen.Models.DB.UserFetcher UserOrderBoat {
			get {
				return _userOrderBoat;
			}
			set {
				_userOrderBoat = value;
				RaisePropertyChanged (() => UserOrderBoat);
			}
		
		}
		public LanteFen.Models.DB.OrderBoat OrderBoat { get;  set;}

	    private int _RushCurrency;
		public int RushCurrency
		{
		    get { return _RushCurrency; }
		    set { _RushCurrency = value; RaisePropertyChanged(() => RushCurrency); }
		}

		/// <summary>
		/// Structure id used for the fetcher lookup, the rush price and the rush itself.
		/// </summary>
		private int pierId = 55;

		public void Init(BaseViewModelParameters parameters)
		{
            Publish(new CameraTapMessage(this));
            SubscribeClosePanelMessage();

			UserOrderBoat = UserModel.GetUserFetcherByStructureId(pierId);

			// Init does not set RushCurrency. It is first filled when RemainActionTime changes,
			// and DoRush fetches the price itself.
			AddDisposable(UserOrderBoat.WeakSubscribe(() => UserOrderBoat.RemainActionTime, OnBoatRemainActionTimeChanged));
		}

		private void OnBoatRemainActionTimeChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
		{
			RushCurrency = UserModel.GetOrderBoatRushGem(pierId);
		}

		private ICommand _rushCommand;
		public ICommand RushCommand
		{
			get
			{
                return _rushCommand ?? (_rushCommand = new MvxCommand(DoRush));
			}
		}
	
		private void DoRush()
		{
			// The price is re-read so the check and the logs use the cost at click time, even if
			// no change event has arrived.
			RushCurrency = UserModel.GetOrderBoatRushGem(pierId);
			if (UserModel.CanSpendGem(RushCurrency))
			{
                // Logging is queued on the main thread before the rush runs, and it records the
                // price read just above.
                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.rushOrderBoat, RushCurrency, string.Empty, 0, string.Empty, string.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0, "rush_order_boat", RushCurrency, string.Empty);
                    IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.rush, 0, "Gem", RushCurrency, 0);
                });
                UserModel.RushUserFetcher(pierId);
				// The panel closes only after a successful rush; the shop branch leaves it open.
				DoClose();
			}
			else
			{
				var param = new LanteFen.ViewModels.IapProductPanelViewModel.Parameters();
				param.SelectedProductType = "gem";
				ShowViewModel<IapProductPanelViewModel>(param, false);
			}
		}

		protected override bool DoClose() {
			base.DoClose ();
			// Reports the panel closed through UpdateUIPanelOpened(false) after the base close;
			// the method always returns true.
			UpdateUIPanelOpened (false);
			return true;
		}
	}
}
