/*
 * Represents one recipe entry in a factory panel and, when crafting is refused, explains why and
 * offers a gem purchase. Init resolves the recipe, its product Item and the user's stock of it,
 * then computes CanCraft and IsLocked; item-quantity and factory-slot events recompute CanCraft
 * afterwards. DoCannotCraft shows an alert and subscribes a single ButtonClickMessage handler.
 * That handler unsubscribes first and, on "Confirm", buys missing materials or a locked slot with
 * gems, or opens the IAP panel for the gem shortfall. DoSelectItem forwards selection to the
 * parent FactoryPanelViewModel.
 */
using LanteFen.Models.DB;
using LanteFen.Services;
using System;
using UnityEngine;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Messenger;
using LanteFen.Models;

namespace LanteFen.ViewModels
{
    public class ItemCraftRecipeViewModel:BaseViewModel
    {
        /// <summary>
        /// The parent receives this entry's selections through DoSelectItem.
        /// </summary>
        public ItemCraftRecipeViewModel (FactoryPanelViewModel parent)
        {
            _parent = parent;
        }
        public ItemCraftRecipe ItemCraftRecipe { get; set; }
        public Item Item { get; set; }
        UserItem _userItem;
        public UserItem UserItem
        {
            get
            {
                return _userItem;
            }
            set
            {
                _userItem = value;
                RaisePropertyChanged(() => UserItem);
            }
        }

        bool _isHinted;
        public bool IsHinted
        {
            get
            {
                return _isHinted;
            }
            set
            {
                _isHinted = value;
                RaisePropertyChanged(()=>IsHinted);
            }
        }

        bool _isLocked;
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                _isLocked = value;
                RaisePropertyChanged(() => IsLocked);
            }
        }

        bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
        bool _canCraft;
        public bool CanCraft
        {
            get
            {
                return _canCraft;
            }
            set
            {
                _canCraft = value;
                RaisePropertyChanged(() => CanCraft);
            }
        }
        /// <summary>
        /// Gem cost of all missing materials, summed by DoCannotCraft and read later by
        /// ConfirmGemBuyItem when the alert is confirmed.
        /// </summary>
        int _requireGem;
        public int UserStructureId { get; set; }
        public void Init(Parameters parameters)
        {
            // parameters.ItemId is used as the recipe key; the product Item is then taken from the
            // recipe's own ItemId.
            ItemCraftRecipe = UserModel.GetItemCraftRecipe(parameters.ItemId);
            Item = UserModel.GetItem(ItemCraftRecipe.ItemId);
            UserItem itemData = UserModel.GetUserItem(Item.ItemId);
            // With no stored stock a placeholder UserItem with quantity 0 stands in, so UserItem
            // is set on both paths.
            if (itemData == null)
            {
                UserItem item = new UserItem();
                item.ItemId = Item.ItemId;
                item.Quantity = 0;
                itemData = item;
            }
            UserItem = itemData;
            UserStructureId = parameters.UserStructureId;
            
            CanCraft = UserModel.CanCraftItem(ItemCraftRecipe.ItemId, UserStructureId);
            // A recipe is locked while its unlock level is above the user's level, for example
            // unlock level 8 at user level 6.
            IsLocked = ItemCraftRecipe.UnlockLevel > UserModel.UserData.UserLevel;
            IsHinted = false;
            // Quantity changes and factory slot updates can both change craftability, so each one
            // recomputes CanCraft.
            AddDisposable(UserModel.UserItemQuantityChanged.WeakSubscribe((s, e) => UpdateUserItem(s, e)));
            AddDisposable(UserModel.UserFactorySlotUpdated.WeakSubscribe((s, e) => OnUserFactorySlotUpdated(s, e)));
        }
     
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        void UpdateUserItem(object sender, UserItemQuantityChangedEventArgs e)
        {
            // CanCraft is recomputed for every quantity change, before the item filter, because a
            // change to any material's stock can flip this recipe's craftability.
            CanCraft = UserModel.CanCraftItem(ItemCraftRecipe.ItemId, UserStructureId);
            // Only a change to this recipe's product updates the shown quantity. The new value is
            // copied into the existing UserItem object, and if the model still has no record the
            // quantity stays as it is.
            if (Item.ItemId != e.ItemId)
            {
                return;
            }
            UserItem updatedUserItem = UserModel.GetUserItem(UserItem.ItemId);
            if (updatedUserItem != null)
            {
                UserItem.Quantity = updatedUserItem.Quantity;
            }
        }
        void OnUserFactorySlotUpdated(object sender, UserFactorySlotUpdatedEventArgs e)
        {
            CanCraft = UserModel.CanCraftItem(ItemCraftRecipe.ItemId, UserStructureId);
        }
        ICommand _cannotCraftCommand;
        public ICommand CannotCraftCommand
        {
            get
            {
                return _cannotCraftCommand ?? (_cannotCraftCommand = new MvxCommand(DoCannotCraft));
            }
        }

        /// <summary>
        /// Asks the model for the reason flags and handles only the first matching case, in the
        /// order free slot, unlockable slot, level, materials. For example, a reason with both
        /// NotEnoughLevel and NotEnoughItem shows only the level alert. If crafting is possible
        /// nothing happens.
        /// </summary>
        public void DoCannotCraft()
        {
            CannotCraftItemReason reason;
            if (!UserModel.CanCraftItem(ItemCraftRecipe.ItemId,UserStructureId,out reason))
            {
                if ((reason & CannotCraftItemReason.NoFreeSlot) != 0)
                {
                    // This alert only offers OK, so its handler merely drops the subscription.
                    _onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                    var viewParameter = new AlertViewModel.Parameters();
                    viewParameter.Message = "All of your slots are occupied!";
                    viewParameter.ButtonTexts = "OK";

                    ShowViewModel<AlertViewModel>(viewParameter);
                }
                else if ((reason & CannotCraftItemReason.NoFreeSlotCanUnlock) != 0)
                {
                    _onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmBuyUserFactorySlot);
                    // The slot offered is the user's locked slot for this structure, and its price
                    // comes from the matching FactorySlot row.
                    UserFactorySlot userFactorySlot = UserModel.GetLockedUserFactorySlot(UserStructureId);
                    var factorySlot = UserModel.GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);

                    var viewParameter = new AlertViewModel.Parameters();
                    viewParameter.Title = "No more free slots!";
                    viewParameter.Message = "Pay to unlock";
                    viewParameter.ConfirmButtonText = "[gem] " + factorySlot.BuyGem;
                    ShowViewModel<AlertViewModel>(viewParameter);
                }
                else if ((reason & CannotCraftItemReason.NotEnoughLevel) != 0)
                {
                    _onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmAlertMessage);
                    var viewParameter = new AlertViewModel.Parameters();
                    viewParameter.Message = "You need level " + ItemCraftRecipe.UnlockLevel + " to craft this item";
                    viewParameter.ButtonTexts = "OK";

                    ShowViewModel<AlertViewModel>(viewParameter);
                }
                else if ((reason & CannotCraftItemReason.NotEnoughItem) != 0)
                {
                    string itemSpriteNames = string.Empty;
                    string itemIconTexts = string.Empty;
                    // Reset before summing so a repeated tap does not add onto the previous total.
                    _requireGem = 0;

                    IEnumerable<ItemCraftMaterial> itemCraftMaterialList = UserModel.GetItemCraftMaterialListForRecipe(ItemCraftRecipe.ItemId);
                    foreach (ItemCraftMaterial itemCraftMaterial in itemCraftMaterialList)
                    {
                        Item item = UserModel.GetItem(itemCraftMaterial.MaterialItemId);
                        UserItem userItem = UserModel.GetUserItem(itemCraftMaterial.MaterialItemId);
                        // A material the user has never owned counts as zero in stock.
                        int userItemQuantity = userItem == null ? 0 : userItem.Quantity;
                        // Only short materials are listed. For example, a need of 5 with 2 in
                        // stock and BuyGem 3 adds "x 3," to the icon texts and 9 to _requireGem;
                        // every entry ends with a comma, so both lists carry a trailing one.
                        if (userItemQuantity < itemCraftMaterial.Quantity)
                        {
                            itemSpriteNames += item.ItemSpriteName + ",";
                            itemIconTexts += "x " + (itemCraftMaterial.Quantity - userItemQuantity) + ",";
                            _requireGem += (itemCraftMaterial.Quantity - userItemQuantity) * item.BuyGem;
                        }
                    }
                    _onButtonClickedToken = this.Subscribe<ButtonClickMessage>(ConfirmGemBuyItem);
                    var viewParameter = new AlertViewModel.Parameters();
                    viewParameter.Message = "you need the following items to craft";
                    viewParameter.ItemSpriteNames = itemSpriteNames;
                    viewParameter.ItemIconTexts = itemIconTexts;
                    viewParameter.ConfirmButtonText = "Buy all for [gem] " + _requireGem;
                    ShowViewModel<AlertViewModel>(viewParameter);
                }
            }
        }

        /// <summary>
        /// Unsubscribes its own token before acting, so it handles one click per alert; any button
        /// other than "Confirm" does nothing more.
        /// </summary>
        void ConfirmGemBuyItem(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
            if (message.ButtonAction == "Confirm")
            {
                // The affordability check uses the total from the alert, while the loop below
                // recomputes each shortfall from the current stock.
                if (UserModel.CanSpendGem(_requireGem))
                {
                    /* log event */
                    InvokeOnMainThread(() => {
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.buyAll, _requireGem, String.Empty, 0, Item.ItemSpriteName, String.Empty);
                    });
                    IEnumerable<ItemCraftMaterial> itemCraftMaterialList = UserModel.GetItemCraftMaterialListForRecipe(ItemCraftRecipe.ItemId);
                    foreach (ItemCraftMaterial itemCraftMaterial in itemCraftMaterialList)
                    {
                        Item item = UserModel.GetItem (itemCraftMaterial.MaterialItemId);
                        UserItem userItem = UserModel.GetUserItem(itemCraftMaterial.MaterialItemId);
                        int userItemQuantity = userItem == null ? 0 : userItem.Quantity;
                        if (userItemQuantity < itemCraftMaterial.Quantity)
                        {
                            /* log event */
                            int quantityChange = itemCraftMaterial.Quantity - userItemQuantity;
                            // quantityChange is declared inside the loop, so each logging lambda
                            // captures the value of its own iteration.
                            InvokeOnMainThread(() => {
                                IStatisticsService.LogIapActionSequence("gem", 0, "buy_" + quantityChange + "_" + item.ItemSpriteName + "_for_craft_" + Item.ItemSpriteName, item.BuyGem*quantityChange, string.Empty);
                            });
                            // Buys exactly the shortfall, the same amount logged above.
                            UserModel.BuyItemWithGem(itemCraftMaterial.MaterialItemId, itemCraftMaterial.Quantity-userItemQuantity);
                        }
                    }
                    // Published once, after all shortfalls have been bought, carrying this
                    // recipe's item id.
                    Publish(new ItemCraftRecipeMessage(this) { ItemId = ItemCraftRecipe.ItemId } );
                }
                else
                {
                    var viewParameter = new IapProductPanelViewModel.Parameters();
                    // The IAP panel is asked only for the missing gems; for example a cost of 9
                    // with 4 gems owned requests 5.
                    viewParameter.GemAmount = _requireGem - UserModel.UserData.UserGem;
                    viewParameter.ActionType = "buy_all_item";
                    viewParameter.SelectedProductType = "gem";
                    viewParameter.UpdateUIProcess = false;
                    ShowViewModel<IapProductPanelViewModel>(viewParameter);
                }
            }
        }


        void ConfirmBuyUserFactorySlot(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
            if (message.ButtonAction == "Confirm")
            {
                // The locked slot and its price are looked up again at confirm time rather than
                // carried over from the alert.
                UserFactorySlot userFactorySlot = UserModel.GetLockedUserFactorySlot (UserStructureId);
                var factorySlot = UserModel.GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);

                // Buys the slot when the model allows it; otherwise the IAP panel opens for the
                // gap between the slot price and the user's gems.
                if(UserModel.CanBuyUserFactorySlot(userFactorySlot.UserFactorySlotId))
                {
                    UserModel.BuyUserFactorySlot(userFactorySlot.UserFactorySlotId);
                }
                else
                {
                    var viewParameter = new IapProductPanelViewModel.Parameters();
                    viewParameter.GemAmount = factorySlot.BuyGem - UserModel.UserData.UserGem;
                    viewParameter.ActionType = "buy_slot";
                    viewParameter.SelectedProductType = "gem";
                    viewParameter.UpdateUIProcess = false;
                    ShowViewModel<IapProductPanelViewModel>(viewParameter);
                }
            }
        }
        
        void ConfirmAlertMessage(ButtonClickMessage message)
        {
            Unsubscribe(_onButtonClickedToken);
        }

        ICommand _selectItemCommand;
        public ICommand SelectItemCommand
        {
            get
            {
                return _selectItemCommand ?? (_selectItemCommand = new MvxCommand(DoSelectItem));
            }
        }

        private FactoryPanelViewModel _parent;
        void DoSelectItem()
        {
            // Locked recipes ignore selection; this is the same test as IsLocked but uses the
            // user's level at tap time.
            if (ItemCraftRecipe.UnlockLevel > UserModel.UserData.UserLevel)
                return;

            _parent.SelectItemCraftRecipe(ItemCraftRecipe.ItemId, true);
        }

        /// <summary>
        /// Token of the one ButtonClickMessage subscription opened by DoCannotCraft; each new alert
        /// overwrites it, and every handler unsubscribes it before doing anything else.
        /// </summary>
        MvxSubscriptionToken _onButtonClickedToken;


        /// <summary>
        /// ItemId is the key for GetItemCraftRecipe, and UserStructureId is the structure passed to
        /// the craft and slot checks.
        /// </summary>
        public class Parameters
        {
            public Parameters()
            {
            }
            public int ItemId { get; set; }
            public int UserStructureId { get; set; }
            public bool IsHinted { get; set; }
        }
    }
}
