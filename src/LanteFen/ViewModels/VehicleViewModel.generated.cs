/*
 * Wraps one vehicle with its start time and two flags the view binds to: whether the camera should
 * focus on it and whether it is leaving. Focus is set from Init or by any FocusVehicleMessage
 * naming this vehicle, and is cleared through RemoveCameraFocusCommand.
 */
using System.Windows.Input;
using Object = UnityEngine.Object;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class VehicleViewModel : BaseViewModel
	{
		private bool _focusCamera;
		private bool _vehicleLeave;

		public VehicleViewModel()
		{
		}

		public Vehicle Vehicle { get; set; }

		public float BeginPlayTime { get; set; }

		public bool FocusCamera {
			get {
				return _focusCamera;
			}
			set {
				_focusCamera = value;
				RaisePropertyChanged(() => FocusCamera);
			}
		}
		
		public bool VehicleLeave {
			get {
				return _vehicleLeave;
			}
			set {
				_vehicleLeave = value;
				RaisePropertyChanged(() => VehicleLeave);
			}
		}

		public class Parameters
		{
			public string VehicleName { get; set; }
			public float BeginPlayTime { get; set; }
			public bool FocusCamera { get; set; }
			public int Tier { get; set; }
		}

		public void Init(Parameters parameters)
		{
			// The vehicle data is looked up by name and tier; its VehicleName is what the focus
			// filter and the list model match on.
			Vehicle = UserModel.GetVehicle(parameters.VehicleName, parameters.Tier);
			BeginPlayTime = parameters.BeginPlayTime;
			FocusCamera = parameters.FocusCamera;
			VehicleLeave = false;
			Subscribe<FocusVehicleMessage>(OnFocusVehicleMessage);
		}

		private void OnFocusVehicleMessage(FocusVehicleMessage message)
		{
			// Every vehicle view model receives each focus message, so this name check keeps the
			// focus to one vehicle.
			if (Vehicle.VehicleName != message.VehicleName) {
				return;
			}
			this.FocusCamera = true;
		}
		
		// ICommand
		ICommand _removeCameraFocusCommand;
		public ICommand RemoveCameraFocusCommand
		{
		  get
		  {
			return _removeCameraFocusCommand ?? (_removeCameraFocusCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(() => DoRemoveCameraFocus() ));
		  }
		}
		
		public void DoRemoveCameraFocus()
		{
			FocusCamera = false;
		}
	}
}
