/*
 * Backs the view for one factory slot. Init loads the user's slot and its factory slot definition,
 * fills in the item and recipe, and works out whether the slot is shown. It then weakly subscribes
 * to the slot's ItemId and to the model's slot-updated event to keep those values current.
 * SpendGemCommand acts on the slot's status string: a locked slot is bought and a started craft is
 * rushed. When the model says the gems are not enough, it opens the purchase panel with the
 * shortfall. Init must run before any command or handler, because every one of them reads
 * UserFactorySlot.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using System;
using System.ComponentModel;
using System.Windows.Input;

using UnityEngine;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class UserFactorySlotViewModel : BaseViewModel
	{
		/// <summary>
		/// The parent is kept only for SetPosition, which casts it to FactoryPanelViewModel, so a
		/// non-null parent of any other type throws there.
		/// </summary>
		public UserFactorySlotViewModel (BaseViewModel parent) : base()
		{
			_parent = parent;
		}
		//==========================================
		// Parameters
		//==========================================
		
		public class Parameters
		{
			public int UserFactorySlotId
			{
				get;
				set;
			}
		}
		
		//==========================================
		// Variables
		//==========================================
		
		private Vector3 _animStartPosition;
		public Vector3 AnimStartPosition
		{
			get{return _animStartPosition;}
			set
			{
				_animStartPosition = value;
				RaisePropertyChanged(() => AnimStartPosition);
			}
		}
		
		private bool	_getPosition;
		public bool GetPosition
		{
			get{return _getPosition;}
			set
			{
				_getPosition = value;
				RaisePropertyChanged(() => GetPosition);
			}
		}
		
		public UserFactorySlot UserFactorySlot
		{
			get;
			set;
		}
		
		public FactorySlot FactorySlot
		{
			get;
			set;
		}
		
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
		
		private ItemCraftRecipe _itemCraftRecipe;
		public ItemCraftRecipe ItemCraftRecipe
		{
			get
			{
				return _itemCraftRecipe;
			}
			set
			{
				_itemCraftRecipe = value;
				RaisePropertyChanged(() => ItemCraftRecipe);
			}
		}
		
		private bool	_showFactorySlot;
		public bool ShowFactorySlot
		{
			get{return _showFactorySlot;}
			set
			{
				_showFactorySlot = value;
				RaisePropertyChanged(() => ShowFactorySlot);
			}
		}
		
		private BaseViewModel 	_parent;
		
		/// <summary>
		/// Rush cost worked out by the last RushStartedItem call and passed on to the affordability
		/// check and the rush itself.
		/// </summary>
		private int _currentRushGem;
		/// <summary>
		/// Only read by ConfirmAlertMessage, which passes it to Unsubscribe.
		/// </summary>
		private MvxSubscriptionToken _onButtonClickedToken;
		
		//==========================================
		// Command
		//==========================================
		
		public void Init (UserFactorySlotViewModel.Parameters parameters)
		{
			UserFactorySlot = UserModel.GetUserFactorySlot(parameters.UserFactorySlotId);
			// The definition is found by the user slot's structure id and slot index, so
			// UserFactorySlot has to be loaded first.
			FactorySlot 	= UserModel.GetFactorySlot(UserFactorySlot.StructureId, UserFactorySlot.Slot);
			
			// Both updates run once before subscribing, so item and visibility are set even if no
			// change event ever fires.
			UpdateItemInformation();
			OnUserFactorySlotUpdated();
	        
			// Subscriptions go through AddDisposable so they are tied to this view model's
			// disposables; the slot's own subscription refreshes the item whenever its ItemId
			// changes.
			AddDisposable(UserFactorySlot.WeakSubscribe(() => UserFactorySlot.ItemId, UpdateItemInformation));
			AddDisposable(UserModel.UserFactorySlotUpdated.WeakSubscribe<UserFactorySlotUpdatedEventArgs> (OnUserFactorySlotUpdated));
		}
		
		protected override void Dispose (bool disposing)
		{
			base.Dispose(disposing);
		}
		
		//==========================================
		// Command
		//==========================================
		
		private ICommand _spendGemCommand;
		public ICommand SpendGemCommand
		{
			get{return _spendGemCommand = _spendGemCommand ?? new MvxCommand(DoSpendGem);}
		}
		
		private void DoSpendGem ()
		{
			// Any status other than "locked" or "started" makes the command do nothing.
			switch (UserFactorySlot.Status)
			{
				case "locked": UnlockSlot(UserModel); break;
				case "started": RushStartedItem(UserModel); break;
			}
		}
		
		private void UnlockSlot(UserModel UserModel)
		{
			// While the factory-crafting tutorial is running, the unlock is silently ignored.
			if(UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) == true)
			{
				return;
			}

			if(UserModel.CanBuyUserFactorySlot(UserFactorySlot.UserFactorySlotId)==true)
			{
				IStatisticsService.IncrementCounter("slot_unlock", 1);
				UserModel.BuyUserFactorySlot(UserFactorySlot.UserFactorySlotId);
			}
			else
			{
				IapProductPanelViewModel.Parameters parameter = new IapProductPanelViewModel.Parameters();
				// The panel is asked for the shortfall only; for example, BuyGem 50 with 30 gems
				// held requests 20.
				parameter.GemAmount = FactorySlot.BuyGem - UserModel.UserData.UserGem;
				parameter.ActionType = "buy_slot";
				parameter.SelectedProductType = "gem";
				parameter.UpdateUIProcess = false;
				ShowViewModel<IapProductPanelViewModel>(parameter, false);
			}
		}
		
		private void RushStartedItem(UserModel UserModel)
		{
			ItemCraftRecipe itemCraftRecipe = UserModel.GetItemCraftRecipe(UserFactorySlot.ItemId);
			// The cost shrinks with progress and rounds up. For example, RushGem 10 at progress
			// 0.25 gives 10 × 0.75 = 7.5, rounded up to 8; at progress 1 it is 0.
			_currentRushGem = (int)Math.Ceiling(itemCraftRecipe.RushGem * (1.0f - UserFactorySlot.ProcessProgress) );
			
			if(UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting) == true)
			{
				// During the tutorial the user is first given exactly the computed cost, before
				// the affordability check below runs.
				UserModel.EarnGem(_currentRushGem, "RushTutorial", string.Empty);
			}
			
			if(UserModel.CanRushUserFactorySlot(UserFactorySlot.UserFactorySlotId, _currentRushGem)==true)
			{
				UserModel.RushUserFactorySlot(UserFactorySlot.UserFactorySlotId, _currentRushGem);
				IMvxSound.Play ("Rush");
			}
			else
			{
				IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters();
				// Shortfall as in UnlockSlot: a cost of 8 with 5 gems held requests 3.
				parameters.GemAmount = _currentRushGem - UserModel.UserData.UserGem;
				parameters.ItemId = UserFactorySlot.ItemId;
				parameters.ActionType = "rush_generic";
				parameters.SelectedProductType = "gem";
				parameters.UpdateUIProcess = false;
				ShowViewModel<IapProductPanelViewModel>(parameters, false);
			}
		}
		
		private void ConfirmAlertMessage(ButtonClickMessage message)
		{
			Unsubscribe (_onButtonClickedToken);
		}
		
		//==========================================
		// Function
		//==========================================
		
		public void SetPosition (Vector3 position)
		{
			// With no parent, the position is dropped.
			if(_parent != null)
			{
			
				FactoryPanelViewModel factoryPanelViewModel = (FactoryPanelViewModel)_parent;
				factoryPanelViewModel.OnUserSlotUpdated(this, position);
			}
		}
		
		//==========================================
		// Event Handlr
		//==========================================
		
		private void UpdateItemInformation (object sender , PropertyChangedEventArgs e)
		{
			UpdateItemInformation();
		}
		
		public void UpdateItemInformation ()
		{
			
			// The lookup runs only when the slot holds an item and none is loaded yet, so a
			// changed ItemId while Item is already set does not reload. ItemId 0 clears both
			// values, and a negative id changes nothing.
			if(UserFactorySlot.ItemId > 0 && Item == null)
			{
				Debug.Log("Slot has item:" + UserFactorySlot.Slot);
				
				ItemCraftRecipe = UserModel.GetItemCraftRecipe(UserFactorySlot.ItemId);
				Item = UserModel.GetItem(ItemCraftRecipe.ItemId);
			}
			else if(UserFactorySlot.ItemId == 0)
			{
				
				ItemCraftRecipe = null;
				Item = null;
			}
		}
		
		public void HideItem ()
		{
			ItemCraftRecipe = null;
			Item = null;
		}
		
		/// <summary>
		/// Unlike UpdateItemInformation, this reloads from the slot's ItemId whether or not an item
		/// is already loaded.
		/// </summary>
		public void ShowItem ()
		{
			ItemCraftRecipe = UserModel.GetItemCraftRecipe(UserFactorySlot.ItemId);
			Item = UserModel.GetItem(ItemCraftRecipe.ItemId);
		}
		
		void OnUserFactorySlotUpdated (object sender , UserFactorySlotUpdatedEventArgs e)
		{
			// Events for other structures are ignored. This compares StructureId, while the
			// previous-slot lookup below uses UserStructureId.
			if(e.StructureId != UserFactorySlot.StructureId)
			{
				return;
			}
			
			OnUserFactorySlotUpdated();
		}
		
		private void OnUserFactorySlotUpdated()
		{
			// A locked slot is hidden only when the slot just before it in the same user structure
			// exists and is also locked. For example, if slots 3 and 4 are locked and slot 2 is
			// open, slot 3 shows and slot 4 is hidden.
			if(UserFactorySlot.Status == "locked")
			{
				UserFactorySlot previousUserFactorySlot 	= UserModel.GetUserFactorySlot(UserFactorySlot.UserStructureId, UserFactorySlot.Slot - 1);
				
				if(previousUserFactorySlot	!= null)
				{
					if(previousUserFactorySlot.Status == "locked")
					{
						ShowFactorySlot 	= false;
						return;
					}
				}
			}
			
			ShowFactorySlot = true;
		}
	}
}
