/*
 * Explains how to obtain one item. Init finds the structure that crafts it (if it has a recipe) or
 * yields it (as a resource), and picks button texts based on whether the user owns that structure.
 * GoCommand closes this panel and sends the user to that source: the build panel with a hint, a
 * focused resource, or a factory crafting panel. BuyItemCommand buys one item with gems, or opens
 * the IAP panel for the shortfall. DoClose always publishes CloseBuyPanelMessage.
 */
using System.Windows.Input;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Services;
using Cirrious.CrossCore;

namespace LanteFen.ViewModels
{
    public class BuyItemPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Remembers UpdateUIProcess from Init, so DoClose clears the panel-opened flag only when
        /// this panel set it up.
        /// </summary>
        private bool _updateUI;

        public BuyItemPanelViewModel()
        {

        }

        public Item Item
        {
            get; set;
        }

        public Structure Structure
        {
            get; set;
        }

        public StructureRating StructureRating
        {
            get; set;
        }

        public bool IsResourceRareItem
        {
            get; set;
        }

        /// <summary>
        /// Stays null when the item has no source structure.
        /// </summary>
        public string ActionText
        {
            get; set; 
        }

        public string GoText
        {
            get; set;
        }

        public class Parameters : BaseViewModelParameters
        {
            public int ItemId { get; set; }
        }

        public void Init(Parameters parameters)
        {
            if (parameters.UpdateUIProcess)
            {
                Publish(new CameraTapMessage(this));
                SubscribeClosePanelMessage();
            }

            _updateUI = parameters.UpdateUIProcess;
            // The item must exist, because Item is dereferenced on the next line without a check.
            Item = UserModel.GetItem(parameters.ItemId);
            IsResourceRareItem = UserModel.IsResourceRareItem(Item.ItemId);
            int structureId = 0;
            // Having a craft recipe decides whether the factory lookup or the resource lookup is
            // used.
            var itemCraftRecipe = UserModel.GetItemCraftRecipe(Item.ItemId);
            if (itemCraftRecipe != null)
            {
                structureId = UserModel.GetStructureIdForCraftedItem(Item.ItemId);
            }
            else
            {
                structureId = UserModel.GetStructureIdForResourceItem(Item.ItemId);
            }

            // A structureId of 0 or less means no source structure was found, so only descriptive
            // text is shown and GoText stays unset.
            if (structureId > 0)
            {
                Structure = UserModel.GetStructure(structureId);
                StructureRating = UserModel.GetStructureRating(structureId);
                if (itemCraftRecipe != null)
                {
                    // Crafting checks ownership with argument 2, and resources use 1 below. If
                    // owned, the button reads "Craft now" or "Search now"; otherwise it reads
                    // "Build now".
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
                // A "nonrecycle" item the user already holds shows its got-quest text instead of
                // its description.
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
                return _goCommand ?? (_goCommand = new MvxCommand(DoGo));
            }
        }
        /// <summary>
        /// Does nothing when Init found no source structure. Otherwise it closes this panel before
        /// routing to the source.
        /// </summary>
        private void DoGo()
        {
            if (Structure != null)
            {
                DoClose();
                
                // A null result means the user has no such structure with argument 1, so the build
                // route is taken.
                var userStructure = UserModel.GetUserStructure(Structure.StructureId, 1);
                if (userStructure == null)
                {
                    // build
                    var message = new FocusStructureMessage(this);
                    // Publishes a focus with UserStructureId 0 and no camera move. It then opens
                    // the build panel hinted at this structure; because a hint is set, that panel
                    // opens the tab for this structure's type.
                    message.UserStructureId = 0;
                    message.ShowHintButton = false;
                    message.FocusCamera = false;
                    Publish(message);

                    this.ShowViewModel<BuildStructurePanelViewModel>(new BuildStructurePanelViewModel.Parameters
                    {
                        StructureType = Structure.StructureType,
                        HintedStructureId = Structure.StructureId,
                        UpdateUIProcess = true
                    });
                }
                else if (Structure.StructureType == "resource")
                {
                    // Looks the structure up again with "none", then focuses the camera on it with
                    // the hint button on and the item attached.
                    userStructure = UserModel.GetUserStructure(Structure.StructureId, 1, "none");
                    var message = new FocusStructureMessage(this);
                    message.UserStructureId = userStructure.UserStructureId;
                    message.ShowHintButton = true;
                    message.FocusCamera = true;
                    message.ItemId = Item.ItemId;
                    Publish(message);
                }
                else if (Structure.StructureType == "factory")
                {
                    FactoryPanelView[] fpvs = (FactoryPanelView[])FactoryPanelView.FindObjectsOfType(typeof(FactoryPanelView));
                    // If a factory panel is already showing this structure, the recipe is selected
                    // there and nothing else happens. Only the first panel found is checked.
                    if (fpvs.Length > 0 && fpvs[0].ViewModel.Structure.StructureId == Structure.StructureId)
                    {
                        fpvs[0].ViewModel.SelectItemCraftRecipe(Item.ItemId, true);
                    }
                    else if (userStructure != null)
                    {
                        var message = new FocusStructureMessage(this);
                        message.UserStructureId = userStructure.UserStructureId;
                        message.FocusCamera = true;
                        Publish(message);

                        var structureRating = UserModel.GetStructureRating(Structure.StructureId, 2);
                        // The crafting panel opens only if all of these hold: the user's level
                        // reaches the unlock level of rating 2, the FactoryCrafting tutorial is
                        // finished, this user structure has Rating 2 and ProcessType "none", and
                        // the item's unlock level is not above the user's level.
                        if (UserModel.UserData.UserLevel >= structureRating.UnlockLevel && UserModel.IsUserTutorialFinished(TutorialId.FactoryCrafting) && userStructure.Rating == 2 && userStructure.ProcessType == "none")
                        {
                            bool dot = true;
                            if (Item != null && Item.UnlockLevel > UserModel.UserData.UserLevel)
                            {
                                dot = false;
                            }

                            if (dot)
                            {
                                // If another UI panel is open, the camera still focuses but no
                                // crafting panel opens.
                                if (UserModel.UserData.IsUIPanelOpened)
                                {
                                    return;
                                }

                                this.ShowViewModel<FactoryPanelViewModel>(new FactoryPanelViewModel.Parameters
                                {
                                    UserStructureId = userStructure.UserStructureId,
                                    HintItemId = Item.ItemId,
                                        UpdateUIProcess = true
                                }
                                );
                            }
                        }
                    }
                    else
                    {
                        var lockedUserStructure = UserModel.GetLockedUserStructure(Structure.StructureId);
                        if (lockedUserStructure != null)
                        {
                            var message = new FocusStructureMessage(this);
                            message.UserStructureId = lockedUserStructure.LockedUserStructureId;
                            message.FocusCamera = true;
                            message.IsLocked = true;
                            Publish(message);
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
        /// <summary>
        /// Buys one item if the gem balance covers BuyGem. Logging runs on the main thread, then
        /// the purchase is made and the panel closes.
        /// </summary>
        private void DoBuyItem()
        {
            if (UserModel.CanSpendGem(Item.BuyGem))
            {
                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.buyOne, Item.BuyGem, string.Empty, 0, Item.ItemSpriteName, string.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0, "buy_1_" + Item.ItemSpriteName + "_buy_panel", Item.BuyGem, string.Empty);
                });
                UserModel.BuyItemWithGem(Item.ItemId, 1);
                DoClose();
            }
            else
            {
                // Otherwise asks for only the shortfall and keeps this panel open. For example,
                // with BuyGem 30 and UserGem 12, GemAmount is 18.
                this.ShowViewModel<IapProductPanelViewModel>(new IapProductPanelViewModel.Parameters
                {
                    GemAmount = Item.BuyGem - UserModel.UserData.UserGem,
                    ItemId = Item.ItemId,
                    ActionType = "buy_one_item",
                    SelectedProductType = "gem",
                    UpdateUIProcess = false,
                }, false);
            }
        }

        protected override bool DoClose()
        {
            base.DoClose();
            if (_updateUI)
            {
                UpdateUIPanelOpened(false);
            }
            // Published on every close, whether or not UpdateUIProcess was set.
            Publish(new CloseBuyPanelMessage(this));
            return true;
        }

    }
}
