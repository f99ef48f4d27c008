/*
 * Shows one item and offers three actions: go to the structure that makes or yields it, buy one
 * with gems, or discard the quantity held. Init loads the item, the user's holding (a
 * zero-quantity UserItem when there is none) and the source structure, then sets ActionText and
 * GoText from whether a craft recipe exists and whether the structure is owned. DoGo uses
 * Structure to open the build panel, focus a resource structure, or route to the factory panel.
 * DoBuyItem and DoDiscardItem act through the user model. The _updateUI flag, stored in Init,
 * decides whether DoClose clears the panel-opened flag.
 */
using System;
using System.Linq;
using System.Windows.Input;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.Services;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;

namespace LanteFen.ViewModels
{
    public class DiscardItemPanelViewModel : BaseViewModel
    {
        public Item Item { get; set; }
        private UserItem _userItem;
        public UserItem UserItem
        {
            get { return _userItem; }
            set
            {
                _userItem = value;
                this.RaisePropertyChanged(() => UserItem);
            }
        }
        public Structure Structure { get; set; }
        public StructureRating StructureRating { get; set; }

        public bool IsResourceRareItem { get; set; }
        public string ActionText { get; set; }
        public string GoText { get; set; }

        /// <summary>
        /// Copy of UpdateUIProcess from Init; DoClose clears the panel-opened flag only when this
        /// is true.
        /// </summary>
        private bool _updateUI;

        /// <summary>
        /// Starts at the quantity held, and DoDiscardItem spends exactly this amount.
        /// </summary>
        private int _itemQty;
        public int ItemQty
        {
            get
            {
                return _itemQty;
            }
            set
            {
                _itemQty = value;
                this.RaisePropertyChanged(() => ItemQty);
            }
        }

        public void Init(Parameters parameters)
        {
            // With UpdateUIProcess set, publishes a camera tap and subscribes to the close-panel
            // message before any data loads.
            if (parameters.UpdateUIProcess == true)
            {
                this.Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }
            _updateUI = parameters.UpdateUIProcess;

            Item = UserModel.GetItem(parameters.ItemId);

            // When the user holds none of the item, a new UserItem with quantity 0 is built here.
            // It is not passed to the model, so UserItem is never null afterwards and ItemQty
            // becomes 0.
            UserItem userItem = UserModel.GetUserItem(Item.ItemId);
            if (userItem == null)
            {
                userItem = new UserItem()
                {
                    ItemId = Item.ItemId,
                    Quantity = 0
                };
            }
            UserItem = userItem;

            ItemQty = (UserItem != null ? UserItem.Quantity : 0);

            IsResourceRareItem = UserModel.IsResourceRareItem(Item.ItemId);

            int structureId = 0;
            // A craft recipe marks the item as crafted, so the source is the structure that crafts
            // it; otherwise the source is the structure that yields it as a resource.
            ItemCraftRecipe itemCraftRecipe = UserModel.GetItemCraftRecipe(Item.ItemId);
            if (itemCraftRecipe != null)
            {
                structureId = UserModel.GetStructureIdForCraftedItem(Item.ItemId);
            }
            else
            {
                structureId = UserModel.GetStructureIdForResourceItem(Item.ItemId);
            }

            // Crafted items get "Craft from" with "Craft now" when IsOwnedStructure(id, 2) holds,
            // else "Build now". Resource items get "Search from" with "Search now" when
            // IsOwnedStructure(id, 1) holds. With no structure, ActionText is the item description
            // and GoText stays unset.
            if (structureId>0)
            {
                Structure = UserModel.GetStructure(structureId);
                StructureRating = UserModel.GetStructureRating(structureId, 1);

                if (itemCraftRecipe != null)
                {
                    if (UserModel.IsOwnedStructure(structureId, 2))
                    {
                        ActionText = "Craft from";
                        GoText = "Craft now";
                    }
                    else
                    {
                        ActionText = "Craft from";
                        GoText = "Build now";
                    }
                }
                else
                {
                    if (UserModel.IsOwnedStructure(structureId, 1))
                    {
                        ActionText = "Search from";
                        GoText = "Search now";
                    }
                    else
                    {
                        ActionText = "Search from";
                        GoText = "Build now";
                    }
                }
            }
            else
            {
                Structure = null;
                StructureRating = null;
                ActionText = Item.ItemDescription;
            }
        }

        public class Parameters : BaseViewModelParameters
        {
            public int ItemId { get; set; }
            public int RequireQuantity { get; set; }
        }

        ICommand _goCommand;
        public ICommand GoCommand { get { return _goCommand ?? (_goCommand = new MvxCommand(DoGo)); } }

        /// <summary>
        /// Nothing happens when Init found no source structure. Otherwise the panel closes before
        /// any routing.
        /// </summary>
        private void DoGo()
        {
            UnityEngine.Debug.Log("Discard panel doGO");
            if (Structure != null)
            {
                DoClose();

                // Passing String.Empty and 0 finds the user's structure at rating R1. When there
                // is none, a focus message with id 0 and no camera move goes out, and then the
                // build panel opens, filtered to this structure's type and hinting at this
                // structure.
                UserStructure resourceUserStructure = UserModel.GetUserStructure(Structure.StructureId, (int)eStructureRating.R1, String.Empty, 0);
                if (resourceUserStructure == null)
                {
                    var m0 = new FocusStructureMessage(this);
                    m0.UserStructureId = 0;
                    m0.ShowHintButton = false;
                    m0.FocusCamera = false;
                    this.Publish(m0);

                    var m1 = new BuildStructurePanelViewModel.Parameters();
                    m1.StructureType = Structure.StructureType;
                    m1.HintedStructureId = Structure.StructureId;
                    m1.UpdateUIProcess = true;
                    ShowViewModel<BuildStructurePanelViewModel>(m1, showAsModal: true);
                }
                else
                {
                    if (Structure.StructureType == "resource")
                    {
                        // Looks the structure up again, this time passing "none", and focuses the
                        // camera on it with the hint button shown for this item.
                        resourceUserStructure = UserModel.GetUserStructure(Structure.StructureId, (int)eStructureRating.R1, "none", 0);
                        var m = new FocusStructureMessage(this);
                        m.UserStructureId = resourceUserStructure.UserStructureId;
                        m.ShowHintButton = true;
                        m.FocusCamera = true;
                        m.ItemId = Item.ItemId;
                        this.Publish(m);

                    }
                    else if (Structure.StructureType == "factory")
                    {
                        // Searches the scene for a FactoryPanelView. When one is present and shows
                        // this same structure, the item's recipe is selected in it; a panel for
                        // another factory leads to no action.
                        UnityEngine.Object[] _objs = UnityEngine.Object.FindObjectsOfType(typeof(FactoryPanelView));
                        if (_objs.Length > 0)
                        {   //is opening
                            var panel = _objs[0] as FactoryPanelView;
                            if (panel.ViewModel.Structure.StructureId == Structure.StructureId) //trying to open the same facotry panel
                            {
                                panel.ViewModel.SelectItemCraftRecipe(Item.ItemId, true);
                            }
                        }
                        else
                        {
                            if (resourceUserStructure != null)
                            {
                                // Focuses the camera on the factory before deciding whether to
                                // open its panel.
                                var n = new FocusStructureMessage(this);
                                n.UserStructureId = resourceUserStructure.UserStructureId;
                                n.FocusCamera = true;
                                this.Publish(n);

                                StructureRating sr = UserModel.GetStructureRating(Structure.StructureId, (int)eStructureRating.R2);
                                // The factory panel opens only when all of these hold: the user
                                // level is at least the R2 unlock level, the FactoryCrafting
                                // tutorial is finished, the structure is at rating 2 with process
                                // type "none", the item's unlock level is not above the user
                                // level, and no UI panel is open. Example: user level 10, R2
                                // unlock 8 and item unlock 12 give show = false, so only the focus
                                // happens.
                                if (UserModel.UserData.UserLevel >= sr.UnlockLevel
                                    && UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)
                                    && resourceUserStructure.Rating == 2 && resourceUserStructure.ProcessType == "none")
                                {
                                    bool show = true;

                                    if (Item != null && Item.UnlockLevel > UserModel.UserData.UserLevel)
                                    {
                                        show = false;
                                    }
                                    if (show)
                                    {
                                        if (UserModel.UserData.IsUIPanelOpened)
                                        {
                                            return;
                                        }

                                        var m4 = new FactoryPanelViewModel.Parameters();
                                        m4.UserStructureId = resourceUserStructure.UserStructureId;
                                        m4.HintItemId = Item.ItemId;
                                        m4.UpdateUIProcess = true;
                                        ShowViewModel<FactoryPanelViewModel>(m4, showAsModal: true);
                                    }
                                }
                            }
                            else
                            {   //structure is locked
                                var lockedStructure = UserModel.GetLockedUserStructure(Structure.StructureId, (int)eStructureRating.R1);
                                if (lockedStructure != null)
                                {
                                    var m = new FocusStructureMessage(this);
                                    m.UserStructureId = lockedStructure.LockedUserStructureId;
                                    m.FocusCamera = true;
                                    m.IsLocked = true;
                                    this.Publish(m);
                                }

                            }

                        }
                    }
                }
            }
        }

        
        ICommand _buyItemCommand;
        public ICommand BuyItemCommand { get { return _buyItemCommand ?? (_buyItemCommand = new MvxCommand(DoBuyItem)); } }

        /// <summary>
        /// When the gems suffice, closes, queues the gem and IAP logs on the main thread, and buys
        /// one item. Otherwise it opens the gem purchase panel with the shortfall and leaves this
        /// panel open.
        /// </summary>
        private void DoBuyItem()
        {

            if (UserModel.CanSpendGem(Item.BuyGem))
            {
                DoClose();

                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.buyOne, Item.BuyGem, String.Empty, 0, Item.ItemSpriteName, String.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0, "buy_1_" + Item.ItemSpriteName + "_buy_panel", Item.BuyGem, string.Empty);

                });

                UserModel.BuyItemWithGem(Item.ItemId, 1);
            }
            else
            {
                var vm = new IapProductPanelViewModel.Parameters();
                // Example: BuyGem 30 with 12 gems held asks for 18.
                vm.GemAmount = Item.BuyGem - UserModel.UserData.UserGem;
                vm.ItemId = Item.ItemId;
                vm.ActionType = "buy_one_item";
                
                vm.SelectedProductType = "gem";
                vm.UpdateUIProcess = false;
                ShowViewModel<IapProductPanelViewModel>(vm, showAsModal: false);
            }
        }

        ICommand _discardItemCommand;
        public ICommand DiscardItemCommand { get { return _discardItemCommand ?? (_discardItemCommand = new MvxCommand(DoDiscardItem)); } }

        /// <summary>
        /// Spends only when ItemQty is positive and the model allows it; the panel closes in every
        /// case. A zero-quantity placeholder closes without spending.
        /// </summary>
        private void DoDiscardItem()
        {
            if (ItemQty > 0 && UserModel.CanSpendItem(Item.ItemId, ItemQty))
            {
                UserModel.SpendItem(Item.ItemId, ItemQty);

                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogDiscard(Item.ItemSpriteName, ItemQty);
                });
            }
            DoClose();
        }

        protected override bool DoClose()
        {
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            return true;
        }
    }
}
