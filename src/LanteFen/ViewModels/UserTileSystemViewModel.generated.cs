/*
 * Builds one tile group view model per model tile group and forwards user model events and hint
 * messages to them. Init must run before any handler, since the handlers read List and Lookup.
 * List keeps every group for display, while Lookup shrinks as groups unlock, so adjacency and hint
 * notices reach only groups not yet unlocked.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Linq;
using System.Collections.Generic;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
	public class UserTileSystemViewModel : BaseViewModel
	{
		public UserTileSystemViewModel()
		{
		
		}

		// Backing field on which we can raise the ViewModel's PropertyChanged event.
		ObservableCollection<TileGroupViewModel> m_list;
		public ObservableCollection<TileGroupViewModel> List
		{
			get
			{
				return m_list;
			}
			set
			{
				m_list = value;
				// Raise the PropertyChanged event.
				this.RaisePropertyChanged(() => List);
			}
		}
		
		// Dictionary of tileGroup currently "List" to for performance
		private Dictionary<int, TileGroupViewModel> Lookup;

		public void Init()
		{
			List = new ObservableCollection<TileGroupViewModel>
			(UserModel.TileGroupList.Select(x => CreateViewModel(x)).OrderBy(x => x.UserTileGroup != null));
			// Keyed by TileGroupId; duplicate ids would make ToDictionary throw.
			Lookup = List.ToDictionary(x => x.TileGroup.TileGroupId);
			AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
			AddDisposable(UserModel.UserTileGroupUnlocked.WeakSubscribe(OnUserTileGroupUnlocked));
			AddDisposable(UserModel.UserLevelUp.WeakSubscribe(OnUserLevelUp));
			Subscribe<TileGroupHintMessage>(OnTileGroupHint);
		}

		private TileGroupViewModel CreateViewModel(TileGroup tileGroup)
		{
			var viewModel = new TileGroupViewModel();
			viewModel.Init(new TileGroupViewModel.Parameters {
				TileGroupId = tileGroup.TileGroupId
			});
			return viewModel;
		}

		void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{
			foreach (var tileGroup in List) {
				tileGroup.OnUserItemQuantityChanged(sender, e);
			}
		}
		
		private void OnUserLevelUp(object sender, UserLevelUpEventArgs e)
		{
			foreach (var tileGroup in List) {
				tileGroup.UpdateUnlockMessage();
			}
		}

		private void OnUserTileGroupUnlocked(object sender, UserTileGroupUnlockedEventArgs e)
		{
			// Only the statistics call is marshalled to the main thread; the rest runs on the
			// caller's thread.
			InvokeOnMainThread(() => {
				IStatisticsService.LogUnlockLand(e.TileGroupId);
			});
			var tileGroupId = e.TileGroupId;
			// The id must still be in Lookup; a second unlock for the same id throws, since the
			// entry is removed below.
			var viewModel = Lookup[tileGroupId];
			viewModel.OnUserTileGroupUnlocked();
			// Removing it before the loop means an unlocked group never gets an adjacency notice,
			// even if it is listed as adjacent.
			Lookup.Remove(tileGroupId);
			
			foreach (var adjacentTileGroupId in e.AdjacentTileGroupIdList) {
	            // Show adjacent
				var adjacentViewModel = default(TileGroupViewModel);
				if (Lookup.TryGetValue(adjacentTileGroupId, out adjacentViewModel)) {
					adjacentViewModel.OnAdjacentUserTileGroupUnlocked();
				}
			}
		}

		void OnTileGroupHint(TileGroupHintMessage message)
		{
			var list = default(TileGroupViewModel);
			if (Lookup.TryGetValue(message.TileGroupId, out list)) {
				list.OnTileGroupHint(message);
			}
		}

		// ICommand
		ICommand _onListCompletedCommand;
		public ICommand OnListCompletedCommand
		{
		  get
		  {
			return _onListCompletedCommand ?? (_onListCompletedCommand = new Cirrious.MvvmCross.ViewModels.MvxCommand(() => DoOnListCompleted() ));
		  }
		}

		public void DoOnListCompleted()
		{
			this.ShowViewModel<UserStructureListViewModel>(false);
		}
	}
}
