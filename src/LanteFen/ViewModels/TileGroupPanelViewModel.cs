/*
 * Runs the panel that unlocks one tile group. It works out whether the unlock button is enabled
 * and which message to show, then unlocks the group directly, or first buys the missing items with
 * gems, or opens the IAP panel when coins or gems fall short. Init loads the group and builds the
 * requirement list, and DoUnlockTile checks eligibility again when the button is tapped. The item
 * branch shows an alert and passes control to ConfirmGemBuyItem through a ButtonClickMessage
 * subscription, and the two share _requireGem and _onButtonClickedToken. Each successful unlock
 * ends in DoClose, which drops the close subscriptions and publishes follow-up messages.
 */
#define EVDAFEN_DEBUG_TRACE
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class TileGroupPanelViewModel : BaseViewModel
    {
        #region properties

        /// <summary>
        /// Init reads TileGroupId to choose the group and UpdateUIProcess to decide whether to
        /// subscribe the close messages.
        /// </summary>
        public class Parameters : BaseViewModelParameters
        {
            public int TileGroupId { get; set; }
        }

        private bool _canUnlock;
        private String _unlockMessage;

        /// <summary>
        /// Set by UpdateUnlockMessage. The equality check means setting the same value again raises
        /// no change notification.
        /// </summary>
        public bool CanUnlock
        {
            get { return _canUnlock; }
            set
            {
                if (_canUnlock == value) return;
                _canUnlock = value;
                RaisePropertyChanged(() => CanUnlock);
            }
        }

        public String UnlockMessage
        {
            get { return _unlockMessage; }
            set
            {
                if (_unlockMessage == value) return;
                _unlockMessage = value;
                RaisePropertyChanged(() => UnlockMessage);
            }
        }

        private ObservableCollection<ItemRequirementViewModel> _itemList;

        /// <summary>
        /// Unlike the other properties, this setter raises a change notification on every
        /// assignment, even for the same instance.
        /// </summary>
        public ObservableCollection<ItemRequirementViewModel> ItemList
        {
            get { return _itemList; }
            set
            {
                _itemList = value;
                RaisePropertyChanged(() => ItemList);
            }
        }

        /// <summary>
        /// Loaded in Init. Every later method reads TileGroupId, UnlockLevel or BuyCoin from it, so
        /// Init must run before any command fires.
        /// </summary>
        public TileGroup TileGroup { get; set; }

        #endregion

        #region init

        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
            {
                SubscribeClosePanelMessage();
            }

            // This must come before UpdateUnlockMessage and CreateViewModel, because both read
            // TileGroup.
            TileGroup = UserModel.GetTileGroup(parameters.TileGroupId);

            // This local hides the CanUnlock property. It holds the value UpdateUnlockMessage just
            // assigned, which each requirement row then receives.
            bool CanUnlock = UpdateUnlockMessage();

            ItemList = new ObservableCollection<ItemRequirementViewModel>(UserModel.GetTileGroupItemRequirementByTileGroupId(parameters.TileGroupId)
                .Select(x => CreateViewModel(x, CanUnlock)));
        }

        /// <summary>
        /// The reason is tested as bit flags, and the first matching branch wins, in this order:
        /// NotAvailable, QuestRequirement, NoAdjacentTileGroup, NotEnoughLevel, ItemRequirement,
        /// NotEnoughCoin. For example, NotEnoughLevel together with NotEnoughCoin gives the
        /// highlighted level message and false. If no flag matches, CanUnlock keeps the false from
        /// the call and UnlockMessage keeps its old text.
        /// </summary>
        private bool UpdateUnlockMessage()
        {
            CannotUnlockTileReason unlockTileReason;
            CanUnlock = UserModel.CanUnlockUserTileGroup(TileGroup.TileGroupId, out unlockTileReason);

            if (CanUnlock)
            {
                UnlockMessage = "[000000]Need level " + TileGroup.UnlockLevel + " to unlock[-]";
                CanUnlock = true;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.NotAvailable) != 0)
            {
                UnlockMessage = "[000000]Can't unlock this land yet[-]";
                CanUnlock = false;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.QuestRequirement) != 0)
            {
                UnlockMessage = "[000000]Locked by quest[-]";
                CanUnlock = false;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.NoAdjacentTileGroup) != 0)
            {
                UnlockMessage = "[000000]Unlock a land nearby first[-]";
                CanUnlock = false;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.NotEnoughLevel) != 0)
            {
                // Only this message highlights the level number, because the level is the blocker
                // here.
                UnlockMessage = "[000000]Need level [FF0000]" + TileGroup.UnlockLevel + "[-] to unlock[-]";
                CanUnlock = false;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.ItemRequirement) != 0)
            {
                // Missing items still leave the button enabled, so a tap reaches the gem-purchase
                // path in DoUnlockTile.
                UnlockMessage = "[000000]Need level " + TileGroup.UnlockLevel + " to unlock[-]";
                CanUnlock = true;
            }
            else if ((unlockTileReason & CannotUnlockTileReason.NotEnoughCoin) != 0)
            {
                // A coin shortfall also leaves the button enabled, so a tap reaches the coin IAP
                // panel.
                UnlockMessage = "[000000]Need level " + TileGroup.UnlockLevel + " to unlock[-]";
                CanUnlock = true;
            }

            return CanUnlock;
        }

        #endregion

        #region button actions

        /// <summary>
        /// These are set only by DoSubscribeClose and cleared in DoClose; a null token means that
        /// subscription is not active.
        /// </summary>
        MvxSubscriptionToken _onFocusStructureToken;
        MvxSubscriptionToken _onAutoPopUpPanelToken;

        ICommand _subscribeCloseCommand;
        public ICommand SubscribeCloseCommand
        {
            get
            {
                return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose));
            }
        }

        /// <summary>
        /// After this runs, focusing a structure or an automatic pop-up panel closes this panel
        /// through DoClose.
        /// </summary>
        public void DoSubscribeClose()
        {
            _onFocusStructureToken = Subscribe<FocusStructureMessage>(OnFocusStructure);
            _onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each row gets the group's unlock level and the shared unlock flag, so all rows show the
        /// same level and enabled state.
        /// </summary>
        ItemRequirementViewModel CreateViewModel(TileGroupItemRequirement tileGroupItemRequirement, bool CanUnlock)
        {
            ItemRequirementViewModel viewModel = new ItemRequirementViewModel();
            viewModel.Init(new BaseItemRequirementViewModel.Parameters()
            {
                ItemId = tileGroupItemRequirement.ItemId,
                RequireQuantity = tileGroupItemRequirement.Quantity,
                RequireLevel = TileGroup.UnlockLevel,
                CanUnlock = CanUnlock,
            });
            return viewModel;
        }

        private void OnFocusStructure(FocusStructureMessage message)
        {
            DoClose();
        }

        private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
        {
            DoClose();
        }

        ICommand _buyCommand;
        public ICommand BuyCommand
        {
            get
            {
                return _buyCommand ?? (_buyCommand = new MvxCommand(DoUnlockTile));
            }
        }

        /// <summary>
        /// Eligibility is checked again here rather than trusting the cached CanUnlock, since
        /// coins, items or level may have changed while the panel was open.
        /// </summary>
        public void DoUnlockTile()
        {
            Mvx.Trace("TileGroupPanelViewModel: DoUnlockTile");

            CannotUnlockTileReason unlockTileReason;
            if (UserModel.CanUnlockUserTileGroup(TileGroup.TileGroupId, out unlockTileReason))
            {
                UserModel.UnlockUserTileGroup(TileGroup.TileGroupId);

                // Notifications are rescheduled after each unlock; the gem path in
                // ConfirmGemBuyItem does the same.
                Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();

                IVoiceOverService.Play("unlockland");

                DoClose();
            }
            else if ((unlockTileReason & CannotUnlockTileReason.NotEnoughCoin) != 0)
            {
                //show iap coin
                IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters();
                // The request covers only the shortfall: with BuyCoin 500 and 320 coins held,
                // CoinAmount is 180.
                parameters.CoinAmount = TileGroup.BuyCoin - UserModel.UserData.UserCoin;
                parameters.ActionType = "buy_land";
                parameters.SelectedProductType = "coin";
                parameters.UpdateUIProcess = false;

                ShowViewModel<IapProductPanelViewModel>(parameters);
            }
            else if ((unlockTileReason & CannotUnlockTileReason.ItemRequirement) != 0)
            {
                //buy gem item
                foreach (var requirement in UserModel.GetTileGroupItemRequirementByTileGroupId(TileGroup.TileGroupId))
                {
                    // Any required item of type "nonrecycle" that the player does not own in
                    // full stops the gem offer. The alert is shown instead and the method
                    // returns.
                    UserItem questUserItem = UserModel.GetUserItem(requirement.ItemId);
                    if (UserModel.GetItem(requirement.ItemId).ItemType == "nonrecycle"
                        && (questUserItem == null || questUserItem.Quantity < requirement.Quantity))
                    {
                        // This handler only unsubscribes, so the blocking alert's button press is
                        // consumed once and nothing else happens.
                        _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmAlertMessage);

                        AlertViewModel.Parameters parameters = new AlertViewModel.Parameters()
                        {
                            Message = "You need to collect quest item/s first. Tap them for details.",
                            ConfirmButtonText = "OK",
                        };
                        ShowViewModel<AlertViewModel>(parameters);

                        return;
                    }
                }

                //show buy items
                string itemSpriteNames = string.Empty;
                string itemIconTexts = string.Empty;
                // This is reset before summing so a previous prompt's total does not carry over,
                // and ConfirmGemBuyItem later reads the result.
                _requireGem = 0;
                foreach (var requirement in UserModel.GetTileGroupItemRequirementByTileGroupId(TileGroup.TileGroupId))
                {
                    Item item = UserModel.GetItem(requirement.ItemId);
                    UserItem userItem = UserModel.GetUserItem(requirement.ItemId);
                    int userQuantity = (userItem == null) ? 0 : userItem.Quantity;

                    // Only shortfalls are priced: requiring 5 while holding 2, at BuyGem 3, adds
                    // "x 3," to the texts and 9 gems to the total.
                    if (userQuantity < requirement.Quantity)
                    {
                        // Sprite names and icon texts are built in parallel and each ends with a
                        // trailing comma, so their positions match item by item.
                        itemSpriteNames += item.ItemSpriteName + ",";
                        itemIconTexts += "x " + (requirement.Quantity - userQuantity) + ",";

                        _requireGem += (requirement.Quantity - userQuantity) * item.BuyGem;
                    }
                }

                // This reuses the same token field as the blocking alert. The confirm handler
                // unsubscribes it on the first click of either button.
                _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);

                AlertViewModel.Parameters parameters2 = new AlertViewModel.Parameters()
                {
                    Message = "you need the following items to unlock",
                    ItemSpriteNames = itemSpriteNames,
                    ItemIconTexts = itemIconTexts,
                    ConfirmButtonText = "Buy all for [gem] " + _requireGem,
                };
                ShowViewModel<AlertViewModel>(parameters2);
            }
        }

        /// <summary>
        /// Priced when the alert opens. ConfirmGemBuyItem charges against this value even though it
        /// buys quantities computed afresh at confirm time.
        /// </summary>
        int _requireGem;

        void ConfirmAlertMessage(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
        }

        MvxSubscriptionToken _onButtonClickedToken;

        void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            // Unsubscribing first makes the handler fire once. It also stops the
            // ButtonClickMessage that DoClose publishes from reaching this handler again.
            Unsubscribe(_onButtonClickedToken);

            // Any other button action simply dismisses the offer, since the subscription is
            // already gone.
            if (message.ButtonAction == "Confirm")
            {
                if (UserModel.CanSpendGem(_requireGem))
                {
                    // Statistics calls are posted to the main thread, while the purchases below
                    // run on the current thread.
                    InvokeOnMainThread(() => IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll,
                        _requireGem, "unlock land", TileGroup.TileGroupId, string.Empty, string.Empty));

                    foreach (var requirement in UserModel.GetTileGroupItemRequirementByTileGroupId(TileGroup.TileGroupId))
                    {
                        Item item = UserModel.GetItem(requirement.ItemId);
                        UserItem userItem = UserModel.GetUserItem(requirement.ItemId);
                        int userQuantity = (userItem == null) ? 0 : userItem.Quantity;

                        if (userQuantity < requirement.Quantity)
                        {
                            // This is declared inside the loop so each queued logging lambda
                            // captures its own count and item.
                            int quantityChange = requirement.Quantity - userQuantity;

                            InvokeOnMainThread(() => IStatisticsService.LogIapActionSequence(
                                "gem", 0, "buy_" + quantityChange + "_" + item.ItemSpriteName + "_for_unlock_land_" + TileGroup.TileGroupId,
                                item.BuyGem * quantityChange, string.Empty));

                            // Shortfalls are computed again here, so items gained since the alert
                            // opened reduce what is bought.
                            UserModel.BuyItemWithGem(requirement.ItemId, requirement.Quantity - userQuantity);
                        }
                    }

                    // This unlocks directly, without calling CanUnlockUserTileGroup again.
                    UserModel.UnlockUserTileGroup(TileGroup.TileGroupId);

                    Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();

                    IVoiceOverService.Play("unlockland");

                    DoClose();
                }
                else //show gem iap
                {
                    IapProductPanelViewModel.Parameters parameters = new IapProductPanelViewModel.Parameters();
                    // Only the gap is requested: with _requireGem 9 and 4 gems held, GemAmount is
                    // 5.
                    parameters.GemAmount = _requireGem - UserModel.UserData.UserGem;
                    parameters.ActionType = "buy_all_item";
                    parameters.SelectedProductType = "gem";
                    parameters.UpdateUIProcess = false;

                    ShowViewModel<IapProductPanelViewModel>(parameters);
                }
            }
        }

        #endregion

        #region close panel

        /// <summary>
        /// Both close-message tokens are released and nulled so a second close does not unsubscribe
        /// them twice.
        /// </summary>
        protected override bool DoClose()
        {
            if (_onFocusStructureToken != null)
            {
                Unsubscribe(_onFocusStructureToken);
                _onFocusStructureToken = null;
            }

            if (_onAutoPopUpPanelToken != null)
            {
                Unsubscribe(_onAutoPopUpPanelToken);
                _onAutoPopUpPanelToken = null;
            }

            // This publishes to other subscribers before the base close runs.
            Publish(new CameraTapMessage(this)); //trigger do next initial action

            Publish(new ButtonClickMessage(this)); //clear button click message

            base.DoClose();

            // This marks the panel as closed after the base close finishes; the method then always
            // reports true.
            UpdateUIPanelOpened(false);

            return true;
        }

        #endregion
    }
}
