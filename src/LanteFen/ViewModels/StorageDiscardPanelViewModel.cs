/*
 * Builds a panel for one item and sends the player to where that item can be made or found. Init
 * loads the item and looks up the structure that crafts it (when it has a recipe) or searches for
 * it (resource items), then picks label texts based on whether the user owns that structure.
 * GoCommand routes to that structure: it opens a build panel, focuses the camera on a resource
 * structure, or for a factory selects the recipe in an open factory panel or focuses the factory
 * and may open its panel. BuyItemCommand buys one item with gems or opens the gem shop for the
 * shortfall. Init must run before either command, since both read Item and Structure.
 */
using System;
using System.Windows.Input;

using UnityEngine;

using Cirrious.MvvmCross.ViewModels;

using LanteFen.Messages;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
    public class StorageDiscardPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Keeps parameters.UpdateUIProcess so DoClose clears the shared panel-opened flag only
        /// when Init started that process.
        /// </summary>
        private bool _updateUI;
        
        public StorageDiscardPanelViewModel() 
        { 
        }

        public Item Item { get; set; }
        public Structure Structure { get; set; }
        public StructureRating StructureRating { get; set; }
        public bool IsResourceRareItem { get; set; }
        public string ActionText { get; set; }
        public string GoText { get; set; }
        
        public void Init(Parameters parameters)
        {
            // With UpdateUIProcess, a camera tap is published and close messages are subscribed
            // before any item data is loaded.
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                
                SubscribeClosePanelMessage();
            }
            
            _updateUI = parameters.UpdateUIProcess;
            
            Item = UserModel.GetItem(parameters.ItemId);
            IsResourceRareItem = UserModel.IsResourceRareItem(Item.ItemId);
            
            // Zero means no associated structure; only values above zero take the structure branch
            // below.
            int structureId = 0;
            
            ItemCraftRecipe recipe = UserModel.GetItemCraftRecipe(Item.ItemId);
            if (recipe != null)
            {
                // crafted item
                structureId = UserModel.GetStructureIdForCraftedItem(Item.ItemId);
            }
            else
            {
                // resource item (metal, oil, water)
                structureId = UserModel.GetStructureIdForResourceItem(Item.ItemId);
            }
            
            if (structureId > 0)
            {
                // item which has structure associated with it
                Structure = UserModel.GetStructure(structureId);
                // The rating is always read at 1 here, while the ownership checks below use 2 for
                // crafted items and 1 for resources.
                StructureRating = UserModel.GetStructureRating(structureId, 1);
                
                // ActionText is the same within each kind of item; only GoText changes with
                // ownership, e.g. an owned crafting structure gives "Craft now" and an unowned one
                // gives "Build now".
                if (recipe != null)
                {
                    // crafted item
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
                    // resource item (metal, oil, water)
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
                // item which DO NOT have structure associated with it (quapon, sticker)
                Structure = null;
                // With Structure null, DoGo does nothing for these items.
                StructureRating = null;
                
                // A "nonrecycle" item the user already holds shows GotQuestItemText; every other
                // item shows its description.
                if (Item.ItemType == "nonrecycle" && UserModel.GetUserItem(Item.ItemId) != null)
                {
                    ActionText = Item.GotQuestItemText;
                }
                else
                {
                    ActionText = Item.ItemDescription;
                }
            }
        }
        
        private ICommand _goCommand;
        public ICommand GoCommand
        {
            get
            {
                // The command is created on first read and then reused.
                return _goCommand ?? (_goCommand = new MvxCommand(DoGo));
            }
        }
        private void DoGo()
        {
            if (Structure != null)
            {
                // The panel closes before any branch runs, so it stays closed even when a branch
                // below ends without opening anything.
                DoClose();
                
                UserStructure userStructure;
                FactoryPanelView[] factories;
                StructureRating structureRating;
                bool isFocusUpgradeMode;
                LockedUserStructure lockedStructure;
                FocusStructureMessage focusMessage;

                // A null result means the user has no such structure and leads to the build panel.
                userStructure = UserModel.GetUserStructure(Structure.StructureId, 1, string.Empty, 0.0f);
                
                if (userStructure == null)
                {
                    // structure with untouched
                    focusMessage = new FocusStructureMessage(this);
                    // Id 0 with no camera focus and no hint button.
                    focusMessage.UserStructureId = 0;
                    focusMessage.ShowHintButton = false;
                    focusMessage.FocusCamera = false;
                    Publish(focusMessage);
                    
                    // Opens the build panel for this structure's type, with this structure hinted.
                    ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters() {
                        StructureType = Structure.StructureType,
                        HintedStructureId = Structure.StructureId, // override
                        UpdateUIProcess = true
                    }, true);
                }
                else if (Structure.StructureType == "resource")
                {
                    // structure of "resource"
                    
                    // override
                    userStructure = UserModel.GetUserStructure(Structure.StructureId, 1, "none", 0.0f);
                    
                    // The structure is looked up again with "none", and that result is focused
                    // with a hint button and the item id.
                    focusMessage = new FocusStructureMessage(this);
                    focusMessage.UserStructureId = userStructure.UserStructureId;
                    focusMessage.ShowHintButton = true;
                    focusMessage.FocusCamera = true;
                    focusMessage.ItemId = Item.ItemId; // override
                    Publish(focusMessage);
                }
                else if (Structure.StructureType == "factory")
                {
                    // structure of "factory"
                    factories = UnityEngine.Object.FindObjectsOfType(typeof(FactoryPanelView)) as FactoryPanelView[];
                    
                    // Only the first FactoryPanelView found is checked; if it already shows this
                    // structure, the recipe is selected there instead of moving the camera.
                    if (factories.Length > 0 &&
                        factories[0].ViewModel.Structure.StructureId == Structure.StructureId)
                    {
                        factories[0].ViewModel.SelectItemCraftRecipe(Item.ItemId, true);
                    }
                    else if (userStructure != null)
                    {
                        // The camera focuses on the user's factory first; the panel below may or
                        // may not open after that.
                        focusMessage = new FocusStructureMessage(this);
                        focusMessage.UserStructureId = userStructure.UserStructureId;
                        focusMessage.FocusCamera = true;
                        Publish(focusMessage);
                        
                        structureRating = UserModel.GetStructureRating(Structure.StructureId, 2);
                        
                        // The factory panel opens only when the user level reaches the rating-2
                        // unlock level, the factory-crafting tutorial is finished, and the
                        // structure is at rating 2 with ProcessType "none".
                        if (UserModel.UserData.UserLevel >= structureRating.UnlockLevel
                            && UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting)
                            && userStructure.Rating == 2 && userStructure.ProcessType == "none")
                        {
                            isFocusUpgradeMode = true;
                            // An item that unlocks above the user level blocks the panel, e.g.
                            // item level 12 with user level 10 sets the flag to false.
                            if (Item != null && Item.UnlockLevel > UserModel.UserData.UserLevel)
                            {
                                isFocusUpgradeMode = false;
                            }
                            
                            if (isFocusUpgradeMode)
                            {
                                // If the shared flag says a panel is already open, nothing more is
                                // shown.
                                if (UserModel.UserData.IsUIPanelOpened)
                                {
                                    return;
                                }
                                
                                ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters() {
                                    UserStructureId = userStructure.UserStructureId,
                                    HintItemId = Item.ItemId, // override
                                    UpdateUIProcess = true
                                }, true);
                            }
                        }
                    }
                    else
                    {
                        lockedStructure = UserModel.GetLockedUserStructure(Structure.StructureId, 1);
                        
                        if (lockedStructure != null)
                        {
                            focusMessage = new FocusStructureMessage(this);
                            focusMessage.UserStructureId = lockedStructure.LockedUserStructureId;
                            focusMessage.FocusCamera = true;
                            focusMessage.IsLocked = true;
                            Publish(focusMessage);
                        }
                    }
                }
            }
        }
        
        private ICommand _buyItemCommand;
        public ICommand BuyItemCommand
        {
            get
            {
                return _buyItemCommand ?? (_buyItemCommand = new MvxCommand(DoBuyItem));
            }
        }
        private void DoBuyItem()
        {
            // When the user can afford it, the panel closes, the gem use is logged on the main
            // thread, and then one item is bought.
            if (UserModel.CanSpendGem(Item.BuyGem))
            {
                DoClose();

                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.buyOne, Item.BuyGem, string.Empty, 0, Item.ItemSpriteName, string.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0, "buy_1_" + Item.ItemSpriteName + "_buy_panel", Item.BuyGem, string.Empty);
                });

                UserModel.BuyItemWithGem(Item.ItemId, 1);
            }
            else
            {
                // Asks for only the missing gems, e.g. BuyGem 30 with 12 gems held gives GemAmount
                // 18.
                ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters() {
                    GemAmount = Item.BuyGem - UserModel.UserData.UserGem,
                    ItemId = Item.ItemId,
                    ActionType = "buy_one_item",
                    SelectedProductType = "gem",
                    UpdateUIProcess = false
                }, false);
            }
        }
        
        // ============================================================
        // Close related
        // ============================================================
        protected override bool DoClose()
        {
            // The base close runs first; this override returns true in every case.
            base.DoClose();
            
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            
            return true;
        }
        
        /// <summary>
        /// Hides the base Parameters type with new and adds ItemId, which Init uses to load the
        /// item.
        /// </summary>
        public new class Parameters : BaseViewModel.BaseViewModelParameters
        {
            public Parameters() { }
            public int ItemId { get; set; }
        }
    }
}
