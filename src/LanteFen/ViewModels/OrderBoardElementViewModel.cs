/*
 * Presents one slot of an order board: it loads the order at the index given to Init, keeps that
 * order and a sell-allowed flag in sync with the user model, and turns taps into model calls. Init
 * must run after construction, since the order-based getters and every handler read
 * UserBoardOrder. Model events for generated, removed and changed orders, and for item quantity
 * changes, are subscribed weakly and filtered to this slot's index or items. Selecting starts the
 * order's countdown and tells the parent panel. Collecting records income, raises coin and XP
 * effect requests whose callbacks grant the rewards, then sells the order and clears the animation
 * flag.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using System;
using System.Linq;
using System.Windows.Input;
using UnityEngine;

namespace LanteFen.ViewModels
{

    /// <summary>
    /// オーダーボード要素ビューモデル
    /// </summary>
    public class OrderBoardElementViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// 親ビューモデル.
        /// </summary>
        private OrderBoardPanelViewModel _parent;

        /// <summary>
        /// オーダー情報.
        /// </summary>
        private UserBoardOrder _userBoardOrder;

        /// <summary>
        /// 選択されてるか.
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// 売却可.
        /// </summary>
        private bool _canSell;

        /// <summary>
        /// 報酬アニメーションを表示中ですか.
        /// </summary>
        private bool _showRewardAnimation;

        /// <summary>
        /// XP獲得インタラクションリクエスト.
        /// </summary>
        private InteractionRequest<CollectEffect<int>> _displayCollectXpRequest;

        /// <summary>
        /// コイン獲得インタラクションリクエスト.
        /// </summary>
        private InteractionRequest<CollectEffect<int>> _displayCollectCoinRequest;

        /// <summary>
        ///オーダー選択コマンド. 
        /// </summary>
        private ICommand _selectOrderCommand;

        /// <summary>
        /// 報酬獲得コマンド. 
        /// </summary>
        private ICommand _rewardCommand;
        #endregion

        #region プロパティ

        /// <summary>
        /// オーダー情報.
        /// </summary>
        public UserBoardOrder UserBoardOrder
        {
            get { return _userBoardOrder; }
            set
            {
                // Like every setter here, this assigns and then raises the change notification
                // without comparing values, so bound views are notified on each refresh from the
                // model even when nothing changed.
                _userBoardOrder = value;
                RaisePropertyChanged(() => this.UserBoardOrder);
            }
        }

        /// <summary>
        /// 選択されてるか.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        
        /// <summary>
        /// 設置依頼か.
        /// </summary>
        public bool IsTimeLimitOrder { get { return UserBoardOrder.NonRejectable; } }

        /// <summary>
        /// カウントダウン開始されてるか.
        /// </summary>
        public bool IsCountdownStarted { get { return UserBoardOrder.StartCountdown; } }

        /// <summary>
        /// 売却可.
        /// </summary>
        public bool CanSell
        {
            get { return _canSell; }
            set
            {
                _canSell = value;
                RaisePropertyChanged(() => CanSell);
            }
        }

        /// <summary>
        /// 報酬アニメーションを表示中ですか.
        /// </summary>
        public bool ShowRewardAnimation
        {
            get { return _showRewardAnimation; }
            set
            {
                _showRewardAnimation = value;
                RaisePropertyChanged(() => ShowRewardAnimation);
            }
        }

        /// <summary>
        /// XP獲得インタラクションリクエスト.
        /// </summary>
        public InteractionRequest<CollectEffect<int>> DisplayCollectXpRequest
        {
            // Created on first read and then cached, so the view binds to one request object for
            // the life of this view model, and DoReward raises through that same instance.
            get { return _displayCollectXpRequest ?? (_displayCollectXpRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        /// <summary>
        /// コイン獲得インタラクションリクエスト.
        /// </summary>
        public InteractionRequest<CollectEffect<int>> DisplayCollectCoinRequest
        {
            get { return _displayCollectCoinRequest ?? (_displayCollectCoinRequest = new InteractionRequest<CollectEffect<int>>()); }
        }

        #endregion
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="parent">親ビューモデル.</param>
        public OrderBoardElementViewModel(OrderBoardPanelViewModel parent)
        {
            // The parent panel is kept so that a selection can be reported back to it by index.
            _parent = parent;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="parameters">パラメータ.</param>
        public void Init(Parameters parameters)
        {
            // Parameters.Index picks the slot; the order is read first because CanSell is then
            // queried with the order's own Index.
            UserBoardOrder = UserModel.GetUserBoardOrder(parameters.Index);
            CanSell = UserModel.CanSellUserBoardOrder(UserBoardOrder.Index);
            // Each returned subscription token is handed to AddDisposable rather than dropped,
            // because a weak subscription's token has to stay referenced for its handler to keep
            // firing.
            AddDisposable(UserModel.UserBoardOrderGenerated.WeakSubscribe<UserBoardOrderGeneratedEventArgs>(OnUserBoardOrderGenerated));
            AddDisposable(UserModel.UserBoardOrderRemoved.WeakSubscribe<UserBoardOrderRemovedEventArgs>(OnUserBoardOrderRemoved));
            AddDisposable(UserModel.UserBoardOrderRechanged.WeakSubscribe<UserBoardOrderRechangedEventArgs>(OnUserBoardOrderRechanged));
            AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe<UserItemQuantityChangedEventArgs>(UpdateCanSell));
        }

        /// <summary>
        /// オーダー設置イベント.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">引数.</param>
        private void OnUserBoardOrderGenerated(object sender, UserBoardOrderGeneratedEventArgs e)
        {
            // Every board element receives the same model events, so each one compares the event
            // index with its own and ignores other slots.
            if (e.Index == UserBoardOrder.Index)
            {
                // The order is re-read from the model by this slot's index rather than taken from
                // the event, and CanSell is then recomputed for the new order.
                this.UserBoardOrder = UserModel.GetUserBoardOrder(this.UserBoardOrder.Index);
                this.CanSell = UserModel.CanSellUserBoardOrder(this.UserBoardOrder.Index);
            }
        }
        /// <summary>
        /// オーダー削除イベント.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">引数.</param>
        private void OnUserBoardOrderRemoved(object sender, UserBoardOrderRemovedEventArgs e)
        {
            if (e.Index == UserBoardOrder.Index)
            {
                this.UserBoardOrder = UserModel.GetUserBoardOrder(this.UserBoardOrder.Index);
                // CanSell is forced to false here instead of asking the model, since this slot's
                // order has just been removed.
                this.CanSell = false;
            }
        }
        /// <summary>
        /// オーダー変更イベント.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">引数.</param>
        private void OnUserBoardOrderRechanged(object sender, UserBoardOrderRechangedEventArgs e)
        {
            if (e.Index == UserBoardOrder.Index)
            {
                // This is the same refresh as for a generated order: re-read the slot, then
                // re-check whether it can be sold.
                this.UserBoardOrder = UserModel.GetUserBoardOrder(this.UserBoardOrder.Index);
                this.CanSell = UserModel.CanSellUserBoardOrder(this.UserBoardOrder.Index);
            }
        }

        /// <summary>
        /// 売却可チェック.
        /// </summary>
        /// <param name="sender">送信元.</param>
        /// <param name="e">引数.</param>
        private void UpdateCanSell(object sender, UserItemQuantityChangedEventArgs e)
        {
            // Only a quantity change to one of the order's four item slots can change sellability.
            // For example, a change to item 42 re-checks only the elements whose Item1Id to
            // Item4Id include 42, and every other element skips the model call.
            if (e.ItemId == this.UserBoardOrder.Item1Id || e.ItemId == this.UserBoardOrder.Item2Id || e.ItemId == this.UserBoardOrder.Item3Id || e.ItemId == this.UserBoardOrder.Item4Id)
            {
                this.CanSell = UserModel.CanSellUserBoardOrder(this.UserBoardOrder.Index);
            }
        }

        #endregion
        #region オーダーを選択

        /// <summary>
        ///オーダー選択コマンド. 
        /// </summary>
        public ICommand SelectOrderCommand
        {
            // The command is built once and cached, so the binding keeps the same instance.
            get { return _selectOrderCommand ?? (_selectOrderCommand = new MvxCommand(this.DoSelectOrder)); }
        }

        /// <summary>
        ///オーダー選択処理. 
        /// </summary>
        private void DoSelectOrder()
        {
            // 効果音再生.
            IMvxSound.Play("TapBoardOrder");
            // The model is asked to start this order's countdown before the parent panel is told
            // which index was selected.
            UserModel.UserBoardOrderStartCountDown(UserBoardOrder.Index);
            _parent.SelectBoardOrder(this.UserBoardOrder.Index);
        }

        #endregion
        #region 報酬獲得

        /// <summary>
        /// フラグで報酬獲得アニメーション実行.
        /// </summary>
        public void DisplayRewardAnimation()
        {
            // While the animation is already showing, the guard stops repeated calls from raising
            // the change notification again.
            if (!ShowRewardAnimation)
            {
                ShowRewardAnimation = true;
            }
        }
        /// <summary>
        ///報酬獲得コマンド. 
        /// </summary>
        public ICommand RewardCommand
        {
            // This command is cached in the same way as SelectOrderCommand.
            get { return _rewardCommand ?? (_rewardCommand = new MvxCommand(this.DoReward)); }
        }

        /// <summary>
        ///報酬獲得処理. 
        /// </summary>
        private void DoReward()
        {

            // ユーザーデータを更新
            if (this.UserBoardOrder.NonRejectable)
            {
                // NonRejectable orders record income under the time-limited category, and all
                // others under the order-board sale category. For example, a NonRejectable order
                // with EarnCoin 120 records ("coin", "time_limited_order", 120).
                UserModel.UpdateUserIncomeRecord("coin", "time_limited_order", this.UserBoardOrder.EarnCoin);
            }
            else
            {
                UserModel.UpdateUserIncomeRecord("coin", "order_board_sell_item", this.UserBoardOrder.EarnCoin);
            }
            // The coin grant is not made here. EarnCoin is passed as OnAfterEffect, so it runs
            // only when whatever handles the request invokes it. Value is copied from the order
            // now, before the sale below.
            RaiseRequest(DisplayCollectCoinRequest, new CollectEffect<int>() { Value = this.UserBoardOrder.EarnCoin, OnAfterEffect = this.EarnCoin });

            // ユーザーデータを更新
            if (this.UserBoardOrder.NonRejectable)
            {
                // XP income is recorded using the same category choice as the coin income above.
                UserModel.UpdateUserIncomeRecord("xp", "time_limited_order", this.UserBoardOrder.EarnXp);
            }
            else
            {
                UserModel.UpdateUserIncomeRecord("xp", "order_board_sell_item", this.UserBoardOrder.EarnXp);
            }
            // XP follows the coin pattern, with EarnXp passed as the deferred grant and Value
            // copied from the order before the sale.
            this.RaiseRequest(DisplayCollectXpRequest, new CollectEffect<int>() { Value = this.UserBoardOrder.EarnXp, OnAfterEffect = this.EarnXp });

            // 売却.
            UserModel.SellUserBoardOrder(UserBoardOrder.Index);
            // Both effect values were read from the order before the sale above. The flag is then
            // cleared, so a later DisplayRewardAnimation call sets it again and raises a fresh
            // notification.
            ShowRewardAnimation = false;
        }

        /// <summary>
        /// コインの獲得.
        /// </summary>
        /// <param name="earnCoin">獲得量.</param>
        private void EarnCoin(int earnCoin)
        {
            // 獲得
            UserModel.EarnCoin(earnCoin, "OrderBoard", string.Empty);
        }

        /// <summary>
        /// XPの獲得.
        /// </summary>
        /// <param name="earnXp">獲得量.</param>
        private void EarnXp(int earnXp)
        {
            // 獲得
            UserModel.EarnXp(earnXp);
        }
        #endregion

        /// <summary>
        /// パラメータ.
        /// </summary>
        public class Parameters
        {
            /// <summary>
            /// インデックス.
            /// </summary>
            public int Index { get; set; }
        }
    }

}
