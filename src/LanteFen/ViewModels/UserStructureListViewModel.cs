/*
 * Keeps an observable list of per-structure view models in step with the user model's visible
 * structure list, and routes model events and messenger messages to the items they concern. Init
 * builds the list once through CreateViewModel, which picks a view model subclass from the
 * structure template's type. Init then subscribes weakly to the model's collection and events and
 * registers each subscription with AddDisposable. Each handler filters List, by user structure id,
 * locked id, staff character id or factory template id, and forwards the event to every match.
 * List stays null until Init sets it.
 */
using Cirrious.CrossCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using LanteFen.Models;
using System.Collections.Specialized;
using LanteFen.Models.DB;
using Cirrious.CrossCore.WeakSubscription;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
  public partial class UserStructureListViewModel : BaseViewModel
  {

	UserStructureViewModel _current;
	ICommand _selectionChangedCommand;

	ObservableCollection<UserStructureViewModel> _list;

	ICommand _onListCompletedCommand;


	public UserStructureListViewModel ()
	{
	}

	public UserStructureViewModel Current {
	  get {
		return _current;
	  }
	  set {
		// Raises PropertyChanged on every set, even when the same item is assigned again.
		_current = value;
		RaisePropertyChanged(() => Current);
	  }
	}

	public ICommand SelectionChangedCommand {
	  get {
		return _selectionChangedCommand ??
		  (_selectionChangedCommand = new MvxCommand<UserStructureViewModel>(item => {
			// Items whose UserStructure is null are ignored; for the rest only the id is written
			// to the Unity log.
			if (item != null && item.UserStructure != null) {
			  UnityEngine.Debug.Log(item.UserStructure.UserStructureId);
			}
		  }));
	  }
	}

	public ObservableCollection<UserStructureViewModel> List {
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
	  // The initial List is built from a snapshot of this collection. After that it is kept in
	  // step only by OnUserStructureCollectionChanged.
	  ObservableCollection<IUserStructure> userStructureList = UserModel.VisibleUserStructureList;
	  List = new ObservableCollection<UserStructureViewModel>(
		userStructureList.Select(x => {
		  return CreateViewModel(x); }
	  ));

	  // ユーザーストラクチャーリスト変更イベントを監視
	  AddDisposable(((INotifyCollectionChanged)userStructureList).WeakSubscribe(OnUserStructureCollectionChanged));

	  // ストラクチャー設置完了イベントを監視
	  AddDisposable(UserModel.UserStructureBuilt.WeakSubscribe(OnUserStructureBuilt));

	  // ストラクチャーのアップグレード完了イベントを監視
	  AddDisposable(UserModel.UserStructureUpgraded.WeakSubscribe(OnUserStructureUpgraded));

	  // ストラクチャーの移動完了イベントを監視
	  AddDisposable(UserModel.UserStructureSpotUpdated.WeakSubscribe(OnUserStructureSpotUpdated));

	  // ストラクチャー消費イベントを監視
	  AddDisposable(UserModel.UserStructureResourceDeducted.WeakSubscribe(OnUserStructureResourceDeducted));

	  // ストラクチャーサーチイベントを監視
	  AddDisposable(UserModel.UserStructureSearched.WeakSubscribe(OnUserStructureSearched));

	  // ストラクチャー削除完了イベントを監視
	  AddDisposable(UserModel.UserStructureRemoved.WeakSubscribe(OnUserStructureRemoved));

	  // ファクトリーアイテムを追加完了イベントを監視
	  AddDisposable(UserModel.UserFactoryItemUpdated.WeakSubscribe(OnUserFactoryItemUpdated));

	  // サーチリスト変更イベントを監視
	  AddDisposable(((INotifyCollectionChanged)UserModel.SearchStructureList).WeakSubscribe(OnSearchStructureCollectionChanged));

	  Subscribe<FocusStructureMessage>(OnFocusStructure);

	  Subscribe<StaffArriveStructureMessage>(OnStaffArriveResource);

	  // Published last, once the list and every subscription are in place.
	  Publish(new SpawnObstaclesMessage(this));
	}

	/// <summary>
	/// ユーザーストラクチャーViewModelを作成する
	/// </summary>
	/// <returns>The view model.</returns>
	/// <param name="userStructure">IUserStructure.</param>
	protected static UserStructureViewModel CreateViewModel(IUserStructure userStructure)
	{
	  // The method is static, so the model is resolved from the container on each call.
	  UserModel userModel = Mvx.Resolve<UserModel>();

	  // ストラクチャータイプ別モデル初期化
	  Structure template = userModel.GetStructure(userStructure.StructureId);
	  UserStructureViewModel viewModel;
	  // A template typed "factory" gives a FactoryViewModel. Any type not listed, for example
	  // "bridge", throws, and when that happens during Init the whole list fails to build.
	  switch (template.StructureType) {
		case "resource":
		  viewModel = new ResourceViewModel();
		  break;
		case "facility":
		  viewModel = new FacilityViewModel();
		  break;
		case "factory":
		  viewModel = new FactoryViewModel();
		  break;
		case "decoration":
		  viewModel = new DecorationViewModel();
		  break;
		case "house":
		  viewModel = new HouseViewModel();
		  break;
		case "imo_structure":
		  viewModel = new ImoStructureViewModel();
		  break;
		case "landmark":
		  viewModel = new LandmarkViewModel();
		  break;
		case "obstacle":
		  viewModel = new ObstacleViewModel();
		  break;
		case "pier":
		  viewModel = new PierViewModel();
		  break;
		case "market":
		  viewModel = new MarketViewModel();
		  break;
		case "casino":
		  viewModel = new CasinoViewModel();
		  break;
		case "order_board":
		  viewModel = new OrderBoardViewModel();
		  break;
		default:
		  throw new NotImplementedException(template.StructureType + " not implemented");
	  }

	  // ユーザーストラクチャー初期化
	  var param = new UserStructureViewModel.Parameters();
	  // Any IUserStructure that is not a UserStructure is cast to LockedUserStructure, so these
	  // are the only two kinds expected here.
	  if (userStructure is UserStructure) {
		param.UserStructureId = (userStructure as UserStructure).UserStructureId;
	  } else {
		param.LockedUserStructureId = (userStructure as LockedUserStructure).LockedUserStructureId;
	  }
	  // The new view model gets exactly one of the two ids, set before its own Init runs.
	  viewModel.Init(param);

	  return viewModel;
	}

	/// <summary>
	/// Structures shown or hidden on the map get or lose their view model; the removed one is
	/// disposed first, which drops its subscriptions.
	/// </summary>
	void OnUserStructureCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
	{
	  // Changes to the bound List are deferred to the main thread.
	  InvokeOnMainThread(() => {
		// Only Add and Remove are handled. Replace, Move and Reset leave List unchanged.
		switch (e.Action) {
		  case NotifyCollectionChangedAction.Add:
			foreach (var userStructure in e.NewItems.Cast<IUserStructure>()) {
			  List.Add(CreateViewModel(userStructure));
			}
			break;
		  case NotifyCollectionChangedAction.Remove:
			foreach (var userStructure in e.OldItems.Cast<IUserStructure>()) {
			  // Items are matched by reference to the model object. A removed structure with no
			  // view model is skipped.
			  var viewModel = List.FirstOrDefault(x => x.IUserStructure == userStructure);
			  if (viewModel == null) continue;
			  viewModel.Dispose();
			  List.Remove(viewModel);
			}
			break;
		}
	  });
	}

	void OnUserStructureBuilt (object sender, UserStructureBuiltEventArgs e)
	{
	  // Locked items have no UserStructure and never match. The matches are copied with ToList, so
	  // forwarding does not iterate the live List.
	  var itemList = List.Where(x => x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (var item in itemList) {
		item.OnUserStructureBuilt(sender, e);
	  }
	}

	void OnUserStructureUpgraded (object sender, UserStructureUpgradedEventArgs e)
	{
	  // Uses the same id filter as OnUserStructureBuilt.
	  var itemList = List.Where(x => x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (var item in itemList) {
		item.OnUserStructureUpgraded(sender, e);
	  }
	}

	void OnUserStructureSpotUpdated (object sender, UserStructureSpotUpdatedEventArgs e)
	{
	  var itemList = List.Where(x => x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (var item in itemList) {
		item.OnUserStructureSpotUpdated(sender, e);
	  }
	}

	void OnUserStructureResourceDeducted (object sender, UserStructureResourceDeductedEventArgs e)
	{
	  var itemList = List.Where(x => x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (var item in itemList) {
		item.OnUserStructureResourceDeducted(sender, e);
	  }
	}

	void OnUserStructureSearched (object sender, UserStructureSearchedEventArgs e)
	{
	  // Only resource items receive search results. The foreach cast holds because the filter
	  // keeps only that type.
	  var itemList = List.Where(x => x is ResourceViewModel && x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (ResourceViewModel item in itemList) {
		item.OnUserStructureSearched(sender, e);
	  }
	}

	void OnUserStructureRemoved (object sender, UserStructureRemovedEventArgs e)
	{
	  // Only obstacle items react to removal.
	  var itemList = List.Where(x => x is ObstacleViewModel && x.UserStructure != null && x.UserStructure.UserStructureId == e.UserStructureId).ToList();
	  foreach (ObstacleViewModel item in itemList) {
		item.OnUserStructureRemoved(sender, e);
	  }
	}

	public void OnUserFactorySlotUpdated (object sender, UserFactorySlotUpdatedEventArgs e)
	{
	  // Matches on the template's StructureId, not a user structure id, so every factory built
	  // from the same template receives the update. Init does not subscribe this handler.
	  var itemList = List.Where(x => x is FactoryViewModel && x.Structure.StructureId == e.StructureId).ToList();
	  foreach (FactoryViewModel item in itemList) {
		item.OnUserFactorySlotUpdated(sender, e);
	  }
	}

	public void OnUserFactoryItemUpdated (object sender, UserFactoryItemUpdatedEventArgs e)
	{
	  // There is no id filter here: every factory view model in the list receives each item
	  // update.
	  var itemList = List.Where(x => x is FactoryViewModel).ToList();
	  foreach (FactoryViewModel item in itemList) {
		item.OnUserFactoryItemUpdated(sender, e);
	  }
	}

	public void OnSearchStructureCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
	{
	}

	void OnFocusStructure (FocusStructureMessage message)
	{
	  // For locked structures the message's UserStructureId is compared with LockedUserStructureId
	  // instead.
	  if (message.IsLocked) {
		List<UserStructureViewModel> itemList = List.Where(x => x.LockedUserStructureId == message.UserStructureId).ToList();
		for (int i = 0; i < itemList.Count; i++) {
		  itemList [i].OnFocusStructure(message);
		}
	  } else {
		List<UserStructureViewModel> itemList = List.Where(x => x.UserStructure != null && x.UserStructure.UserStructureId == message.UserStructureId).ToList();
		for (int i = 0; i < itemList.Count; i++) {
		  itemList [i].OnFocusStructure(message);
		}
	  }
	}

	void OnStaffArriveResource (StaffArriveStructureMessage message)
	{
	  // Staff arrival is forwarded in two passes, resources first and then obstacles, each matched
	  // on the structure's staff character id.
	  List<UserStructureViewModel> itemList = List.Where(x => x is ResourceViewModel && x.UserStructure != null && x.UserStructure.StaffUserCharacterId == message.UserCharacterId).ToList();
	  foreach (ResourceViewModel item in itemList) {
		item.OnStaffArriveResource(message);
	  }

	  // ReferenceEquals performs the same null test as the first pass but bypasses any overloaded
	  // == operator.
	  itemList = List.Where(x => x is ObstacleViewModel && !object.ReferenceEquals(null, x.UserStructure) && x.UserStructure.StaffUserCharacterId == message.UserCharacterId).ToList();
	  foreach (ObstacleViewModel item in itemList) {
		item.OnStaffArriveResource(message);
	  }
	}

	public ICommand OnListCompletedCommand {
	  get {
		// Created lazily and cached, like SelectionChangedCommand.
		return _onListCompletedCommand ?? (_onListCompletedCommand = new MvxCommand(DoOnListCompleted));
	  }
	}

	public void DoOnListCompleted ()
	{
	  // Opens the character list once the view reports that the structure list has finished.
	  ShowViewModel<UserCharacterListViewModel>(false);
	}

  }
}
