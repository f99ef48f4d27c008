/*
 * Represents one slot of an order-boat view. It holds a FetcherItemObject describing the requested
 * item, the quantity wanted and the XP reward, and exposes bindable flags for the view.
 * FunctionCommand passes the slot to OnClickDelegate. LoadCommand first checks whether the user
 * holds enough of the requested item; if not, it subscribes to ButtonClickMessage and shows an
 * alert offering to buy the shortfall with gems. ConfirmGemBuyItem handles the reply, either
 * buying the items and then calling OnLoadDelegate or opening the gem purchase panel.
 * FetcherItemObject must be set before Init, DoLoad or the confirm handler runs, since each reads
 * it without a null check.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.Messages;
using UnityEngine;
using Mvx = EvdaFen.EvdaFenDebugTrace;

namespace LanteFen.ViewModels
{
    public class OrderBoatSlotViewModel : BaseViewModel
    {
        /// <summary>
        /// Supplied by the owner and called by DoFunction without a null check, so FunctionCommand
        /// throws if this was never assigned.
        /// </summary>
        public SlotClickedDelegate OnClickDelegate;
        /// <summary>
        /// Called by DoLoad when the items are already held, and again after a successful gem
        /// purchase in ConfirmGemBuyItem.
        /// </summary>
        public SlotLoadDelegate OnLoadDelegate;
        public CloseParentDelegate OnCloseDelegate;

        /// <summary>
        /// The request this slot shows: item id and quantity, reward XP, slot state and reward item
        /// id, all read by the methods below.
        /// </summary>
        private FetcherItemObject _FetcherItemObject;
        public FetcherItemObject FetcherItemObject
        {
            get { return _FetcherItemObject; }
            set
            {
                _FetcherItemObject = value;
                RaisePropertyChanged(() => FetcherItemObject);
            }
        }

        private int _RewardXP;
        public int RewardXP
        {
            get { return _RewardXP;}
            set
            {
                _RewardXP = value;
                RaisePropertyChanged(() => RewardXP);
            }
        }

        private bool _isHead;
        public bool IsHead
        {
            get { return _isHead; }
            set
            {
                _isHead = value;
                RaisePropertyChanged(() => IsHead);
            }
        }

        private bool _isNone;
        public bool IsNone
        {
            get { return _isNone; }
            set
            {
                _isNone = value;
                RaisePropertyChanged(() => IsNone);
            }
        }

        private bool _IsShakeCart;
        public bool IsShakeCart
        {
            get { return _IsShakeCart;}
            set
            {
                _IsShakeCart = value;
                RaisePropertyChanged(() => IsShakeCart);
            }
        }

        /// <summary>
        /// Unlike the other setters, this one notifies only when the value actually changes, so
        /// repeated assignments of the same value raise no event.
        /// </summary>
        private bool _ShowFunctionPanel;
        public bool ShowFunctionPanel
        {
            get { return _ShowFunctionPanel; }
            set
            {
                if (_ShowFunctionPanel != value)
                {
                    _ShowFunctionPanel = value;
                    RaisePropertyChanged(() => ShowFunctionPanel);
                }
            }
        }

        private Action _OnCollectItemAction;
        public Action OnCollectItemAction
        {
            get { return _OnCollectItemAction;}
            set
            {
                _OnCollectItemAction = value;
                RaisePropertyChanged(() => OnCollectItemAction);
            }
        }

        private ICommand _functionCommand;
        public ICommand FunctionCommand
        {
            // Created lazily on first read and cached, so every binding gets the same command
            // instance.
            get { return _functionCommand ?? (_functionCommand = new MvxCommand(DoFunction)); }
        }
        private void DoFunction()
        {
            OnClickDelegate(this);
        }

        private ICommand _loadCommand;
        public ICommand LoadCommand
        {
            get { return _loadCommand ?? (_loadCommand = new MvxCommand(DoLoad)); }
        }
        private void DoLoad()
        {
            // Shortfall is the requested quantity minus what the user holds, with a missing
            // UserItem counted as zero. For example, request 5 and hold 2 gives 3; with BuyGem 4
            // the offer costs 12 gems.
            Item item = UserModel.GetItem(FetcherItemObject.RequestItemId);
            UserItem userItem = UserModel.GetUserItem(item.ItemId);
            _requireQuantity = FetcherItemObject.RequestItemQuantity - (userItem == null ? 0 : userItem.Quantity);
            _requireGem = item.BuyGem * _requireQuantity;
            // These results are kept in fields because ConfirmGemBuyItem runs later, when the
            // alert is answered, and reads them then.
            _rewardXp = FetcherItemObject.RewardXp;

            // The check uses the full requested quantity, not the shortfall just computed.
            if (!UserModel.CanSpendItem(FetcherItemObject.RequestItemId, FetcherItemObject.RequestItemQuantity))
            {
                // The token is stored so ConfirmGemBuyItem can remove the subscription on the
                // first reply. The return below means OnLoadDelegate waits until a purchase
                // succeeds.
                _onButtonClickedToken = Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
                ShowViewModel<AlertViewModel>(new AlertViewModel.Parameters() {
                    Message = "you need the following items to craft",
                    ItemSpriteNames = item.ItemSpriteName,
                    ItemIconTexts = item.PluralName,
                    ConfirmButtonText = "Buy all for [gem] " + _requireGem
                });
                return;
            }

            OnLoadDelegate(this);
        }

        private int _requireGem;
        private int _requireQuantity;
        private int _rewardXp;

        private MvxSubscriptionToken _onButtonClickedToken;
        private void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            // Unsubscribing first means each alert is handled once, whichever button was pressed.
            Unsubscribe(_onButtonClickedToken);

            Item currentItem = UserModel.GetItem(FetcherItemObject.RequestItemId);
            // Any other button action closes the alert with no purchase and no load.
            if (message.ButtonAction == "Confirm")
            {
                if (UserModel.CanSpendGem(_requireGem))
                {
					// All three statistics calls are queued on the main thread before the purchase
					// itself.
					InvokeOnMainThread(() => { IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, "order_boat", 0, currentItem.ItemSpriteName); });
					InvokeOnMainThread(() => { IStatisticsService.LogOrderBoatAction(StatisticsService.OrderBoatAction.buyAll, currentItem.ItemId, currentItem.ItemName, _requireGem); });
					InvokeOnMainThread(() => { IStatisticsService.LogIapActionSequence("gem", 0, string.Format("buy_{0}_{1}", _requireGem, currentItem.ItemSpriteName), _requireGem, string.Empty); });
					
                    // Buys only the shortfall computed in DoLoad, then stores on the fetcher
                    // object whether that quantity can now be spent.
                    UserModel.BuyItemWithGem(currentItem.ItemId, _requireQuantity);
                    FetcherItemObject.CanSpendItem = UserModel.CanSpendItem(currentItem.ItemId, _requireQuantity);
                    // Here the load delegate is marshalled to the main thread, whereas DoLoad
                    // calls it directly.
                    InvokeOnMainThread(() => { 
                        OnLoadDelegate(this); 
                    });
                }
                else
                {
                    // Asks for only the missing gems; for example, needing 12 while holding 5
                    // requests 7. The load is not retried from here.
                    ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters()
                    {
                        GemAmount          = _requireGem - UserModel.UserData.UserGem,
                        ActionType         = "buy_all_item",
                        SelectedProductType = "gem",
                        UpdateUIProcess = false
                    });
                }
            }
        }

        /// <summary>
        /// An id of 0 or an unknown structure logs a warning and stops. Otherwise it publishes a
        /// focus message with UserStructureId 0 and no camera move, then opens the build panel
        /// hinting this structure.
        /// </summary>
        void GoToBuildPanel(int structureId)
        {
            Structure structure = UserModel.GetStructure(structureId);
            if (structureId == 0 || structure == null) {
                Mvx.TaggedWarning(GetType().Name, "GoToBuildPanel Fail.");
                return;
            }

            Publish(new FocusStructureMessage(this)
            {
                UserStructureId = 0,
                ShowHintButton = false,
                FocusCamera = false
            });

            ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters{ 
                StructureType = structure.StructureType,
                HintedStructureId = structure.StructureId,
                UpdateUIProcess = true                                                   
            });
        }

        /// <summary>
        /// Reads structure.StructureId without a null check, so structureId must name an existing
        /// structure. The user structure is the one fetched with second argument 1.
        /// </summary>
        void GoToUserStructure(int structureId, int itemId)
        {
            Structure structure = UserModel.GetStructure(structureId);
            UserStructure userStructure = UserModel.GetUserStructure(structure.StructureId, 1);
            Item item = UserModel.GetItem(itemId);

            // If the user has no such structure, the request is redirected to the build panel
            // instead.
            if (userStructure == null) {
                Mvx.TaggedWarning(GetType().Name, "GoToUserStructure Fail, userStructure not exist, redirect to build panel.");
                GoToBuildPanel(structureId);
            }
            else {
                // For a resource structure, it re-reads the user structure with the extra "none"
                // argument. It then focuses the camera on it with a hint button for the requested
                // item.
                if (structure.StructureType == "resource") {
                    userStructure = UserModel.GetUserStructure(structureId, 1, "none");
                    Publish(new FocusStructureMessage(this)
                    {
                        UserStructureId = userStructure.UserStructureId,
                        ShowHintButton = true,
                        FocusCamera = true,
                        ItemId = itemId
                    });
                }
                else if (structure.StructureType == "factory") {

                    // If any FactoryPanelView exists in the scene, only the first one found is
                    // used. Its recipe is selected only when it shows this same structure;
                    // otherwise nothing happens.
                    FactoryPanelView[] panelViews = UnityEngine.Object.FindObjectsOfType(typeof(FactoryPanelView)) as FactoryPanelView[];
					if(panelViews.Length > 0){
					    FactoryPanelView factoryPanelView = panelViews[0];
					    if (factoryPanelView.ViewModel.Structure.StructureId == structure.StructureId) {
                            factoryPanelView.ViewModel.SelectItemCraftRecipe(itemId);
                        }
                    }
                    else if (userStructure != null) {
                        bool needArrow = false;
                        // If this factory already has factory items, the focus message shows the
                        // hint arrow and the method stops after publishing it.
                        if (UserModel.GetUserFactoryItemForFactory(userStructure.UserStructureId).Count() > 0) {
                            needArrow = true;
                            Debug.LogError("We need to point the arrow!!!!!!!!");
                        }

                        Publish(new FocusStructureMessage(this)
                        {
                            UserStructureId = userStructure.UserStructureId,
                            FocusCamera = true,
                            ShowHintButton = needArrow
                        });

                        if (needArrow) { return; }

                        // The factory panel opens only when four conditions hold: the user reaches
                        // rating 2's unlock level, the factory crafting tutorial is finished, the
                        // structure is at rating 2, and its ProcessType is "none".
                        StructureRating nextStructureRating = UserModel.GetStructureRating(structureId, 2);

                        if (UserModel.UserData.UserLevel >= nextStructureRating.UnlockLevel
                            && UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)
                            && userStructure.Rating == 2
                            && userStructure.ProcessType == "none") {

                            bool showFactoryPanel = true;

                            // An item whose unlock level is above the user's level suppresses the
                            // panel; a null item does not.
                            if (item != null && item.UnlockLevel > UserModel.UserData.UserLevel) {
                                showFactoryPanel = false;
                            }

                            if (showFactoryPanel) {

                                // Never opens the factory panel on top of another open UI panel.
                                if (UserModel.UserData.IsUIPanelOpened) { return; }

                                Debug.LogError("Opening factory panel!!");
                                ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters() {
                                    UserStructureId = userStructure.UserStructureId,
                                    HintItemId = itemId,
                                    UpdateUIProcess = true
                                });
                            }
                        }
                    }
                    else {
                        LockedUserStructure lockedUserStructure = UserModel.GetLockedUserStructure(structure.StructureId, 1);
                        if (lockedUserStructure != null) {
                            Publish(new FocusStructureMessage(this)
                            {
                                UserStructureId = lockedUserStructure.LockedUserStructureId,
                                FocusCamera = true,
                                IsLocked = true
                            });
                        }
                        else {
                            Mvx.TaggedWarning(GetType().Name, "GoToUserStructure Fail, locked userStructure not exist.");
                        }
                    }
                }
            }
        }      

		/// <summary>
		/// Sets IsNone when the slot is in the "reward" state with reward item id 0, and hides the
		/// function panel when the slot is "loaded". Neither flag is reset in other states, so
		/// earlier values remain.
		/// </summary>
		public void Init() 
		{
            Debug.Log("Initing slot view");
			if (FetcherItemObject.SlotState == "reward" && FetcherItemObject.RewardItemId == 0) {
				IsNone = true;
			}
            if (FetcherItemObject.SlotState == "loaded") {
                ShowFunctionPanel = false;
            }
        }
    }
}
