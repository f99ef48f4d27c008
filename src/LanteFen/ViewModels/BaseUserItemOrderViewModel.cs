/*
 * Backs a panel for one user item order. Init loads the order, its item and the player's stock of
 * that item from UserModel, then computes whether the order can be completed, whether craft
 * materials are available, and the boosted coin and XP rewards. A weak subscription to
 * UserModel.UserItemQuantityChanged recomputes completion and material state whenever stock
 * changes. The reject, sell and skip commands act on the order, either through UserModel or by
 * publishing a CompleteUserItemOrderMessage. Each then logs the action on the main thread, with
 * "raw" items kept apart from all other item types.
 */
namespace LanteFen.ViewModels
{
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;
    using LanteFen.Messages;
    using LanteFen.Models;
    using LanteFen.Models.DB;
    using LanteFen.Services;
    using System;
    using System.Linq;
    using System.Windows.Input;
    using UnityEngine;

    public abstract class BaseUserItemOrderViewModel : BaseViewModel
    {
        private UserItem _userItem;
        private bool _canComplete;
        private bool _hasCraftMaterial;
        /// <summary>
        /// Set by ShowAlertMessage and released by ConfirmAlertMessage, so it holds the
        /// button-click subscription of the most recently shown alert.
        /// </summary>
        protected MvxSubscriptionToken _onButtonClickedToken;
        private ICommand _itemIconCommand;
        private ICommand _rejectCommand;
        private ICommand _sellCommand;
        private ICommand _skipCommand;

        protected BaseUserItemOrderViewModel()
        {
        }

        public UserItemOrder UserItemOrder { get; set; }

        /// <summary>
        /// CoinReward and XPReward raise no change notification; UpdateRewardsForUI fills them in
        /// during Init.
        /// </summary>
        public int CoinReward { get; set; }

        public int XPReward { get; set; }

        public Item Item { get; set; }

        public UserItem UserItem
        {
            get
            {
                return this._userItem;
            }
            set
            {
                this._userItem = value;
                base.RaisePropertyChanged<UserItem>(() => this.UserItem);
            }
        }

        public bool CanComplete
        {
            get
            {
                return this._canComplete;
            }
            set
            {
                this._canComplete = value;
                base.RaisePropertyChanged<bool>(() => this.CanComplete);
            }
        }

        public bool HasCraftMaterial
        {
            get
            {
                return this._hasCraftMaterial;
            }
            set
            {
                this._hasCraftMaterial = value;
                base.RaisePropertyChanged<bool>(() => this.HasCraftMaterial);
            }
        }

        public virtual void Init(Parameters parameters)
        {
            // Precondition: the id must name an existing order, since UserItemOrder and Item are
            // dereferenced directly below.
            this.UserItemOrder = UserModel.GetUserItemOrder(parameters.UserItemOrderId);
            this.Item = UserModel.GetItem(this.UserItemOrder.ItemId);
            UserItem userItem = UserModel.GetUserItem(this.UserItemOrder.ItemId);
            // When the player holds none of the item, a placeholder with quantity 0 is used so
            // bindings and UpdateCanComplete always see a non-null UserItem.
            if (userItem == null)
            {
                userItem = new UserItem {
                    ItemId = this.Item.ItemId,
                    Quantity = 0
                };
            }
            this.UserItem = userItem;
            // Both updates read UserItemOrder, Item and UserItem, so they must run after those
            // three are assigned.
            this.UpdateCanComplete();
            this.UpdateHasCraftMaterial();
            // The subscription is registered through AddDisposable, which ties its lifetime to
            // this view model.
            base.AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe<UserItemQuantityChangedEventArgs>(new EventHandler<UserItemQuantityChangedEventArgs>(this.OnUserItemQuantityChanged)));
            this.UpdateRewardsForUI();
        }

        /// <summary>
        /// A bonus applies only when the player has a "coin" boost on the item's order structure
        /// and a matching StructureBoost definition exists. The bonus is BoostRating times
        /// BoostMultiplier, added to 1. Example: EarnCoin 100, rating 2 and multiplier 0.25 give
        /// 100 * 1.5 = 150. Math.Round rounds midpoints to even, so 12.5 becomes 12.
        /// </summary>
        public void UpdateCoinMultiplier()
        {
            float boostMultiplier = 0f;
            UserStructureBoost boost = (from x in UserModel.UserStructureBoostList
                where (x.BoostType == "coin") && (x.StructureId == this.Item.ItemOrderStructureId)
                select x).FirstOrDefault<UserStructureBoost>();
            if (boost != null)
            {
                StructureBoost boost2 = (from x in UserModel.StructureBoostList
                    where (x.StructureId == this.Item.ItemOrderStructureId) && (x.StructureBoostType == "coin")
                    select x).FirstOrDefault<StructureBoost>();
                if (boost2 != null)
                {
                    boostMultiplier = boost.BoostRating * boost2.BoostMultiplier;
                }
                else
                {
                    // A player boost without a matching definition logs an error and leaves the
                    // multiplier at 0, so the reward stays unboosted.
                    Debug.LogError("Structure boost error!!!");
                }
            }
            this.CoinReward = (int) Math.Round((double) (((float) this.UserItemOrder.EarnCoin) * (1f + boostMultiplier)));
        }

        /// <summary>
        /// Same lookup and formula as UpdateCoinMultiplier, but it matches "xp" boosts and scales
        /// EarnXp.
        /// </summary>
        public void UpdateXPMultiplier()
        {
            float boostMultiplier = 0f;
            UserStructureBoost boost = (from x in UserModel.UserStructureBoostList
                where (x.BoostType == "xp") && (x.StructureId == this.Item.ItemOrderStructureId)
                select x).FirstOrDefault<UserStructureBoost>();
            if (boost != null)
            {
                StructureBoost boost2 = (from x in UserModel.StructureBoostList
                    where (x.StructureId == this.Item.ItemOrderStructureId) && (x.StructureBoostType == "xp")
                    select x).FirstOrDefault<StructureBoost>();
                if (boost2 != null)
                {
                    boostMultiplier = boost.BoostRating * boost2.BoostMultiplier;
                }
                else
                {
                    Debug.LogError("Structure boost error!!!");
                }
            }
            this.XPReward = (int) Math.Round((double) (((float) this.UserItemOrder.EarnXp) * (1f + boostMultiplier)));
        }

        public void UpdateRewardsForUI()
        {
            this.UpdateCoinMultiplier();
            this.UpdateXPMultiplier();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }

        private void OnFocusStructure(FocusStructureMessage message)
        {
            this.DoClose();
        }

        /// <summary>
        /// This fires on any item quantity change, not only for this order's item. Both updates
        /// re-query UserModel rather than reading the event args.
        /// </summary>
        protected virtual void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
        {
            this.UpdateCanComplete();
            this.UpdateHasCraftMaterial();
        }

        private void UpdateCanComplete()
        {
            // The quantity is copied into the existing UserItem instead of replacing it, so the
            // UserItem setter is not called and no UserItem change is raised. If no stock entry is
            // found, the previous quantity stays.
            UserItem userItem = UserModel.GetUserItem(this.UserItem.ItemId);
            if (userItem != null)
            {
                this.UserItem.Quantity = userItem.Quantity;
            }
            this.CanComplete = UserModel.CanCompleteUserItemOrder(this.UserItemOrder.UserItemOrderId);
        }

        private void UpdateHasCraftMaterial()
        {
            // Only "crafted" items check for craft materials; every other item type reports false.
            if (this.Item.ItemType == "crafted")
            {
                this.HasCraftMaterial = UserModel.HasCraftMaterial(this.UserItemOrder.ItemId);
            }
            else
            {
                this.HasCraftMaterial = false;
            }
        }

        public ICommand ItemIconCommand
        {
            get
            {
                // Each command is created on the first get and cached in its field, so bindings
                // always receive the same instance.
                return this._itemIconCommand ?? (this._itemIconCommand = new MvxCommand(new Action(this.OnItemIconClicked), null));
            }
        }

        private void OnItemIconClicked()
        {
            BuyItemPanelViewModel.Parameters parameters = new BuyItemPanelViewModel.Parameters {
                ItemId = this.Item.ItemId
            };
            base.ShowViewModel<BuyItemPanelViewModel>(parameters, false);
        }

        public ICommand RejectCommand
        {
            get
            {
                return this._rejectCommand ?? (this._rejectCommand = new MvxCommand(new Action(this.DoReject), null));
            }
        }

        protected virtual void DoReject()
        {
            // The order is dropped synchronously, and only the statistics logging is marshalled
            // onto the main thread.
            UserModel.DropUserItemOrder(this.UserItemOrder.UserItemOrderId);
            base.InvokeOnMainThread(delegate {
                // Any item type other than "raw" is logged as a crafted order.
                if (this.Item.ItemType == "raw")
                {
                    base.IStatisticsService.LogActionOnRawOrder(StatisticsService.OrderAction.reject);
                }
                else
                {
                    base.IStatisticsService.LogActionOnCraftedOrder(StatisticsService.OrderAction.reject);
                }
            });
        }

        public ICommand SellCommand
        {
            get
            {
                // The lambda wraps DoSell so it fits MvxCommand's Action; the bool result is
                // discarded.
                return this._sellCommand ?? (this._sellCommand = new MvxCommand(() => this.DoSell(), null));
            }
        }

        /// <summary>
        /// Returns true only when UserModel allows completion. Completion itself is published as a
        /// message with buyWithGem false, so whatever receives that message finishes the order.
        /// </summary>
        protected virtual bool DoSell()
        {
            if (UserModel.CanCompleteUserItemOrder(this.UserItemOrder.UserItemOrderId))
            {
                this.CompleteUserItemOrder(false);
                base.InvokeOnMainThread(delegate {
                    if (this.Item.ItemType == "raw")
                    {
                        base.IStatisticsService.LogActionOnRawOrder(StatisticsService.OrderAction.serve);
                    }
                    else
                    {
                        base.IStatisticsService.LogActionOnCraftedOrder(StatisticsService.OrderAction.serve);
                    }
                });
                return true;
            }
            return false;
        }

        public ICommand SkipCommand
        {
            get
            {
                return this._skipCommand ?? (this._skipCommand = new MvxCommand(new Action(this.DoSkip), null));
            }
        }

        protected virtual void DoSkip()
        {
            // With enough gems, the order is completed as paid with gems. Otherwise the gem
            // purchase panel opens and asks for the shortfall. Example: a skip cost of 10 with 4
            // gems held gives a GemAmount of 6.
            if (UserModel.CanSpendGem(this.Item.ItemOrderSkipGem))
            {
                this.CompleteUserItemOrder(true);
                base.InvokeOnMainThread(delegate {
                    if (this.Item.ItemType == "raw")
                    {
                        base.IStatisticsService.LogActionOnRawOrder(StatisticsService.OrderAction.skip);
                    }
                    else
                    {
                        base.IStatisticsService.LogActionOnCraftedOrder(StatisticsService.OrderAction.skip);
                    }
                });
            }
            else
            {
                IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters {
                    GemAmount = this.Item.ItemOrderSkipGem - UserModel.UserData.UserGem,
                    ItemId = this.Item.ItemId,
                    ActionType = "restock_guest",
                    SelectedProductType = "gem",
                    UpdateUIProcess = false
                };
                base.ShowViewModel<IapProductPanelViewModel>(parameters, false);
            }
        }

        protected virtual void CompleteUserItemOrder(bool buyWithGem)
        {
            // This view model changes no state itself; completion is left to subscribers of
            // CompleteUserItemOrderMessage.
            CompleteUserItemOrderMessage message = new CompleteUserItemOrderMessage(this) {
                UserItemOrderId = this.UserItemOrder.UserItemOrderId,
                BuyWithGem = buyWithGem
            };
            base.Publish(message);
        }

        protected void ShowAlertMessage(AlertViewModel.Parameters parameters)
        {
            // The subscription is made before the alert is shown so its click is caught. The first
            // ButtonClickMessage unsubscribes, whichever button sent it.
            this._onButtonClickedToken = base.Subscribe<ButtonClickMessage>(new Action<ButtonClickMessage>(this.ConfirmAlertMessage), null);
            base.ShowViewModel<AlertViewModel>(parameters, false);
        }

        protected void ConfirmAlertMessage(ButtonClickMessage message)
        {
            base.Unsubscribe(this._onButtonClickedToken);
        }

        /// <summary>
        /// Always reports true, whatever base.DoClose does.
        /// </summary>
        protected override bool DoClose()
        {
            base.DoClose();
            return true;
        }

        /// <summary>
        /// Navigation parameters for Init; UserItemOrderId selects the order to load.
        /// </summary>
        public class Parameters : BaseViewModel.BaseViewModelParameters
        {
            public int UserItemOrderId { get; set; }

            public bool CloseOnStructureHint { get; set; }
        }
    }
}
