/*
 * Drives an order board panel. Init builds one element view model per stored board order, and
 * SelectBoardOrder loads the chosen order into four fixed slots, each made of an Item, the
 * player's UserItem and a required quantity. Selling either completes the order with a reward
 * animation or, when items are short, prices the shortfall in gems and shows an alert whose
 * confirm click is caught once by ConfirmGemBuyItem through a ButtonClickMessage subscription.
 * Rushing and the gem buy both open the purchase panel with the gem deficit when the player cannot
 * pay. Model events keep the slots current, and IsDuringRewardAnimation blocks item clicks from a
 * sale until the next order is generated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using LanteFen.Models;
using System.Windows.Input;
using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.ViewModels
{
    public class OrderBoardPanelViewModel : BaseViewModel
    {
		/// <summary>
		/// Adds nothing to the base parameters; Init reads UpdateUIProcess from them.
		/// </summary>
		public class Parameters : BaseViewModelParameters
		{
		}

        public OrderBoardPanelViewModel()
        {
        }

		/// <summary>
		/// Rebuilt in Init; SelectBoardOrder and both sell paths search it by order index to find
		/// the matching element.
		/// </summary>
		ObservableCollection<OrderBoardElementViewModel> _list;
		public ObservableCollection<OrderBoardElementViewModel> List
		{
			get { return _list; }
			// Like every notifying setter here, this raises PropertyChanged on each assignment,
			// even of the same value.
			set
			{
				_list = value;
				RaisePropertyChanged(() => List);
			}
		}

		UserBoardOrder _currentUserBoardOrder;
		public UserBoardOrder CurrentUserBoardOrder
		{
			get { return _currentUserBoardOrder; }
			// Raises PropertyChanged even when the same order is assigned again; DoReject relies
			// on that to refresh bindings.
			set
			{
				_currentUserBoardOrder = value;
				RaisePropertyChanged(() => CurrentUserBoardOrder);
			}
		}

		string _currentUserBoardOrderIconPath;
		public string CurrentUserBoardOrderIconPath
		{
			get { return _currentUserBoardOrderIconPath; }
			set
			{
				_currentUserBoardOrderIconPath = value;
				RaisePropertyChanged(() => CurrentUserBoardOrderIconPath);
			}
		}

		/// <summary>
		/// Set in Init to the character named "You"; its id tags the animation published on a sale.
		/// Neither property notifies on change.
		/// </summary>
		public Character Character { get; set; }
		public PanelAnimation PanelAnimation { get; set; }

		/// <summary>
		/// Slots 1 to 4 mirror the order's Item1Id to Item4Id. An empty slot has a null Item and
		/// UserItem but keeps its last RequireQuantity, so every shortfall check tests Item and
		/// UserItem for null first.
		/// </summary>
		Item _item1;
		public Item Item1
		{
			get { return _item1; }
			set
			{
				_item1 = value;
				RaisePropertyChanged(() => Item1);
			}
		}

		UserItem _userItem1;
		public UserItem UserItem1
		{
			get { return _userItem1; }
			set
			{
				_userItem1 = value;
				RaisePropertyChanged(() => UserItem1);
			}
		}

		Item _item2;
		public Item Item2
		{
			get { return _item2; }
			set
			{
				_item2 = value;
				RaisePropertyChanged(() => Item2);
			}
		}

		UserItem _userItem2;
		public UserItem UserItem2
		{
			get { return _userItem2; }
			set
			{
				_userItem2 = value;
				RaisePropertyChanged(() => UserItem2);
			}
		}

		Item _item3;
		public Item Item3
		{
			get { return _item3; }
			set
			{
				_item3 = value;
				RaisePropertyChanged(() => Item3);
			}
		}

		UserItem _userItem3;
		public UserItem UserItem3
		{
			get { return _userItem3; }
			set
			{
				_userItem3 = value;
				RaisePropertyChanged(() => UserItem3);
			}
		}

		Item _item4;
		public Item Item4
		{
			get { return _item4; }
			set
			{
				_item4 = value;
				RaisePropertyChanged(() => Item4);
			}
		}

		UserItem _userItem4;
		public UserItem UserItem4
		{
			get { return _userItem4; }
			set
			{
				_userItem4 = value;
				RaisePropertyChanged(() => UserItem4);
			}
		}

		/// <summary>
		/// Copied from the order only for filled slots, and only while the order's recharge time is
		/// 0.
		/// </summary>
		int _requireQuantity1;
		public int RequireQuantity1
		{
			get { return _requireQuantity1; }
			set
			{
				_requireQuantity1 = value;
				RaisePropertyChanged(() => RequireQuantity1);
			}
		}

		int _requireQuantity2;
		public int RequireQuantity2
		{
			get { return _requireQuantity2; }
			set
			{
				_requireQuantity2 = value;
				RaisePropertyChanged(() => RequireQuantity2);
			}
		}

		int _requireQuantity3;
		public int RequireQuantity3
		{
			get { return _requireQuantity3; }
			set
			{
				_requireQuantity3 = value;
				RaisePropertyChanged(() => RequireQuantity3);
			}
		}

		int _requireQuantity4;
		public int RequireQuantity4
		{
			get { return _requireQuantity4; }
			set
			{
				_requireQuantity4 = value;
				RaisePropertyChanged(() => RequireQuantity4);
			}
		}

		/// <summary>
		/// True from a sale until the next OnUserBoardOrderGenerated; while true, DoItemClick
		/// ignores clicks.
		/// </summary>
		bool _isDuringRewardAnimation;
		public bool IsDuringRewardAnimation
		{
			get { return _isDuringRewardAnimation; }
			set
			{
				_isDuringRewardAnimation = value;
				RaisePropertyChanged(() => IsDuringRewardAnimation);
			}
		}

		/// <summary>
		/// Must run before SelectBoardOrder, which walks List, and before any sell, which reads
		/// Character.
		/// </summary>
		public void Init(Parameters parameters)
        {
			Publish<RemovePreBuildStructureMessage>(new RemovePreBuildStructureMessage(this));
			UpdatePanelHideMainMenu(true);

			Debug.Log("Orders:" + UserModel.UserBoardOrderList.Count);
			// Each element is given only its order's Index.
			List = new ObservableCollection<OrderBoardElementViewModel>(
				from x in UserModel.UserBoardOrderList select CreateViewModel(x));
			// When set, also publishes a camera tap and calls SubscribeClosePanelMessage.
			if (parameters.UpdateUIProcess)
			{
				Publish(new CameraTapMessage(this));

				SubscribeClosePanelMessage();
			}

			// Reset so item clicks work after the panel is opened again.
			IsDuringRewardAnimation = false;

			Character = UserModel.GetCharacter("You");
			PanelAnimation = UserModel.GetPanelIdleAnimationByCharacter(Character.CharacterId);

			// Weak subscriptions whose disposables are registered with AddDisposable.
			AddDisposable(UserModel.UserBoardOrderGenerated.WeakSubscribe(OnUserBoardOrderGenerated));
			AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(OnUserItemQuantityChanged));

			UserModel.UserData.ShowXPDisplay = true;
        }

		/// <summary>
		/// Clears the reward flag for any generated order, but reloads the slots only when the new
		/// order sits at the selected index. E.g. an order generated at index 2 while index 2 is
		/// selected reloads its items; one at index 3 only clears the flag.
		/// </summary>
		void OnUserBoardOrderGenerated(object sender, UserBoardOrderGeneratedEventArgs e)
		{
			IsDuringRewardAnimation = false;
			if (CurrentUserBoardOrder != null && CurrentUserBoardOrder.Index == e.Index)
			{
				SelectBoardOrder(CurrentUserBoardOrder.Index);
			}
		}

		/// <summary>
		/// Copies the model's new quantity into whichever slot holds the changed item; the same
		/// item in two slots updates both, and unrelated items change nothing.
		/// </summary>
		void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
		{
			if (UserItem1 != null && e.ItemId == UserItem1.ItemId)
			{
				UserItem1.Quantity = UserModel.GetUserItem(e.ItemId).Quantity;
			}
			if (UserItem2 != null && e.ItemId == UserItem2.ItemId)
			{
				UserItem2.Quantity = UserModel.GetUserItem(e.ItemId).Quantity;
			}
			if (UserItem3 != null && e.ItemId == UserItem3.ItemId)
			{
				UserItem3.Quantity = UserModel.GetUserItem(e.ItemId).Quantity;
			}
			if (UserItem4 != null && e.ItemId == UserItem4.ItemId)
			{
				UserItem4.Quantity = UserModel.GetUserItem(e.ItemId).Quantity;
			}
		}

		OrderBoardElementViewModel CreateViewModel(UserBoardOrder userBoardOrder)
		{
			var vm = new OrderBoardElementViewModel(this);
			vm.Init(new OrderBoardElementViewModel.Parameters
			{
				Index = userBoardOrder.Index,
			});
			return vm;
		}

		/// <summary>
		/// Logs the exit on the main thread, clears the opened-panel flag and shows the main menu
		/// again, undoing Init's UpdatePanelHideMainMenu(true). Always returns true.
		/// </summary>
		protected override bool DoClose()
		{
			base.DoClose();

			InvokeOnMainThread(() =>
			{
				IStatisticsService.LogOrderBoardButtonExit();
			});

			UpdateUIPanelOpened(false);

			UpdatePanelHideMainMenu(false);
			return true;
		}

		public void SelectBoardOrder(int index)
		{
			CurrentUserBoardOrder = UserModel.GetUserBoardOrder(index);
			// A CharacterId of 0 means no character, so the icon path becomes empty.
			if (CurrentUserBoardOrder.CharacterId != 0)
			{
				CurrentUserBoardOrderIconPath = UserModel.GetCharacter(CurrentUserBoardOrder.CharacterId).IconPath;
			}
			else
			{
				CurrentUserBoardOrderIconPath = string.Empty;
			}

			// Slots load only when RemainRechargeGameTime is 0; otherwise they keep whatever the
			// previous selection left, while the icon and the selected element still update.
			if (CurrentUserBoardOrder.RemainRechargeGameTime == 0)
			{
				if (CurrentUserBoardOrder.Item1Id > 0)
				{
					Item1 = UserModel.GetItem(CurrentUserBoardOrder.Item1Id);
					// An item the player does not own yet gets a placeholder with Quantity 0, so
					// the shortfall math in DoSell sees the full requirement.
					UserItem1 = UserModel.GetUserItem(CurrentUserBoardOrder.Item1Id) ?? new UserItem
					{
						ItemId = CurrentUserBoardOrder.Item1Id,
						Quantity = 0,
					};
					RequireQuantity1 = CurrentUserBoardOrder.Quantity1;
				}
				else
				{
					Item1 = null;
					UserItem1 = null;
				}
				if (CurrentUserBoardOrder.Item2Id > 0)
				{
					Item2 = UserModel.GetItem(CurrentUserBoardOrder.Item2Id);
					UserItem2 = UserModel.GetUserItem(CurrentUserBoardOrder.Item2Id) ?? new UserItem
					{
						ItemId = CurrentUserBoardOrder.Item2Id,
						Quantity = 0,
					};
					RequireQuantity2 = CurrentUserBoardOrder.Quantity2;
				}
				else
				{
					Item2 = null;
					UserItem2 = null;
				}
				if (CurrentUserBoardOrder.Item3Id > 0)
				{
					Item3 = UserModel.GetItem(CurrentUserBoardOrder.Item3Id);
					UserItem3 = UserModel.GetUserItem(CurrentUserBoardOrder.Item3Id) ?? new UserItem
					{
						ItemId = CurrentUserBoardOrder.Item3Id,
						Quantity = 0,
					};
					RequireQuantity3 = CurrentUserBoardOrder.Quantity3;
				}
				else
				{
					Item3 = null;
					UserItem3 = null;
				}
				if (CurrentUserBoardOrder.Item4Id > 0)
				{
					Item4 = UserModel.GetItem(CurrentUserBoardOrder.Item4Id);
					UserItem4 = UserModel.GetUserItem(CurrentUserBoardOrder.Item4Id) ?? new UserItem
					{
						ItemId = CurrentUserBoardOrder.Item4Id,
						Quantity = 0,
					};
					RequireQuantity4 = CurrentUserBoardOrder.Quantity4;
				}
				else
				{
					Item4 = null;
					UserItem4 = null;
				}
			}


			// Marks the element whose order index matches and deselects all others.
			foreach (OrderBoardElementViewModel vm in List)
			{
				if (vm.UserBoardOrder.Index == index)
				{
					vm.IsSelected = true;
				}
				else
				{
					vm.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// Each command is created on first access and reused afterwards.
		/// </summary>
		ICommand _rejectCommand;
		public ICommand RejectCommand
		{
			get
			{
				return _rejectCommand ?? (_rejectCommand = new MvxCommand(DoReject));
			}
		}

		public void DoReject()
		{
			Debug.Log("Rejecting order");
			// The true argument is passed through to the model unchanged.
			UserModel.DropUserBoardOrder(CurrentUserBoardOrder.Index, true);
			// Self-assignment raises PropertyChanged for CurrentUserBoardOrder so bindings re-read
			// the order after the drop.
			CurrentUserBoardOrder = CurrentUserBoardOrder;
		}

		ICommand _sellCommand;
		public ICommand SellCommand
		{
			get
			{
				return _sellCommand ?? (_sellCommand = new MvxCommand(DoSell));
			}
		}

		public void DoSell()
		{
			// When the model allows the sale, only the counter, the element's reward animation and
			// the character animation run here; otherwise the missing items are priced and offered
			// for gems.
			if (UserModel.CanSellUserBoardOrder(CurrentUserBoardOrder.Index))
			{
				IStatisticsService.IncrementCounter("order_board_complete_count", 1);
                foreach (OrderBoardElementViewModel vm in List)
                {
                    if (vm.UserBoardOrder.Index == CurrentUserBoardOrder.Index)
                    {
						IsDuringRewardAnimation = true;
						vm.DisplayRewardAnimation();

                        Publish<CharacterPlayAnimationMessage>(new CharacterPlayAnimationMessage(this)
                        {
                            CharacterId = Character.CharacterId,
                            FaceAnimationId = 10,
                            BodyAnimationId = 187,
                            IsTriggerAnimation = true,
                        });
                        break;
                    }
                }
            }
			else
			{
				// Per short slot, missing = required - owned and cost = missing * BuyGem. E.g.
				// required 5, owned 2 and BuyGem 3 add the sprite name, "x 3," and 9 gems. Both
				// strings gain one comma-terminated entry per short slot, in slot order.
				_requireGem = 0;
				string spriteNames = string.Empty;
				string iconTexts = string.Empty;
				if (Item1 != null && UserItem1 != null && UserItem1.Quantity < RequireQuantity1)
				{
					spriteNames = spriteNames + Item1.ItemSpriteName + ",";
					iconTexts = iconTexts + "x " + (RequireQuantity1 - UserItem1.Quantity) + ",";
					_requireGem += (RequireQuantity1 - UserItem1.Quantity) * Item1.BuyGem;
				}
				if (Item2 != null && UserItem2 != null && UserItem2.Quantity < RequireQuantity2)
				{
					spriteNames = spriteNames + Item2.ItemSpriteName + ",";
					iconTexts = iconTexts + "x " + (RequireQuantity2 - UserItem2.Quantity) + ",";
					_requireGem += (RequireQuantity2 - UserItem2.Quantity) * Item2.BuyGem;
				}
				if (Item3 != null && UserItem3 != null && UserItem3.Quantity < RequireQuantity3)
				{
					spriteNames = spriteNames + Item3.ItemSpriteName + ",";
					iconTexts = iconTexts + "x " + (RequireQuantity3 - UserItem3.Quantity) + ",";
					_requireGem += (RequireQuantity3 - UserItem3.Quantity) * Item3.BuyGem;
				}
				if (Item4 != null && UserItem4 != null && UserItem4.Quantity < RequireQuantity4)
				{
					spriteNames = spriteNames + Item4.ItemSpriteName + ",";
					iconTexts = iconTexts + "x " + (RequireQuantity4 - UserItem4.Quantity) + ",";
					_requireGem += (RequireQuantity4 - UserItem4.Quantity) * Item4.BuyGem;
				}
				// Subscribed before the alert is shown so its button click reaches
				// ConfirmGemBuyItem; the token lets that handler drop the subscription.
				_onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
				ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters
				{
					Message = "you need the following items to sell",
					ItemSpriteNames = spriteNames,
					ItemIconTexts = iconTexts,
					ConfirmButtonText = "Buy all for [gem] " + _requireGem,
				});
			}
		}

		int _requireGem;
		MvxSubscriptionToken _onButtonClickedToken;
		/// <summary>
		/// Unsubscribes first, so only the first button click after the alert is handled; any
		/// action other than "Confirm" ends there.
		/// </summary>
		void ConfirmGemBuyItem(ButtonClickMessage message)
		{
			Unsubscribe(_onButtonClickedToken);
			if (message.ButtonAction == "Confirm")
			{
				// _requireGem was priced in DoSell from the slots as they stood then; the checks
				// below recompute each slot's shortfall from current quantities.
				if (UserModel.CanSpendGem(_requireGem))
				{
					InvokeOnMainThread(() =>
					{
						IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, "Order Board");
					});
					if (Item1 != null && UserItem1 != null && UserItem1.Quantity < RequireQuantity1)
					{
						// The shortfall is captured once, so the logged amount and the purchased
						// amount match even if buying changes UserItem1.Quantity through the
						// quantity event.
						var quantityChange = RequireQuantity1 - UserItem1.Quantity;
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogIapActionSequence(
								"gem",
								0,
								"buy_" + quantityChange + "_" + Item1.ItemSpriteName + "_for_sell_to_order_board",
								Item1.BuyGem * quantityChange);
						});
						UserModel.BuyItemWithGem(Item1.ItemId, quantityChange);
					}
					if (Item2 != null && UserItem2 != null && UserItem2.Quantity < RequireQuantity2)
					{
						var quantityChange = RequireQuantity2 - UserItem2.Quantity;
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogIapActionSequence(
								"gem",
								0,
								"buy_" + quantityChange + "_" + Item2.ItemSpriteName + "_for_sell_to_order_board",
								Item2.BuyGem * quantityChange);
						});
						UserModel.BuyItemWithGem(Item2.ItemId, quantityChange);
					}
					if (Item3 != null && UserItem3 != null && UserItem3.Quantity < RequireQuantity3)
					{
						var quantityChange = RequireQuantity3 - UserItem3.Quantity;
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogIapActionSequence(
								"gem",
								0,
								"buy_" + quantityChange + "_" + Item3.ItemSpriteName + "_for_sell_to_order_board",
								Item3.BuyGem * quantityChange);
						});
						UserModel.BuyItemWithGem(Item3.ItemId, quantityChange);
					}
					if (Item4 != null && UserItem4 != null && UserItem4.Quantity < RequireQuantity4)
					{
						var quantityChange = RequireQuantity4 - UserItem4.Quantity;
						InvokeOnMainThread(() =>
						{
							IStatisticsService.LogIapActionSequence(
								"gem",
								0,
								"buy_" + quantityChange + "_" + Item4.ItemSpriteName + "_for_sell_to_order_board",
								Item4.BuyGem * quantityChange);
						});
						UserModel.BuyItemWithGem(Item4.ItemId, quantityChange);
					}
					// Runs the same completion steps as a direct sale in DoSell.
					IStatisticsService.IncrementCounter("order_board_complete_count", 1);
					foreach (OrderBoardElementViewModel vm in List)
					{
                        if (vm.UserBoardOrder.Index == CurrentUserBoardOrder.Index)
						{
							IsDuringRewardAnimation = true;
							vm.DisplayRewardAnimation();

							Publish<CharacterPlayAnimationMessage>(new CharacterPlayAnimationMessage(this)
							{
								CharacterId = Character.CharacterId,
								FaceAnimationId = 10,
								BodyAnimationId = 187,
								IsTriggerAnimation = true,
							});
							break;
						}
					}
				}
				else
				{
					// Asks for the deficit: e.g. 9 gems needed with 4 held opens the purchase
					// panel for 5.
					ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters 
					{
						GemAmount = _requireGem - UserModel.UserData.UserGem,
						ActionType = "buy_all_item",
						SelectedProductType = "gem",
						UpdateUIProcess = false,
					});
				}
			}
		}

		ICommand _rushCommand;
		public ICommand RushCommand
		{
			get
			{
				return _rushCommand ?? (_rushCommand = new MvxCommand(DoRush));
			}
		}

		public void DoRush()
		{
			// Spends the order's RushGem through RushUserBoardOrder; without enough gems, opens
			// the purchase panel for the difference instead, e.g. RushGem 12 with 5 held asks for
			// 7.
			if (UserModel.CanSpendGem(CurrentUserBoardOrder.RushGem))
			{
				InvokeOnMainThread(() =>
				{
					IStatisticsService.LogGemUse(StatisticsService.GemAction.rushOrderBoard, CurrentUserBoardOrder.RushGem);
					IStatisticsService.LogIapActionSequence(
						"gem",
						0,
						"rush_order_board",
						CurrentUserBoardOrder.RushGem);
				});
				UserModel.RushUserBoardOrder(CurrentUserBoardOrder.Index);
			}
			else
			{
				ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters 
				{
					GemAmount = CurrentUserBoardOrder.RushGem - UserModel.UserData.UserGem,
					ActionType = "rush_order_board_order",
					SelectedProductType = "gem",
					UpdateUIProcess = false,
				});
			}
		}

		ICommand _itemButtonCommand;
		public ICommand ItemButtonCommand
		{
			get
			{
				return _itemButtonCommand ?? (_itemButtonCommand = new MvxCommand<int>(DoItemClick));
			}
		}

		/// <summary>
		/// Indexes 1 to 3 pick their slot and any other value falls to slot 4; the chosen slot must
		/// be filled, since its Item is dereferenced.
		/// </summary>
		private void DoItemClick(int itemIndex)
		{
			if (IsDuringRewardAnimation)
			{
				return;
			}

			int itemId;
			if (itemIndex == 1)
			{
				itemId = Item1.ItemId;
			}
			else if (itemIndex == 2)
			{
				itemId = Item2.ItemId;
			}
			else if (itemIndex == 3)
			{
				itemId = Item3.ItemId;
			}
			else
			{
				itemId = Item4.ItemId;
			}

			ShowViewModel<BuyItemPanelViewModel>(new BuyItemPanelViewModel.Parameters
			{
				ItemId = itemId,
			});
		}

		ICommand _subscribeCloseCommand;
		public ICommand SubscribeCloseCommand
		{
			get
			{
				return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose));
			}
		}

		MvxSubscriptionToken _onFocusStructureToken;
		MvxSubscriptionToken _onAutoPopUpPanelToken;
		/// <summary>
		/// Either message closes the panel through DoClose; the tokens are kept in fields.
		/// </summary>
		public void DoSubscribeClose()
		{
			_onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
		}

		void OnFocusStructure(FocusStructureMessage message)
		{
			DoClose();
		}

		void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
		{
			DoClose();
		}
    }
}
