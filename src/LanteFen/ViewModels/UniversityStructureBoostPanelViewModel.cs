/*
 * A panel view model that raises one structure's speed_up, coin and xp boosts by one level each
 * time the player pays the item cost. Init reads the structure's boost records, then derives the
 * bonus values, the maxed-out flags and CurrentRating, which is the sum of the three ratings.
 * UpdateRequirements uses CurrentRating to pick the items needed for the next level and the
 * player's count of each. Each Upgrade command runs CheckRequirements. If the player holds every
 * item, they are spent and the boost is saved; if not, an alert offers a gem purchase, and
 * ConfirmGemBuyItem handles the player's answer.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;

using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.Messages;

namespace LanteFen.ViewModels
{
	public class UniversityStructureBoostPanelViewModel : BaseViewModel
	{
		
		private ObservableCollection<UniversityElementViewModel> _questList;
		public ObservableCollection<UniversityElementViewModel> FactoryElementList
		{
			get { return _questList; }
			set { _questList = value; this.RaisePropertyChanged(() => FactoryElementList); }
		}
		
		private bool _animatePanel;
		public bool AnimatePanel
		{
			get { return _animatePanel; }
			set { _animatePanel = value; this.RaisePropertyChanged(() => AnimatePanel); }
		}

		private bool _isCheatEnabled;
		public bool IsCheatEnabled {
			get { return _isCheatEnabled; }
			set { _isCheatEnabled = value; this.RaisePropertyChanged(() => IsCheatEnabled); }
		}
	
		/// <summary>
		/// Set true by Init and false by DoClose, so it stays true while the panel is open.
		/// </summary>
		private bool _showBlackBase;
		public bool ShowBlackBase
		{
			get { return _showBlackBase; }
			set { _showBlackBase = value; this.RaisePropertyChanged(() => ShowBlackBase); }
		}
		
		/// <summary>
		/// Set true at the end of ConfirmGemBuyItem, after Requirements and StorageCount are
		/// rebuilt, whatever button the player pressed.
		/// </summary>
		private bool _updateUI;
		public bool UpdateUI
		{
			get { return _updateUI; }
			set { _updateUI = value; this.RaisePropertyChanged(() => UpdateUI); }
		}
		
		public Structure Structure { get; set; }
		public StructureRating StructureRating{ get; set; }
		
		/// <summary>
		/// Sum of the three boost ratings from Init; for example, ratings 2, 1 and 0 give 3.
		/// UpdateRequirements depends on it.
		/// </summary>
		public int CurrentRating { get; set; }
		public float TimeBonus { get; set; }
		public float CoinsBonus { get; set; }
		public float XPBonus { get; set; }
		/// <summary>
		/// Requirements and StorageCount are parallel lists: StorageCount[i] is how many of
		/// Requirements[i].ItemId the player held when UpdateRequirements last ran.
		/// </summary>
		public List<StructureBoostItem> Requirements { get; set; }
		/// <summary>
		/// Holds three entries in the order speed_up, coin, xp. An entry is null when the player
		/// has no record for that boost type.
		/// </summary>
		public List<UserStructureBoost> UserStructureBoostList { get; set; }
		/// <summary>
		/// Uses the same speed_up, coin, xp order. An entry is true once that boost's rating has
		/// reached its BoostCount.
		/// </summary>
		public List<bool> BoostMax { get; set; }
		public List<int> StorageCount { get; set; }
		
		public class Parameters : BaseViewModelParameters
		{
			public int StructureID { get; set; }
		}
		
		public UniversityStructureBoostPanelViewModel()
		{
		}
		
		/// <summary>
		/// Each command is created on first access and then reused.
		/// </summary>
		ICommand _upgradeTimeCommand;
		public ICommand UpgradeTimeCommand
		{
			get { return _upgradeTimeCommand ?? (_upgradeTimeCommand = new MvxCommand(UpgradeTime)); }
		}
		
		/// <summary>
		/// Set by CheckRequirements just before the alert is shown, and released by the first
		/// ButtonClickMessage that reaches ConfirmGemBuyItem.
		/// </summary>
		private MvxSubscriptionToken _onButtonClickedToken;
		/// <summary>
		/// Gem cost of all missing items, worked out by CheckRequirements and spent or topped up in
		/// ConfirmGemBuyItem.
		/// </summary>
		private int _requireGem;
		/// <summary>
		/// Handles any ButtonClickMessage once, since it unsubscribes first. Only "Confirm" buys
		/// anything. Buying the items does not apply the boost; the player has to press the upgrade
		/// button again.
		/// </summary>
		private void ConfirmGemBuyItem(ButtonClickMessage message) {
			Unsubscribe(_onButtonClickedToken);
			if (message.ButtonAction == "Confirm")
			{
				if (UserModel.CanSpendGem(_requireGem))
				{
					InvokeOnMainThread(() => {
						IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAllBoost, _requireGem, Structure.StructureName, 1, "", "");
					});	
					// Buys only the shortfall: if 5 are needed and the player holds 2, it buys 3.
					// The held count is read again from the user item instead of taken from
					// StorageCount.
					for(int i=0 ; i < Requirements.Count ; i++)
					{													
						if (StorageCount[i] < Requirements[i].ItemQuantity)
						{
							var ItemModel = UserModel.GetItem(Requirements[i].ItemId);
							var userItem = UserModel.GetUserItem(Requirements[i].ItemId);
							var quantity = userItem == null ? 0 : userItem.Quantity;	
							var quantityChange = Requirements[i].ItemQuantity - quantity;
							// quantityChange and ItemModel are declared inside the loop body, so
							// each queued log lambda captures its own values.
							InvokeOnMainThread(() => {
								IStatisticsService.LogIapActionSequence("gem", 0, "buy_"+quantityChange+"_" +ItemModel.ItemSpriteName + "_for_boost_", ItemModel.BuyGem * quantityChange, "");
							});
							UserModel.BuyItemWithGem(Requirements[i].ItemId, Requirements[i].ItemQuantity - quantity);
						}
					}
				}
				else
				{
					// Too few gems: the shop panel opens asking for the difference between the
					// cost and the current balance, and no items are bought.
					var parameters = new IapProductPanelViewModel.Parameters
					{
						GemAmount = _requireGem - UserModel.UserData.UserGem,
						ActionType = "buy_all_item",
						SelectedProductType = "gem",
						UpdateUIProcess = false
					};
					this.ShowViewModel<IapProductPanelViewModel>(parameters, false);
				}
			}
			// Runs for every button action, so counts shown after a purchase or a cancel reflect
			// the current inventory.
			UpdateRequirements();
			UpdateUI = true;
		}
		
		/// <summary>
		/// Returns true only if every requirement is met, and in that case it also spends the
		/// items. On false it shows the purchase alert and spends nothing.
		/// </summary>
		public bool CheckRequirements()
		{
			bool res = true;
			int i;
			for(i=0 ; i<Requirements.Count ; i++)
			{
				if (StorageCount[i] < Requirements[i].ItemQuantity)
				{
					res = false;
					break;
				}
			}
			if(res == false )
			{
				var itemlist = "";
				var itemquanlist = "";
				_requireGem = 0;
				for( i=0 ; i<Requirements.Count ; i++)
				{
					if (StorageCount[i] < Requirements[i].ItemQuantity)
					{
						var ItemModel = UserModel.GetItem(Requirements[i].ItemId);
						var userItem = UserModel.GetUserItem(Requirements[i].ItemId);
						itemlist += ItemModel.ItemSpriteName + ",";
						itemquanlist += "x " + (Requirements[i].ItemQuantity - StorageCount[i]).ToString() + ",";
						// The cost adds up missing count times BuyGem for each item; for example,
						// 3 missing at 4 gems each, plus 1 missing at 10, gives 22.
						_requireGem = _requireGem + ((Requirements[i].ItemQuantity - StorageCount[i]) * ItemModel.BuyGem);
					}
				}
				// The subscription is made before the alert opens so that the alert's button
				// message reaches ConfirmGemBuyItem.
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem, null);
				var parameters = new AlertViewModel.Parameters
				{
					Message = "you need the following items to craft",
					ItemSpriteNames = itemlist,
					ItemIconTexts = itemquanlist,
					ConfirmButtonText = "Buy all for [gem] " + _requireGem.ToString(),
				};
				this.ShowViewModel<AlertViewModel>(parameters, false);
			}
			else {
				for( i=0 ; i<Requirements.Count ; i++)
				{
					var ItemModel = UserModel.GetItem(Requirements[i].ItemId);
					var userItem = UserModel.GetUserItem(Requirements[i].ItemId);
					UserModel.SpendItem(Requirements[i].ItemId, Requirements[i].ItemQuantity);
				}
			}
			return res;
		}
		/// <summary>
		/// The item cost is spent inside CheckRequirements before the boost record changes.
		/// </summary>
		public void UpgradeTime () {
			if (CheckRequirements () == true) {
				// Takes the player's first speed_up record for this structure; a missing record
				// means the boost has not been bought yet.
				var userStructureBoost = UserModel.UserStructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.BoostType == "speed_up").FirstOrDefault ();
				if (userStructureBoost == null) {
					// The first purchase creates the record at rating 1 instead of incrementing.
					var structureBoost = UserModel.CreateUserStructureBoost (Structure.StructureId, 1, "speed_up");
					LogUpgrade (structureBoost);
				} else {
					userStructureBoost.BoostRating = userStructureBoost.BoostRating + 1;
					UserModel.UpdateUserStructureBoost (userStructureBoost);
					LogUpgrade (userStructureBoost);
				}
				// The panel closes after a successful upgrade, so the changed ratings are not
				// recalculated here.
				DoClose ();
			} else {
				Debug.LogError ("Show alert panel");
			}

		}
		
		ICommand _upgradeCoinsCommand;
		public ICommand UpgradeCoinsCommand {
			get { return _upgradeCoinsCommand ?? (_upgradeCoinsCommand = new MvxCommand (UpgradeCoins)); }
		}

		/// <summary>
		/// Same flow as UpgradeTime, applied to the "coin" boost record.
		/// </summary>
		public void UpgradeCoins () {
			if (CheckRequirements () == true) {
				var userStructureBoost = UserModel.UserStructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.BoostType == "coin").FirstOrDefault ();
				if (userStructureBoost == null) {
					var structureBoost = UserModel.CreateUserStructureBoost (Structure.StructureId, 1, "coin");
					LogUpgrade (structureBoost);
				} else {
					userStructureBoost.BoostRating = userStructureBoost.BoostRating + 1;
					UserModel.UpdateUserStructureBoost (userStructureBoost);
					LogUpgrade (userStructureBoost);
				}
				DoClose ();
			}
		}
		
		ICommand _upgradeXPCommand;
		public ICommand UpgradeXPCommand {
			get { return _upgradeXPCommand ?? (_upgradeXPCommand = new MvxCommand (UpgradeXP)); }
		}

		/// <summary>
		/// Same flow as UpgradeTime, applied to the "xp" boost record.
		/// </summary>
		public void UpgradeXP () {
			if (CheckRequirements () == true) {
				var userStructureBoost = UserModel.UserStructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.BoostType == "xp").FirstOrDefault ();
				if (userStructureBoost == null) {
					var structureBoost = UserModel.CreateUserStructureBoost (Structure.StructureId, 1, "xp");
					LogUpgrade (structureBoost);
				} else {
					userStructureBoost.BoostRating = userStructureBoost.BoostRating + 1;
					UserModel.UpdateUserStructureBoost (userStructureBoost);
					LogUpgrade (userStructureBoost);
				}
				DoClose ();
			}
		}
		/// <summary>
		/// The lambda reads BoostRating when it runs on the main thread, so it logs the value after
		/// the increment or creation.
		/// </summary>
		public void LogUpgrade (UserStructureBoost structureBoost)
		{
			InvokeOnMainThread(() => {
				IStatisticsService.LogStructureBoost(structureBoost.BoostRating, structureBoost.StructureId, structureBoost.BoostType);
			});		
		}
		
		/// <summary>
		/// Structure must be loaded before the boost lookups, because every query filters on its
		/// StructureId.
		/// </summary>
		public void Init(Parameters parameters)
		{
			BoostMax = new List<bool>();
			UserStructureBoostList = new List<UserStructureBoost>();
			ShowBlackBase = true;
			Structure = UserModel.GetStructure(parameters.StructureID);
			StructureRating = UserModel.GetStructureRating(Structure.StructureId, 1);
			
			var userStructureBoostTime = UserModel.UserStructureBoostList.Where(x => x.StructureId == Structure.StructureId && x.BoostType == "speed_up").FirstOrDefault();
			var userStructureBoostCoins = UserModel.UserStructureBoostList.Where(x => x.StructureId == Structure.StructureId && x.BoostType == "coin").FirstOrDefault();
			var userStructureBoostXP = UserModel.UserStructureBoostList.Where(x => x.StructureId == Structure.StructureId && x.BoostType == "xp").FirstOrDefault();
			var CurrentRatingCalc = 0;
			// The add order fixes the speed_up, coin, xp index used by UserStructureBoostList and
			// BoostMax.
			UserStructureBoostList.Add(userStructureBoostTime);
			UserStructureBoostList.Add(userStructureBoostCoins);
			UserStructureBoostList.Add(userStructureBoostXP);
			
			var sb = UserModel.StructureBoostList.Where(x => x.StructureId == Structure.StructureId && x.StructureBoostType == "speed_up").FirstOrDefault();
			
			if (sb != null) Debug.LogError("Structure start boost rating:"+sb.StartBoostRating);
			
			// Get Current Rating
			try {
				if (userStructureBoostTime != null) {
					sb = UserModel.StructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.StructureBoostType == "speed_up").FirstOrDefault ();	
					// The bonus is rating times multiplier times 100; for example, rating 2 with
					// multiplier 0.05 gives 10.
					TimeBonus = userStructureBoostTime.BoostRating * sb.BoostMultiplier * 100;
					CurrentRatingCalc += userStructureBoostTime.BoostRating;
					if(userStructureBoostTime.BoostRating >= sb.BoostCount)
					{
					BoostMax.Add(true);
					}
					else
					{
						BoostMax.Add(false);
					}
				} else {
					TimeBonus = 0f;
					BoostMax.Add (false);
				}
				if(userStructureBoostCoins != null)
				{
					sb = UserModel.StructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.StructureBoostType == "coin").FirstOrDefault ();	
					if(sb != null)
					{
						CoinsBonus = userStructureBoostCoins.BoostRating * sb.BoostMultiplier * 100;
						CurrentRatingCalc += userStructureBoostCoins.BoostRating;
						if(userStructureBoostCoins.BoostRating >= sb.BoostCount)
						{
							BoostMax.Add(true);
						}
						else
						{
							BoostMax.Add (false);
						}
					} else {
						CoinsBonus = 0f;
						BoostMax.Add (false);
					}
				} else {
					CoinsBonus = 0f;
					BoostMax.Add (false);
				}
				if(userStructureBoostXP != null)
				{
					sb = UserModel.StructureBoostList.Where (x => x.StructureId == Structure.StructureId && x.StructureBoostType == "xp").FirstOrDefault ();	
					if(sb != null)
					{
						XPBonus = userStructureBoostXP.BoostRating * sb.BoostMultiplier * 100;
						CurrentRatingCalc += userStructureBoostXP.BoostRating;

						if(userStructureBoostXP.BoostRating >= sb.BoostCount)
						{
							BoostMax.Add(true);
						}
						else
						{
							BoostMax.Add (false);
						}
					} else {
						XPBonus = 0f;
						BoostMax.Add (false);
					}
				} else {
					XPBonus = 0f;
					BoostMax.Add (false);
				}
			} catch (Exception e) {
				Debug.LogException (e);
			}
			// CurrentRating must be assigned before UpdateRequirements, because the requirement
			// filter reads it.
			CurrentRating = CurrentRatingCalc;
			// Get Requirement Items
			UpdateRequirements();
		}
		public void UpdateRequirements()
		{
			// The speed_up boost row supplies the start rating for every boost type; a structure
			// without one gets no requirements.
			var StructureBoost = UserModel.StructureBoostList.Where(x => x.StructureId == Structure.StructureId && x.StructureBoostType == "speed_up").FirstOrDefault();
			if (StructureBoost != null) Debug.LogError("Structure start boost rating:"+StructureBoost.StartBoostRating);
			// Selects every StructureBoostItem whose BoostRating equals CurrentRating plus
			// StartBoostRating; for example, 3 plus 1 picks the items listed for rating 4.
			Requirements = StructureBoost != null ? UserModel.StructureBoostItemList.Where(x => x.BoostRating == CurrentRating + StructureBoost.StartBoostRating).ToList() : new List<StructureBoostItem>();
			
			StorageCount = new List<int>();
			
			for(int i=0 ; i< Requirements.Count ; i++)
			{
				StructureBoostItem e = Requirements[i];
				// An item the player has never owned counts as 0, which marks that requirement as
				// short.
				int storagecount = 0;
				var userItem = UserModel.GetUserItem(e.ItemId);
				if (userItem != null){
					storagecount = userItem.Quantity;
				}
				StorageCount.Add(storagecount);
			}
		}
			
		/// <summary>
		/// The panel closes when a quest finishes.
		/// </summary>
		private void OnUserQuestFinished(object sender, UserQuestFinishedEventArgs e)
		{
			DoClose();
		}
		
		private void OnUserDynamicQuestFinished(object sender, UserDynamicQuestFinishedEventArgs e)
		{
			DoClose();
		}

		private void OnUserDynamicQuestListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Publishes a "Close" ButtonClickMessage before hiding the backdrop, then runs the base
		/// close, resets the main-menu and opened-panel flags, and disposes the view model.
		/// </summary>
		protected override bool DoClose()
		{
			var message = new ButtonClickMessage(this);
			message.ButtonAction = "Close";
			Publish(message);
			ShowBlackBase = false;
			base.DoClose();
			
			UpdatePanelHideMainMenu (false);
			UpdateUIPanelOpened (false);
			Dispose (true);
			return true;
		}


		ICommand _addDynamicQuestCommand;
		public ICommand AddDynamicQuestCommand
		{
			get { return _addDynamicQuestCommand ?? (_addDynamicQuestCommand = new MvxCommand(DoAddDynamicQuest)); }
		}
		private void DoAddDynamicQuest()
		{

		}
	}
}
