/*
 * Base view model for an item icon that opens the buy panel when clicked and shows a tick once the
 * player holds the required quantity. Init loads the item and the player's copy, then keeps the
 * quantity current by filtering UserModel quantity-change events to this item.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;
using System.Windows.Input;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
    public abstract class BaseItemElementViewModel : BaseViewModel
	{
		private UserItem _userItem;
		private bool _showTickIcon;
		private ICommand _clickCommand;

		protected BaseItemElementViewModel ()
		{
		}

		public Item Item { get; set; }
		public UserItem UserItem {
			get { return _userItem; }
			set { _userItem = value; RaisePropertyChanged(() => UserItem); }
		}
		public bool ShowTickIcon {
			get { return _showTickIcon; }
			set { _showTickIcon = value; RaisePropertyChanged(() => ShowTickIcon); }
		}
		public int RequireQuantity { get; set; }
        public bool IsLocked { get; set; }
        public bool BubbleLeft { get; set; }
		public ICommand ClickCommand {
			get {
				return _clickCommand ?? (_clickCommand = 
				new MvxCommand(DoClick));
			}
		}

		protected virtual void DoClick ()
		{
            // Clicks do nothing while the factory-crafting tutorial has started.
            if (UserModel.IsUserTutorialStarted(TutorialId.FactoryCrafting))
            {
                return;
            }
            InvokeOnMainThread(() => IStatisticsService.LogItemIconClicked(Item.ItemName));
			ShowViewModel<BuyItemPanelViewModel>(new BuyItemPanelViewModel.Parameters {
				ItemId = Item.ItemId
			});
		}

        public virtual void Init (BaseItemElementViewModel.Parameters parameters)
        {
			Item = UserModel.GetItem (parameters.ItemId);
			// A player who owns none of the item gets a placeholder with quantity 0, so later code
			// reads UserItem without a null check.
			UserItem = UserModel.GetUserItem (Item.ItemId) ?? new UserItem (){ItemId = Item.ItemId, Quantity = 0};
			RequireQuantity = parameters.RequireQuantity;

			IsLocked = parameters.IsLocked;
            BubbleLeft = parameters.BubbleLeft;

			UpdateUserItem ();

			// The weak subscription token is handed to AddDisposable so that it stays referenced
			// for the view model's lifetime.
			AddDisposable (UserModel.UserItemQuantityChanged.WeakSubscribe (UpdateUserItem));
		}

		private void UpdateUserItem (object sender, UserItemQuantityChangedEventArgs e)
		{
			if (Item.ItemId != e.ItemId)
				return;

			UpdateUserItem ();
		}
		
		protected virtual void UpdateUserItem ()
		{
			// Copies the stored quantity into the existing UserItem object instead of replacing
			// it. If nothing is stored, the previous quantity stays.
			var userItem = UserModel.GetUserItem (UserItem.ItemId);
			if (userItem != null)
				UserItem.Quantity = userItem.Quantity;

			// With RequireQuantity 3, a quantity of 3 or more shows the tick. A RequireQuantity of
			// 0 or less never shows it.
			ShowTickIcon = UserItem.Quantity >= RequireQuantity && RequireQuantity > 0;
		}

		public class Parameters
		{
		    public int ItemId { get; set; }

			public int RequireQuantity { get; set; }

			public bool IsLocked { get; set; }

            public bool BubbleLeft { get; set; }
		}
	}
}
