/*
 * Backs one slot of the market panel. Init loads the user's slot and its MarketSlot definition by
 * id, then keeps Item and ShowMarketSlot current through weak subscriptions to the slot's ItemId
 * and to UserModel's slot-updated and slot-collected events. Three commands act on the slot. Buy
 * either purchases it or opens a gem purchase panel. Sell closes the parent panel and opens the
 * sell panel. Collect logs statistics and then asks UserModel to collect. When a collect event
 * arrives, income is recorded at once, but coins and XP are only credited through each effect's
 * OnAfterEffect callback, after the view has played the matching interaction request.
 */
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using UnityEngine;


namespace LanteFen.ViewModels
{
    public class UserMarketSlotViewModel : BaseViewModel
    {
        private Item _item;
        private bool _showMarketSlot;
        private MarketPanelViewModel _parent;
        private MvxSubscriptionToken _onButtonClickedToken;
        private InteractionRequest<CollectEffect<int>> _displayCollectXpRequest;
        private InteractionRequest<CollectEffect<int>> _displayCollectCoinRequest;

        /// <summary>
        /// The parent panel is kept so that selling can close it before the sell panel opens.
        /// </summary>
        public UserMarketSlotViewModel(MarketPanelViewModel parent)
        {
            _parent = parent;
        }

        public UserMarketSlot UserMarketSlot { get; set; }
        public MarketSlot MarketSlot { get; set; }
        public Item Item
        {
            get { return _item; }
            set { _item = value;  this.RaisePropertyChanged(() => Item); }
        }

        public bool ShowMarketSlot
        {
            get { return _showMarketSlot; }
            set { _showMarketSlot = value; this.RaisePropertyChanged(() => ShowMarketSlot); }
        }

        public InteractionRequest<CollectEffect<int>> DisplayCollectXpRequest
        {
            get
            {
                // The request is created lazily on first read, so the view binds to one instance
                // for the life of this view model.
                return _displayCollectXpRequest ?? (_displayCollectXpRequest = new InteractionRequest<CollectEffect<int>>());
            }
        }

        public InteractionRequest<CollectEffect<int>> DisplayCollectCoinRequest
        {
            get
            {
                return _displayCollectCoinRequest ?? (_displayCollectCoinRequest = new InteractionRequest<CollectEffect<int>>());
            }
        }

        /// <summary>
        /// Init must run before any command or handler. It reads StructureId and Slot from the
        /// loaded slot straight away, so parameters.UserMarketSlotId must name an existing slot.
        /// The initial Item and visibility are computed here before the subscriptions start.
        /// </summary>
        public void Init(Parameters parameters)
        {
            UserMarketSlot = UserModel.GetUserMarketSlot(parameters.UserMarketSlotId);
            MarketSlot = UserModel.GetMarketSlot(UserMarketSlot.StructureId, UserMarketSlot.Slot);
            UpdateItemInformation();
            OnUserMarketSlotUpdated();
            AddDisposable(UserMarketSlot.WeakSubscribe(() => UserMarketSlot.ItemId, UpdateItemInformation));
            AddDisposable(UserModel.UserMarketSlotUpdated.WeakSubscribe(OnUserMarketSlotUpdated));
            AddDisposable(UserModel.UserMarketSlotCollected.WeakSubscribe(OnUserMarketSlotCollected));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            base.Dispose(disposing);
        }

        #region BuySlotCommand
        ICommand _buySlotCommand;
        public ICommand BuySlotCommand
        {
            get
            {
                return _buySlotCommand ?? (_buySlotCommand = new MvxCommand(DoBuySlot));
            }
        }

        void DoBuySlot()
        {
            // When the slot cannot be bought, the IAP panel opens with the gem shortfall as its
            // amount. For example, BuyGem 50 with 30 gems owned gives GemAmount 20.
            if (UserModel.CanBuyUserMarketSlot(UserMarketSlot.UserMarketSlotId))
            {
                UnityEngine.Debug.Log("Do buy market slot!!");
                UserModel.BuyUserMarketSlot(UserMarketSlot.UserMarketSlotId);
            }
            else
            {
                var panelParameters = new IapProductPanelViewModel.Parameters();
                panelParameters.GemAmount = MarketSlot.BuyGem - UserModel.UserData.UserGem;
                panelParameters.ActionType = "buy_slot";
                panelParameters.SelectedProductType = "gem";
                panelParameters.UpdateUIProcess = false;
                ShowViewModel<IapProductPanelViewModel>(panelParameters, false);
            }
        }
        #endregion

        #region SellItemCommand
        ICommand _sellItemCommand;
        public ICommand SellItemCommand
        {
            get
            {
                return _sellItemCommand ?? (_sellItemCommand = new MvxCommand(DoSellItem));
            }
        }

        void DoSellItem()
        {
            // The market panel is closed first, so the sell panel does not open on top of it.
            _parent.ChildDoClose();
            var panelParameters = new MarketSellItemPanelViewModel.Parameters();
            panelParameters.UserMarketSlotId = UserMarketSlot.UserMarketSlotId;
            panelParameters.UpdateUIProcess = true;
            ShowViewModel<MarketSellItemPanelViewModel>(panelParameters, true);
        }
        #endregion

        #region CollectCommand
        ICommand _collectCommand;
        public ICommand CollectCommand
        {
            get
            {
                return _collectCommand ?? (_collectCommand = new MvxCommand(DoCollect));
            }
        }
        void DoCollect()
        {
            Debug.Log("Do Collect");

			// A fresh copy is read by id, and the log runs before CollectUserMarketSlot, so it
			// records the item and CollectCoin as they were before collection. Only slots whose
			// status is "collectable" are logged, but the collect call is made in every case.
			var userMarketSlot2 = UserModel.GetUserMarketSlot (UserMarketSlot.UserMarketSlotId);
			
			if (userMarketSlot2 != null && userMarketSlot2.Status == "collectable") 
			{
				IStatisticsService.LogMarketAction(userMarketSlot2.ItemId,UserModel.GetItem(userMarketSlot2.ItemId).ItemName,  userMarketSlot2.CollectCoin, StatisticsService.MarketAction.Collect);
			}

            UserModel.CollectUserMarketSlot(UserMarketSlot.UserMarketSlotId);
        }
        #endregion

        private void UpdateItemInformation(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateItemInformation();
        }

        private void UpdateItemInformation()
        {
            // An ItemId of zero or less means the slot is empty, so Item is cleared.
            if (UserMarketSlot.ItemId > 0)
            {
                Item = UserModel.GetItem(UserMarketSlot.ItemId);
            }
            else
            {
                Item = null;
            }
        }

        private void OnUserMarketSlotUpdated(object sender, UserMarketSlotUpdatedEventArgs e)
        {
            // Events from other market structures are ignored. For any slot in the same structure,
            // visibility is still re-evaluated, because it depends on the status of the previous
            // slot.
            if (e.StructureId != UserMarketSlot.StructureId)
                return;
            if (e.UserMarketSlotId == UserMarketSlot.UserMarketSlotId)
            {
                // The stored slot is replaced with the copy UserModel now returns for this id.
                UserMarketSlot = UserModel.GetUserMarketSlot(UserMarketSlot.UserMarketSlotId);
            }
            OnUserMarketSlotUpdated();
        }

        private void OnUserMarketSlotUpdated()
        {
            // A locked slot is hidden only when the slot before it (Slot - 1) is also locked. So
            // the first locked slot stays visible to offer a purchase and the ones after it are
            // hidden. For example, with slot 1 unlocked and slots 2 and 3 locked, slot 2 shows and
            // slot 3 does not. A locked slot with no previous slot is shown.
            if (UserMarketSlot.Status == "locked")
            {
                var previousUserMarketSlot = UserModel.GetUserMarketSlot(UserMarketSlot.StructureId, UserMarketSlot.Slot - 1);
                if (previousUserMarketSlot != null && previousUserMarketSlot.Status == "locked")
                {
                    ShowMarketSlot = false;
                    return;
                }
            }
            ShowMarketSlot = true;
        }

        private void OnUserMarketSlotCollected(object sender, UserMarketSlotCollectedEventArgs e)
        {
            if (e.UserMarketSlotId != UserMarketSlot.UserMarketSlotId)
                return;
            // Each reward is handled only when it is positive. The income record is written right
            // away, while the balance changes only when the effect's OnAfterEffect calls EarnCoin
            // or EarnXp.
            if (e.EarnCoin > 0)
            {
                UserModel.UpdateUserIncomeRecord("coin", "market_sell_item", e.EarnCoin);
                this.RaiseRequest(this.DisplayCollectCoinRequest, new CollectEffect<int>() { Value = e.EarnCoin, OnAfterEffect = EarnCoin });
            }
            if (e.EarnXp > 0)
            {
                UserModel.UpdateUserIncomeRecord("xp", "market_sell_item", e.EarnXp);
                this.RaiseRequest(this.DisplayCollectXpRequest, new CollectEffect<int>() { Value = e.EarnXp, OnAfterEffect = EarnXp });
            }
        }

        private void EarnCoin(int earnCoin)
        {
            // Coins are credited with "MarketSlot" as the source and an empty extra value.
            UserModel.EarnCoin(earnCoin, "MarketSlot", string.Empty);
        }

        private void EarnXp(int earnXp)
        {
            UserModel.EarnXp(earnXp);
        }

        /// <summary>
        /// Carries the id that Init uses to load the user's market slot.
        /// </summary>
        public class Parameters
        {
            public int UserMarketSlotId { get; set; }
        }
    }
}
