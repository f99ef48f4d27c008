/*
 * Drives the pier view for the resort's boat, keeping a status label and a rush flag in step with
 * the user's remaining boat-arrival time. Init loads the boat's Vehicle for the current pier
 * rating, computes the label once, then recomputes it whenever RemainTimeToBoatArrive changes.
 * Taps on the structure, the hint button and the upgrade command do nothing until the tutorial has
 * ended. The rush command first checks resort capacity, then either spends gems to speed up the
 * boat or opens the gem purchase panel with the shortfall.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	public class PierViewModel : UserStructureViewModel
	{
		/// <summary>
		/// Formats the remaining time once the boat is neither arrived, coming nor leaving; created
		/// in Init.
		/// </summary>
		private TimerTextConverter _timerText;

		private Vehicle _vehicle;
		public Vehicle Vehicle
		{
			get { return _vehicle; }
			set
			{
				// Raises a change notification on every set, even when the same Vehicle is
				// assigned again.
				_vehicle = value;
				RaisePropertyChanged(() => Vehicle);
			}
		}

		private string _boatRemainTimeText;
		public string BoatRemainTimeText
		{
			get { return _boatRemainTimeText; }
			set
			{
				if (_boatRemainTimeText == value)
					return;
				
				_boatRemainTimeText = value;
				RaisePropertyChanged(() => BoatRemainTimeText);
			}
		}

		private bool _canSpeedUpBoat;
		public bool CanSpeedUpBoat
		{
			get { return _canSpeedUpBoat; }
			set
			{
				if (_canSpeedUpBoat == value)
					return;

				_canSpeedUpBoat = value;
				RaisePropertyChanged(() => CanSpeedUpBoat);
			}
		}

		private bool _showRushHintIcon;
		public bool ShowRushHintIcon
		{
			get { return _showRushHintIcon; }
			set
			{
				if (_showRushHintIcon == value)
					return;

				_showRushHintIcon = value;
				RaisePropertyChanged(() => ShowRushHintIcon);
			}
		}
			
		public PierViewModel()
		{
		}

		public override void Init(Parameters parameters)
		{
			base.Init(parameters);

			_timerText = new TimerTextConverter();
			// Vehicle must be set before the first update, because UpdateBoatRemainTimeText
			// returns early while it is null.
			Vehicle = UserModel.GetVehicle("Boat", UserModel.GetPierRating());
			UpdateBoatRemainTimeText();

			// The weak subscription re-runs the update on each change of RemainTimeToBoatArrive,
			// and AddDisposable registers it with the view model.
			AddDisposable(UserModel.UserData.WeakSubscribe(() => UserModel.UserData.RemainTimeToBoatArrive,
				UpdateBoatRemainTimeText));
		}

		void UpdateBoatRemainTimeText(object sender = null, PropertyChangedEventArgs e = null)
		{
			long remainTime = UserModel.UserData.RemainTimeToBoatArrive;
			if (Vehicle == null)
				return;

			if (!UserModel.IsTutorialEnded())
			{
				BoatRemainTimeText = "NOT IN SERVICE";
				CanSpeedUpBoat = false;
				return;
			}

			// With SpawnPeriod 100, StayPeriod 20, TweenInPeriod 5 and TweenOutPeriod 10: 0 or 81
			// and above gives ARRIVED, 5 and below COMING, 70 to 80 LEAVING, and 6 to 69 the
			// formatted timer.
			if (remainTime == 0 || remainTime > (Vehicle.SpawnPeriod - Vehicle.StayPeriod))
				BoatRemainTimeText = "ARRIVED";
			else if (remainTime <= Vehicle.TweenInPeriod)
				BoatRemainTimeText = "COMING";
			else if (remainTime <= (Vehicle.SpawnPeriod - Vehicle.StayPeriod) && remainTime >= (Vehicle.SpawnPeriod - Vehicle.StayPeriod - Vehicle.TweenOutPeriod))
				BoatRemainTimeText = "LEAVING";
			else
				BoatRemainTimeText = (string)(_timerText.Convert(remainTime, typeof(string), 1, null));

			// Rushing is allowed only strictly inside the timer window, for example 6 to 69 with
			// the values above, so it stays off while arriving, leaving or docked.
			CanSpeedUpBoat = (remainTime > Vehicle.TweenInPeriod && remainTime < Vehicle.SpawnPeriod - Vehicle.StayPeriod - Vehicle.TweenOutPeriod);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			base.Dispose(disposing);
		}

		protected override void DoStructureClickWhenNone()
		{
			if(!UserModel.IsTutorialEnded())
				return;
			
			InvokeOnMainThread(() =>
			{
				IStatisticsService.LogPierAction(StatisticsService.PierAction.tapStructure);
			});

			RaiseRequest(OpenInfoViewRequest, null);
		}
			
		protected override void DoHintButtonClick()
		{
			// The hint button is hidden even when an open panel blocks the structure click.
			ShowHintButton = false;
			
			if (UserModel.UserData.IsFactoryPanelOpened || UserModel.UserData.IsUIPanelOpened)
				return;

			DoStructureClickWhenNone();
		}

		private ICommand _pierUpgradeCommand;
		public ICommand PierUpgradeCommand
		{
			get { return _pierUpgradeCommand ?? (_pierUpgradeCommand = new MvxCommand(ShowPierUpgradePanel)); }
		}

		private void ShowPierUpgradePanel()
		{
			if (!UserModel.IsTutorialEnded())
				return;
			
			if (UserModel.UserData.IsFactoryPanelOpened || UserModel.UserData.IsUIPanelOpened)
				return;

			// The info view is closed before the upgrade panel is shown.
			RaiseRequest(CloseInfoViewRequest, null);

			InvokeOnMainThread(() => IStatisticsService.LogPierAction(StatisticsService.PierAction.tapUpgradeButton));
			var parameter = new PierPanelViewModel.Parameters();
			parameter.UserStructureId = UserStructure.UserStructureId;
			parameter.UpdateUIProcess = true;
			ShowViewModel<PierPanelViewModel>(parameter, true);
		}

		private ICommand _speedUpBoatCommand;
		public ICommand SpeedUpBoatCommand
		{
			get { return _speedUpBoatCommand ?? (_speedUpBoatCommand = new MvxCommand(DoSpeedUpBoat)); }
		}
			
		public void DoSpeedUpBoat()
		{
			InvokeOnMainThread(() => IStatisticsService.LogPierAction(StatisticsService.PierAction.tapRushButton));
			// The boat is looked up again on each tap instead of reusing the Vehicle property.
			Vehicle boat = UserModel.GetVehicle("Boat", UserModel.GetPierRating());
			// A full resort blocks the rush before any gem check, and an alert subscription is set
			// up for the button response.
			if (UserModel.GetTotalGuestCount() >= UserModel.GetResortCapacity())
			{
				_onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
				var parameter = new AlertViewModel.Parameters();
				parameter.Message = "Resort capacity is full. Build more houses!";
				parameter.ButtonTexts = "OK";
				ShowViewModel<AlertViewModel>(parameter, false);
				return;
			}

			if (UserModel.CanSpendGem(boat.RushGem))
			{
				ShowRushHintIcon = false;
				
				UserModel.SpeedUpVehicle(boat.VehicleName, UserModel.GetPierRating());
				IMvxSound.Play("Rush");
			}
			else
			{
				var parameter = new IapProductPanelViewModel.Parameters();
				// The purchase panel asks only for the shortfall, so a RushGem of 30 with 12 gems
				// held requests 18.
				parameter.GemAmount = boat.RushGem - UserModel.UserData.UserGem;
				parameter.ActionType = "rush_generic";
				parameter.SelectedProductType = "gem";
				parameter.UpdateUIProcess = false;
				ShowViewModel<IapProductPanelViewModel>(parameter, false);
			}
		}
	}
}
