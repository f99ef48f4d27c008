/*
 * Keeps the list of vehicle view models shown on the map, adding one per spawned vehicle and the
 * boat at start. Spawn, leave and removal are separate steps: a leave event only flags the
 * vehicle, and it drops from the list only when a RemoveVehicleMessage names it. Vehicles are
 * matched by name throughout, so names act as keys.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Object = UnityEngine.Object;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class UserVehicleListViewModel : BaseViewModel
	{
		private ObservableCollection<VehicleViewModel> _list;

		public UserVehicleListViewModel()
		{
		}

		public ObservableCollection<VehicleViewModel> List {
			get {
				return _list;
			}
			set {
				_list = value;
				RaisePropertyChanged(() => List);
			}
		}

		public void Init ()
		{
			List = new ObservableCollection<VehicleViewModel>();
			Subscribe<RemoveVehicleMessage>(OnRemoveVehicle);
			AddDisposable(UserModel.VehicleSpawned.WeakSubscribe(OnVehicleSpawned));
			AddDisposable(UserModel.VehicleLeave.WeakSubscribe(OnVehicleLeave));
			// A negative BoatBeginPlayTime means no boat; for the boat, the pier rating is passed
			// as its tier.
			if (UserModel.UserData.BoatBeginPlayTime >= 0f) {
				// Boat
				List.Add(CreateViewModel("Boat", UserModel.UserData.BoatBeginPlayTime, UserModel.GetPierRating()));
			}
		}
		
		protected override void Dispose(bool disposing) {
			if (disposing) {
			}
			base.Dispose(disposing);
		}
		
		private void OnVehicleLeave(object sender, VehicleLeaveEventArgs e)
		{
			// An unknown name is ignored rather than treated as an error.
			var vehicle = List.FirstOrDefault(x => x.Vehicle.VehicleName == e.VehicleName);
			if (vehicle == null) {
				return;
			}
			vehicle.VehicleLeave = true;
		}

		private void OnVehicleSpawned(object sender, VehicleSpawnedEventArgs e)
		{
			// Ignore duplicated
			if (List.FirstOrDefault(x => x.Vehicle.VehicleName == e.VehicleName) != null) {
				return;
			}
			// Only the first started tutorial in this order applies. Tutorial arrivals focus the
			// camera. The GuestArrival2 branch only shows a dialog, adds no vehicle and ends that arrival.
			if (UserModel.IsUserTutorialStarted(TutorialId.StoryIntroYouArrival)) {
				// Only the StoryIntroYouArrival branch also marks the map cutscene as started.
				UpdateMapCutsceneStarted(true);
				List.Add(CreateViewModel(e.VehicleName, e.BeginPlayTime, e.Tier, true));
			} else if (UserModel.IsUserTutorialStarted(TutorialId.GuestArrival)) {
				List.Add(CreateViewModel(e.VehicleName, e.BeginPlayTime, e.Tier, true));
				var message = new TutorialDialogMessage(this);
				message.TutorialDialogName = "GuestArrival1";
				Publish(message);
			} else if (UserModel.IsUserTutorialStarted(TutorialId.GuestArrival2)) {
				var message = new TutorialDialogMessage(this);
				message.TutorialDialogName = "GuestArrival2";
				Publish(message);
				UserModel.FinishUserTutorial(TutorialId.GuestArrival2);
			} else {
				// Outside these tutorials the vehicle is added without camera focus.
				List.Add(CreateViewModel(e.VehicleName, e.BeginPlayTime, e.Tier, false));
			}
		}

		/// <summary>
		/// FocusCamera defaults to false, which the boat and non-tutorial spawns rely on.
		/// </summary>
		private VehicleViewModel CreateViewModel(string vehicleName, float beginPlayTime, int tier, bool FocusCamera = false)
		{
			var viewModel = new VehicleViewModel();
			viewModel.Init(new VehicleViewModel.Parameters {
				VehicleName = vehicleName,
				BeginPlayTime = beginPlayTime,
				FocusCamera = FocusCamera,
				Tier = tier,
			});
			return viewModel;
		}
		
		private void OnRemoveVehicle(RemoveVehicleMessage message)
		{
			// First throws if no vehicle has that name, so a removal message must follow a spawn
			// for the same name.
			List.Remove(List.First(x => x.Vehicle.VehicleName == message.VehicleName));		
		}
	}
}
