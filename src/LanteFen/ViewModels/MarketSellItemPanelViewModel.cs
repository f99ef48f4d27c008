/*
 * Drives the panel that puts an owned item into one market slot. Init loads the slot and fills
 * ItemList with owned items of type "raw" or "crafted" whose quantity is above zero. It also reads
 * the current hot item and weakly subscribes to changes of the hot item id and of item quantities.
 * A list element's click calls SelectItem, which sets the selection, resets the quantity to 1 and
 * recomputes SellPrice. DoSellItem logs the sale and assigns the items to the slot, then, like
 * BackCommand, closes this panel and reopens MarketPanelViewModel for the user's market structure.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using LanteFen.Models.DB;
using LanteFen.Models;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.Messages;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	public class MarketSellItemPanelViewModel : BaseViewModel
	{
		#region Properties
		/// <summary>
		/// Loaded in Init; DoSellItem uses its id as the target slot.
		/// </summary>
		public UserMarketSlot UserMarketSlot { get; set; }

		private ObservableCollection<MarketSellItemElementViewModel> _itemList;
		public ObservableCollection<MarketSellItemElementViewModel> ItemList
		{
			get
			{ 
				return _itemList;
			}
			set
			{ 
				_itemList = value;
				RaisePropertyChanged(() => ItemList);
			}
		}

		/// <summary>
		/// Set together with SelectedItem by SelectItem. While it is null, the quantity commands
		/// leave the quantity unchanged and DoSellItem sells nothing.
		/// </summary>
		private UserItem _selectedUserItem;
		public UserItem SelectedUserItem
		{
			get
			{ 
				return _selectedUserItem;
			}
			set
			{ 
				_selectedUserItem = value;
				RaisePropertyChanged(() => SelectedUserItem);
			}
		}

		private Item _selectedItem;
		public Item SelectedItem
		{
			get
			{ 
				return _selectedItem;
			}
			set
			{ 
				_selectedItem = value;
				RaisePropertyChanged(() => SelectedItem);
			}
		}

		/// <summary>
		/// Reset to 1 on each selection. The add and reduce commands change it only inside the
		/// range from 1 to the smaller of the owned quantity and 10.
		/// </summary>
		private int _sellQuantity;
		public int SellQuantity
		{
			get
			{ 
				return _sellQuantity;
			}
			set
			{ 
				_sellQuantity = value;
				RaisePropertyChanged(() => SellQuantity);
			}
		}

		private int _sellPrice;
		public int SellPrice
		{
			get
			{ 
				return _sellPrice;
			}
			set
			{ 
				_sellPrice = value;
				RaisePropertyChanged(() => SellPrice);
			}
		}

		/// <summary>
		/// The catalogue item of the current hot item, not of the selected item; it is null when
		/// there is no hot item.
		/// </summary>
		private Item _item;
		public Item Item
		{
			get
			{ 
				return _item;
			}
			set
			{ 
				_item = value;
				RaisePropertyChanged(() => Item);
			}
		}

		private MarketHotItem _marketHotItem;
		public MarketHotItem MarketHotItem
		{
			get
			{ 
				return _marketHotItem;
			}
			set
			{ 
				_marketHotItem = value;
				RaisePropertyChanged(() => MarketHotItem);
			}
		}

		/// <summary>
		/// Display text of the hot item's multiplier. UpdateMarketHotItem does not clear it when
		/// the hot item goes away, so it keeps its last value.
		/// </summary>
		private string _coinMultiplier;
		public string CoinMultiplier
		{
			get
			{ 
				return _coinMultiplier;
			}
			set
			{ 
				_coinMultiplier = value;
				RaisePropertyChanged(() => CoinMultiplier);
			}
		}


		#endregion //Properties

		#region Constructor
		public MarketSellItemPanelViewModel()
		{
		}
		#endregion //Constructor

		#region Parameters
		public class Parameters : BaseViewModelParameters
		{
			public int UserMarketSlotId { get; set; }
		}

		public void Init(Parameters parameters)
		{
			if (parameters.UpdateUIProcess)
			{
				SubscribeClosePanelMessage();
			}
			
			// The slot is loaded before the item list and the hot item, because later steps use
			// it.
			UserMarketSlot = UserModel.GetUserMarketSlot(parameters.UserMarketSlotId);
			LoadUserItem();
			UpdateMarketHotItem();

			// Registered through AddDisposable, so both weak subscriptions live as long as this
			// view model. The first one re-reads the hot item whenever UserData.MarketHotItemId
			// changes.
			this.AddDisposable(UserModel.UserData.WeakSubscribe(() => UserModel.UserData.MarketHotItemId, UpdateMarketHotItem));
			this.AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));
		}
		#endregion //Parameters
		#region Subscription
		private MvxSubscriptionToken _onButtonClickedToken;
		private MvxSubscriptionToken _onFocusStructureToken;
		private MvxSubscriptionToken _onAutoPopUpPanelToken;

		private ICommand _subscribeCloseCommand;
		public ICommand SubscribeCloseCommand
		{
			get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose)); }
		}
		public void DoSubscribeClose()
		{
			_onFocusStructureToken = this.Subscribe<FocusStructureMessage>(OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
		}
		#endregion //Subscription

		#region Event Handlers
		private void OnFocusStructure(FocusStructureMessage message)
		{
			DoClose();		
		}

		private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
		{
			DoClose();
		}
		#endregion //Event Handlers

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			base.Dispose(disposing);
		}
		#endregion //Dispose

		#region Event Handlers
		/// <summary>
		/// Adds an element for an item that has newly become sellable. Changes to items of another
		/// type, or to items already listed, are ignored. This handler only adds elements and never
		/// removes them.
		/// </summary>
		private void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{	
			var item = UserModel.GetItem(e.ItemId);

			if (!IsItemTypeFit(item.ItemType))
			{
				return;
			}

			foreach (var pair in ItemList)
			{
				if (pair.Item.ItemId == e.ItemId)
				{
					return;
				}
			}

			ItemList.Add(CreateViewModel(UserModel.GetUserItem(e.ItemId)));
		}

		private void UpdateMarketHotItem(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateMarketHotItem();
		}

		private void UpdateMarketHotItem()
		{
			// An id above zero means a hot item is set; any other value clears MarketHotItem and
			// Item.
			if (UserModel.UserData.MarketHotItemId > 0)
			{
				MarketHotItem = UserModel.GetMarketHotItem(UserModel.UserData.MarketHotItemId);
				Item = UserModel.GetItem(MarketHotItem.ItemId);
				CoinMultiplier = MarketHotItem.CoinMultiplier.ToString();
			}
			else
			{
				MarketHotItem = null;
				Item = null;
			}
		}
		#endregion //Event Handlers

		#region Private Method
		private MarketSellItemElementViewModel CreateViewModel(UserItem item)
		{
			var viewModel = new MarketSellItemElementViewModel(this);
			viewModel.Init(new MarketSellItemElementViewModel.Parameters { 
				ItemId = item.ItemId,
			});
			return viewModel;
		}
		#endregion //Private Member

		#region Close
		protected override bool DoClose()
		{	
			if (_onFocusStructureToken != null)
			{
				this.Unsubscribe(_onFocusStructureToken);
				_onFocusStructureToken = null;
			}

			if (_onAutoPopUpPanelToken != null)
			{
				this.Unsubscribe(_onAutoPopUpPanelToken);
				_onAutoPopUpPanelToken = null;
			}

			Publish(new CameraTapMessage(this));
			
			base.DoClose();
			UpdateUIPanelOpened(false);
			return true;
		}
		#endregion //Close

		/// <summary>
		/// Only "raw" and "crafted" items can be offered; the comparison is exact and
		/// case-sensitive.
		/// </summary>
		private bool IsItemTypeFit(string itemType)
		{
			return itemType == "raw" || itemType == "crafted";
		}

		#region Sell Funcitonality
		/// <summary>
		/// Keeps owned items with a positive quantity, joins each one to its catalogue item to read
		/// the type, filters by type and wraps what remains in element view models.
		/// </summary>
		private void LoadUserItem()
		{
			ItemList = new ObservableCollection<MarketSellItemElementViewModel>(
				UserModel.UserItemList.Where(x => x.Quantity > 0)
				.Select(x => new { UserItem = x, Item = UserModel.GetItem(x.ItemId) } )
				.Where(x => IsItemTypeFit(x.Item.ItemType))
				.Select(x => CreateViewModel(x.UserItem)));	
		}

		/// <summary>
		/// The quantity resets to 1 even when the same item is selected again.
		/// </summary>
		public void SelectItem(int itemId)
		{
			SelectedUserItem = UserModel.GetUserItem(itemId);
			SelectedItem = UserModel.GetItem(itemId);
			SellQuantity = 1;
			CalculateSellPrice();
		}

		private ICommand _addQuantityCommand;
		public ICommand AddQuantityCommand
		{
			get { return _addQuantityCommand ?? (_addQuantityCommand = new MvxCommand(DoAddQuantity)); }
		}
		public void DoAddQuantity()
		{
			// Example: with 3 owned and quantity 3, nothing changes; with 50 owned, the quantity
			// stops at 10. The price is recalculated either way.
			if (SelectedUserItem != null)
				if (SellQuantity < SelectedUserItem.Quantity && SellQuantity < 10)
					SellQuantity++;

			CalculateSellPrice();
		}

		private ICommand _reduceQuantityCommand;
		public ICommand ReduceQuantityCommand
		{
			get { return _reduceQuantityCommand ?? (_reduceQuantityCommand = new MvxCommand(DoReduceQuantity)); }
		}
		public void DoReduceQuantity()
		{
			// The quantity never drops below 1.
			if (SelectedUserItem != null)
				if (SellQuantity > 1)
					SellQuantity--;

			CalculateSellPrice();
		}

		public void CalculateSellPrice()
		{
			if (SelectedItem == null)
				return;
			// The multiplier applies only when the selected item is the hot item; otherwise it is
			// 1. Example: SellCoin 15, quantity 3, hot multiplier 1.5 gives 67.5, and the int cast
			// truncates this to 67.
			SellPrice = (int)(SelectedItem.SellCoin * SellQuantity * ((MarketHotItem == null || MarketHotItem.ItemId != SelectedItem.ItemId)? 1.0f : MarketHotItem.CoinMultiplier));
		}

		private ICommand _sellItemCommand;
		public ICommand SellItemCommand
		{
			get { return _sellItemCommand ?? (_sellItemCommand = new MvxCommand(DoSellItem)); }
		}
		public void DoSellItem()
		{
			// The sale is logged before the items are assigned to the slot. Without a selection
			// nothing is logged or assigned, but the method still navigates back.
			if (SelectedUserItem != null && SellQuantity > 0)
			{
				IStatisticsService.LogMarketAction(SelectedUserItem.ItemId, UserModel.GetItem(SelectedUserItem.ItemId).ItemName, SellQuantity, StatisticsService.MarketAction.Sell);

				UserModel.AssignItemToUserMarketSlot(UserMarketSlot.UserMarketSlotId, SelectedUserItem.ItemId, SellQuantity);
			}
				
			DoBackButtonClick();
		}

		private void ConfirmAlertMessage(ButtonClickMessage message)
		{
			this.Unsubscribe(_onButtonClickedToken);
		}

		private ICommand _backCommand;
		public ICommand BackCommand
		{
			get { return _backCommand ?? (_backCommand = new MvxCommand(DoBackButtonClick)); }
		}
		/// <summary>
		/// This panel's close (unsubscribe, camera message, panel-open flag) runs before the market
		/// panel is shown. UpdateUIProcess is true, so the new panel subscribes to close-panel
		/// messages.
		/// </summary>
		public void DoBackButtonClick()
		{
			DoClose();

			var marketUserStructure = UserModel.GetUserStructureOfType("market");

			this.ShowViewModel<MarketPanelViewModel>(new MarketPanelViewModel.Parameters()
				{
					UserStructureId = marketUserStructure.UserStructureId,
					UpdateUIProcess = true,
				});		
		}
		#endregion //Sell Functionality
	}
}
