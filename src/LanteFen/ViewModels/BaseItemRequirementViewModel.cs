/*
 * Base view model for one required item. It tracks whether the player holds enough of the item,
 * how many gems would cover the shortfall, and whether the gem button is offered. Init loads the
 * item and the player's copy, recomputes these values, and subscribes to UserModel quantity
 * changes filtered to this item. The buy command spends gems on the missing amount, or, when gems
 * are short, opens the in-app purchase panel for the difference.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using UnityEngine;

namespace LanteFen.ViewModels
{
    public abstract class BaseItemRequirementViewModel : BaseViewModel
    {
        private UserItem _userItem;
        private bool _hasEnoughItem;
        public bool _canUnlock;
        private int _requireGem;
        private bool _showGemButton;
        private ICommand _itemButtonCommand;
        private ICommand _buyCommand;

        protected BaseItemRequirementViewModel()
        {
        }

        public Item Item { get; set; }

        public UserItem UserItem
        {
            get { return _userItem; }
            set { _userItem = value; RaisePropertyChanged(() => UserItem); }
        }

        public bool HasEnoughItem
        {
            get { return _hasEnoughItem; }
            set { _hasEnoughItem = value; RaisePropertyChanged(() => HasEnoughItem); }
        }

        public int RequireLevel { get; set; }

        public int RequireQuantity { get; set; }

        public bool CanUnlock
        {
            get { return _canUnlock; }
            set { _canUnlock = value; RaisePropertyChanged(() => CanUnlock); }
        }

        public int RequireGem
        {
            get { return _requireGem; }
            set { _requireGem = value; RaisePropertyChanged(() => RequireGem); }
        }

        public bool ShowGemButton
        {
            get { return _showGemButton; }
            set { _showGemButton = value; RaisePropertyChanged(() => ShowGemButton); }
        }

        public virtual void Init(BaseItemRequirementViewModel.Parameters parameters)
        {
            Item = UserModel.GetItem(parameters.ItemId);
            // A player who owns none of the item gets a placeholder with quantity 0.
            UserItem = UserModel.GetUserItem(Item.ItemId) ?? new UserItem() { ItemId = Item.ItemId, Quantity = 0 };
            // CanUnlock is only stored from the parameters here; nothing in this class derives it.
            CanUnlock = parameters.CanUnlock;
            RequireQuantity = parameters.RequireQuantity;
            RequireLevel = parameters.RequireLevel;

            UpdateUserItem();

            // The weak subscription token is kept through AddDisposable, so quantity updates keep
            // arriving while the view model lives.
            AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe(UpdateUserItem));
        }

        private void UpdateUserItem(object sender, UserItemQuantityChangedEventArgs e)
        {
            if (Item.ItemId != e.ItemId)
                return;

            UpdateUserItem();
        }

        protected virtual void UpdateUserItem()
        {
            var userItem = UserModel.GetUserItem(UserItem.ItemId);
            if (userItem != null)
                UserItem.Quantity = userItem.Quantity;

            // Any quantity at or above RequireQuantity counts as enough.
            HasEnoughItem = UserItem.Quantity >= RequireQuantity;

            // Gems cover only the shortfall. With BuyGem 5, RequireQuantity 4 and 1 held, the cost
            // is 5 × 3 = 15. Once enough is held, the result is zero or negative.
            RequireGem = Item.BuyGem * (RequireQuantity - UserItem.Quantity);
            // The gem button appears only while items are missing and the player's level has
            // reached RequireLevel.
            ShowGemButton = !HasEnoughItem && UserModel.UserData.UserLevel >= RequireLevel;
        }

        public class Parameters
        {
		    public int ItemId { get; set; }
			public int RequireQuantity { get; set; }
            public int RequireLevel { get; set; }
            public bool CanUnlock { get; set; }
        }


        public ICommand ItemButtonCommand
        {
            get
            {
                // Created once and cached. The GameObject command parameter is passed through to
                // DoItemClick.
                return _itemButtonCommand ?? (_itemButtonCommand = new MvxCommand<GameObject>(DoItemClick));
            }
        }

        protected virtual void DoItemClick(GameObject at)
        {
            // The statistics call is posted to the main thread before the buy panel for this item
            // is requested.
            InvokeOnMainThread(() => IStatisticsService.LogItemIconClicked(Item.ItemName));
            ShowViewModel<BuyItemPanelViewModel>(new BuyItemPanelViewModel.Parameters
            {
                ItemId = Item.ItemId
            });
        }

        public ICommand BuyCommand
        {
            get
            {
                return _buyCommand ?? (_buyCommand = new MvxCommand<GameObject>(DoBuy));
            }
        }

        protected virtual void DoBuy(GameObject at)
        {
            // Both values come from the current quantity. For example, 4 required and 1 held gives
            // quantityChange 3 and, at 5 gems each, requiredGem 15.
            var quantityChange = (RequireQuantity - UserItem.Quantity);
            var requiredGem = Item.BuyGem * (RequireQuantity - UserItem.Quantity);
            if (UserModel.CanSpendGem(requiredGem))
            {
                // Logging is queued on the main thread, while the purchase below runs straight
                // away. The lambda reads the captured requiredGem and quantityChange.
                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.buyFromCell, 
                                                 requiredGem, 
                                                 string.Empty, 
                                                 0, 
                                                 Item.ItemSpriteName, 
                                                 string.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0,
                                                            "buy_" + quantityChange.ToString() +
                                                            "_" + Item.ItemSpriteName + "_from_cell", requiredGem, string.Empty);
                });
                UserModel.BuyItemWithGem(Item.ItemId, quantityChange);
            }
            else
            {
                ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
                {
                    GemAmount = requiredGem - UserModel.UserData.UserGem,
                    ActionType = "buy_all_item",
                    SelectedProductType = "gem",
                    UpdateUIProcess = false
                });
            }
        }
    }
}
