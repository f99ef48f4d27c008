/*
 * Tracks the player's item inventory and the crafting slots of factory structures, keeping lazily
 * loaded in-memory lists in step with database rows through Create, Save and Remove. Items come in
 * through EarnItem, which first consumes a matching pending reward, updates or creates the
 * quantity row and rechecks quests. Items go out through SpendItem, and gem purchases are routed
 * through the same methods. Factory slots are synced against their definitions and bought from
 * "locked" to "empty". Crafting fills the first empty slot as "started" or queued "waiting", and
 * waiting items are later shifted down toward slot 1 and started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using LanteFen.Models.DB;
using LanteFen.Services;
using EvdaFen.Data;
using EvdaFen.IO;
using Cirrious.CrossCore;
using EvdaFen.Quest;
using System.Threading;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, EvdaFen.Quest.IQuestService
    {
        #region Item and Craft
        /// <summary>
        /// Loaded from GetUserItemList on first read and cached, so every later read returns the
        /// same ObservableCollection; EarnItem adds to it, so bound listeners see new items.
        /// </summary>
        [Preload]
        public ObservableCollection<UserItem> UserItemList
        {
            get
            {
                if (_userItemList == null)
                {
                    var list = GetUserItemList();
                    _userItemList = new ObservableCollection<UserItem>(list);
                }

                return _userItemList;
            }
        }

        /// <summary>
        /// Linear search by item id that returns null only if the player never earned the item,
        /// since SpendItem leaves zero-quantity rows in place.
        /// </summary>
        public UserItem GetUserItem(int itemId)
        {
            return UserItemList.FirstOrDefault(x => x.ItemId == itemId);
        }

        /// <summary>
        /// The decision comes only from comparing the summed quantity of all held items with
        /// UserData.StorageCount; for example, 50 held against a capacity of 50 gives false.
        /// </summary>
        public bool CanEarnItem(int itemId, int quantity)
        {
            Item item = GetItem(itemId);
            bool hasEnoughStorageSpace = true;
            if (GetStorageUserItemCount() >= GetStorageCapacity()) {
                hasEnoughStorageSpace = false;
            }
            return hasEnoughStorageSpace;
        }

        /// <summary>
        /// Reward cleanup, the quantity update and the quest check share one transaction, and the
        /// events fire after it. For example, holding 3 and earning 2 saves 5 and reports a change
        /// of +2.
        /// </summary>
        public void EarnItem(int itemId, int quantity, bool showStorageHint = false)
        {
            TryRunInTransaction(() =>
            {
                // At most one pending reward is consumed per call; the expansion reward is checked
                // only when no rare reward matched.
                if (!CheckRemoveRareItemReward(itemId))
                {
                    CheckRemoveExpansionItemReward(itemId);
                }

                UserItem userItem = GetUserItem(itemId);

                // A new row is persisted with Create and added to the cached list so later
                // GetUserItem calls find it; NewUserItemAdded fires only in this branch.
                if (userItem == null)
                {
                    userItem = new UserItem()
                    {
                        ItemId = itemId,
                        Quantity = quantity
                    };

                    userItem.Create();
                    UserItemList.Add(userItem);
                    RaiseEvent<NewUserItemAddedEventArgs>(NewUserItemAdded, new NewUserItemAddedEventArgs() { ItemId = itemId });
                }
                else
                {
                    // The read-add-save happens under the item's UpdateLock so two concurrent
                    // earns of the same item cannot both read the old quantity.
                    lock (userItem.UpdateLock)
                    {
                        userItem.Quantity += quantity;
                        userItem.Save();
                    }
                }

                // Runs after the quantity is saved, so quests tied to this item see the new count.
                CheckAndFinishUserQuestsByItemId(itemId);
            });

            // Raised once per call with the requested quantity, whether the row was new or
            // existing.
            RaiseEvent<UserItemQuantityChangedEventArgs>(UserItemQuantityChanged, new UserItemQuantityChangedEventArgs() { ItemId = itemId, QuantityChange = quantity });
            if (showStorageHint)
            {
                RaiseEvent<UserItemStorageHintEventArgs>(UserItemStorageHint, new UserItemStorageHintEventArgs());
            }
        }

        /// <summary>
        /// An entry matches when its ItemId equals the item and its level and xp threshold is
        /// reached. At user level 5 with 100 xp, entries at level 4 or at level 5 with xp up to 100
        /// match, but level 5 with xp 101 or level 6 do not. The first match is removed and true is
        /// returned.
        /// </summary>
        private bool CheckRemoveRareItemReward(int itemId)
        {
            var item = GetItem(itemId);
            var questItemRewardList = GetUserRareItemRewardList();
            var questReward = questItemRewardList.Where(x => x.ItemId == itemId && 
                (x.Level < UserData.UserLevel || (x.Level == UserData.UserLevel && x.Xp <= UserData.UserXp))).FirstOrDefault();

            if (questReward != null)
            {
                RemoveUserRareItemReward(questReward.UserRareItemRewardId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same level and xp threshold rule as the rare reward check, but to expansion
        /// reward entries.
        /// </summary>
        private bool CheckRemoveExpansionItemReward(int itemId)
        {
            var item = GetItem(itemId);
            var expansionItemRewardList = GetUserExpansionItemReward();
            var expansionReward = expansionItemRewardList.Where(x => x.ItemId == itemId && 
                (x.Level < UserData.UserLevel || (x.Level == UserData.UserLevel && x.Xp <= UserData.UserXp))).FirstOrDefault();

            if (expansionReward != null)
            {
                RemoveUserExpansionItemReward(expansionReward.UserExpansionItemRewardId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The cost is BuyGem times quantity, so 15 gems times 3 is 45. If the gems cannot be
        /// spent, nothing is bought and no event is raised.
        /// </summary>
        public void BuyItemWithGem(int itemId, int quantity)
        {            
            Item item = GetItem(itemId);
            int currentQuantity = quantity;

            TryRunInTransaction(() =>
            {
                if (CanSpendGem(item.BuyGem * currentQuantity))
                {
                    SpendGem(item.BuyGem * currentQuantity, "BuyItemGem");
                    EarnItem(itemId, quantity);
                }
            });
        }

        /// <summary>
        /// False when the player has no row for the item or holds fewer than requested; a quantity
        /// of 0 is true whenever a row exists.
        /// </summary>
        public bool CanSpendItem(int itemId, int quantity)
        {
            UserItem userItem = GetUserItem(itemId);
            
            return userItem != null && userItem.Quantity >= quantity;
        }

        /// <summary>
        /// Quantity is clamped at zero and the row is kept. Spending 5 while holding 2 saves 0, but
        /// the event still reports -5, the requested amount.
        /// </summary>
        public void SpendItem(int itemId, int quantity)
        {
            UserItem userItem = GetUserItem(itemId);

            lock (userItem.UpdateLock)
            {
                userItem.Quantity -= quantity;
                if (userItem.Quantity < 0)
                {
                    userItem.Quantity = 0;
                }

                userItem.Save();
            }

            RaiseEvent<UserItemQuantityChangedEventArgs>(UserItemQuantityChanged, new UserItemQuantityChangedEventArgs()
            { 
                ItemId = itemId, 
                QuantityChange = -quantity 
            });
        }

        /// <summary>
        /// Returns the item's description for items typed "expansion" and an empty string for every
        /// other type.
        /// </summary>
        public string GetRareItemUpgradeMessage(int itemId)
        {
            var item = GetItem(itemId);
            if (item.ItemType != "expansion")
            {
                return String.Empty;
            }
            return item.ItemDescription;
        }

        /// <summary>
        /// True exactly when the item's ItemType is "notinuse".
        /// </summary>
        public bool IsNotInUseItem(int itemId)
        {
            Item item = GetItem(itemId);
            if (item.ItemType == "notinuse")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Filters item definitions by excluding the "nonrecycle" type; GetStorageUserItemList does
        /// not apply this filter to held items.
        /// </summary>
        public IEnumerable<Item> GetStorageItemList()
        {
            return ItemList.Where(x => x.ItemType != "nonrecycle");
        }

        public IEnumerable<UserItem> GetStorageUserItemList()
        {
            return UserItemList;
        }

        /// <summary>
        /// Counts units, not distinct items: holding 3 of one item and 4 of another gives 7.
        /// </summary>
        public int GetStorageUserItemCount() 
        {
            var storageList = GetStorageUserItemList();

            int count = 0;
            foreach (UserItem userItem in storageList)
            {
                count += userItem.Quantity;
            }

            return count;
        }

        /// <summary>
        /// Read from UserData on every call, so it reflects storage upgrades at once.
        /// </summary>
        public int GetStorageCapacity()
        {
            return UserData.StorageCount;
        }
        #endregion

        #region Structure Factory
        /// <summary>
        /// Slot definitions loaded once from GetFactorySlotList and cached for every lookup below.
        /// </summary>
        [Preload]
        public IEnumerable<FactorySlot> FactorySlotList
        {
            get
            {
                if (_factorySlotList == null)
                {
                    _factorySlotList = GetFactorySlotList();
                }

                return _factorySlotList;
            }
        }

        /// <summary>
        /// First throws InvalidOperationException for an unknown id, whereas the structure-and-slot
        /// overload returns null.
        /// </summary>
        public FactorySlot GetFactorySlot(int factorySlotId)
        {
            return FactorySlotList.First(x => x.FactorySlotId == factorySlotId);
        }

        /// <summary>
        /// Returns null when the structure defines no such slot number;
        /// AddUserFactorySlotForStructure uses that null to find user slots whose definition is
        /// gone.
        /// </summary>
        public FactorySlot GetFactorySlot(int structureId, int slot)
        {
            return FactorySlotList.FirstOrDefault(x => x.StructureId == structureId && x.Slot == slot);
        }

        public IEnumerable<FactorySlot> GetFactorySlotForStructure(int structureId)
        {
            return FactorySlotList.Where(x => x.StructureId == structureId);
        }

        /// <summary>
        /// Cached player slot rows; AddUserFactorySlot and AddUserFactorySlotForStructure add to
        /// and remove from this collection directly, alongside the database rows.
        /// </summary>
        [Preload]
        public ICollection<UserFactorySlot> UserFactorySlotList
        {
            get
            {
                if (_userFactorySlotList == null)
                {
                    _userFactorySlotList = GetUserFactorySlotList();
                }

                return _userFactorySlotList;
            }
        }

        public UserFactorySlot GetUserFactorySlot(int userFactorySlotId)
        {
            return UserFactorySlotList.FirstOrDefault(x => x.UserFactorySlotId == userFactorySlotId);
        }

        public UserFactorySlot GetUserFactorySlot(int userStructureId, int slot)
        {
            return UserFactorySlotList.FirstOrDefault(x => x.UserStructureId == userStructureId && x.Slot == slot);
        }

        /// <summary>
        /// The first "locked" slot of that user structure, or null when none is locked.
        /// </summary>
        public UserFactorySlot GetLockedUserFactorySlot(int userStructureId)
        {
            return UserFactorySlotList.Where(x => x.UserStructureId == userStructureId && x.Status == "locked").FirstOrDefault();
        }

        /// <summary>
        /// Only "waiting" and "started" count as crafting; "empty" and "locked" slots do not.
        /// </summary>
        public bool HasCraftingUserFactorySlot(int userStructureId)
        {
            return UserFactorySlotList.Where(x => x.UserStructureId == userStructureId &&
                (x.Status == "waiting" || x.Status == "started")).Any();
        }

        /// <summary>
        /// Builds a new collection on each call, so adding or removing entries here leaves
        /// UserFactorySlotList unchanged, while status changes made through the shared slot objects
        /// do carry over.
        /// </summary>
        public ObservableCollection<UserFactorySlot> GetUserFactorySlotListForStructure(int userStructureId)
        {
            var userFactorySlotList =
                new ObservableCollection<UserFactorySlot>(UserFactorySlotList.Where(x => x.UserStructureId == userStructureId).ToList());

            return userFactorySlotList;
        }

        /// <summary>
        /// Syncs slots for every owned structure whose definition has type "factory", all inside
        /// one transaction.
        /// </summary>
        public void UpdateAllUserFactorySlot()
        {
            TryRunInTransaction(() =>
            {
                foreach (UserStructure userStructure in UserStructureList)
                {
                    if (GetStructure(userStructure.StructureId).StructureType == "factory")
                    {
                        AddUserFactorySlotForStructure(userStructure.StructureId, userStructure == null ? 0 : userStructure.UserStructureId);
                    }
                }
            });
        }

        /// <summary>
        /// Each defined slot without a player row gets one, "locked" when the slot has a gem price
        /// and "empty" otherwise. For example, slots 1 and 2 priced 0 and 20 become "empty" and
        /// "locked". A row found with UserStructureId 0 is attached to this user structure instead.
        /// </summary>
        public void AddUserFactorySlotForStructure(int structureId, int userStructureId)
        {
            foreach (FactorySlot factorySlot in GetFactorySlotForStructure(structureId))
            {
                string status = (factorySlot.BuyGem != 0) ? "locked" : "empty";
                UserFactorySlot userFactorySlot = GetUserFactorySlot(userStructureId, factorySlot.Slot);

                if (userFactorySlot == null)
                {
                    AddUserFactorySlot(factorySlot, userStructureId, status);
                }
                else if (userFactorySlot.UserStructureId == 0)
                {
                    userFactorySlot.UserStructureId = userStructureId;
                    userFactorySlot.Save();
                }
            }

            // Iterates a copy because the loop removes from UserFactorySlotList, and standard .NET
            // collections do not allow enumeration while they are being changed. This pass checks
            // every player slot, not just this structure's.
            var userFactorySlots = new List<UserFactorySlot>(UserFactorySlotList);
            foreach (var userFactorySlot in userFactorySlots)
            {
                if (GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot) == null)
                {
                    UserFactorySlotList.Remove(userFactorySlot);
                    userFactorySlot.Remove();
                }
            }
        }

        /// <summary>
        /// The new row has no ItemId yet; it is persisted with Create and then added to the cache
        /// so lookups find it.
        /// </summary>
        protected virtual UserFactorySlot AddUserFactorySlot(FactorySlot factorySlot, int userStructureId, string status)
        {
            UserFactorySlot userFactorySlot;
            userFactorySlot = new UserFactorySlot()
            {
                StructureId = factorySlot.StructureId,
                UserStructureId = userStructureId,
                Slot = factorySlot.Slot,
                Status = status
            };

            userFactorySlot.Create();
            UserFactorySlotList.Add(userFactorySlot);

            return userFactorySlot;
        }

        /// <summary>
        /// The price is the BuyGem of the slot definition matching this row's StructureId and Slot.
        /// </summary>
        public bool CanBuyUserFactorySlot(int userFactorySlotId)
        {
            UserFactorySlot userFactorySlot = GetUserFactorySlot(userFactorySlotId);
            FactorySlot factorySlot = GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);

            return CanSpendGem(factorySlot.BuyGem);
        }

        /// <summary>
        /// Inside the transaction, gem use is logged on the main thread, the gems are spent and the
        /// slot turns "empty", which makes it usable by CraftItem. The sequence label joins the
        /// sprite name, "_add_slot_" and the slot number, so sprite "mill" and slot 3 give
        /// "mill_add_slot_3".
        /// </summary>
        public void BuyUserFactorySlot(int userFactorySlotId)
        {
            UserFactorySlot userFactorySlot = GetUserFactorySlot(userFactorySlotId);
            FactorySlot factorySlot = GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);
            StructureRating factoryRating = GetStructureRating(userFactorySlot.StructureId, 1);

            TryRunInTransaction(delegate
            {
                InvokeOnMainThread(() =>
                {
                    var statisticsService = IStatisticsService;
                    statisticsService.LogGemUse(StatisticsService.GemAction.buyFactorySlot,
                        factorySlot.BuyGem, string.Empty, 0, string.Empty, string.Empty);
                    statisticsService.LogIapActionSequence("gem", 0, factoryRating.StructureSpriteName + "_add_slot_" + userFactorySlot.Slot.ToString(),
                        factorySlot.BuyGem, string.Empty);
                });

                SpendGem(factorySlot.BuyGem, "BuyFactorySlot");
                userFactorySlot.Status = "empty";
                userFactorySlot.Save();
            });

            RaiseEvent<UserFactorySlotUpdatedEventArgs>(UserFactorySlotUpdated, new UserFactorySlotUpdatedEventArgs()
                {
                    StructureId = userFactorySlot.StructureId,
                    Slot = userFactorySlot.Slot,
                    ItemId = userFactorySlot.ItemId,
                    Status = userFactorySlot.Status
                });
            // Called after the transaction and the event have finished.
            CommitDatabase();
        }

        /// <summary>
        /// Recipes loaded once from GetItemCraftRecipeList and cached; private, so callers go
        /// through the lookup methods.
        /// </summary>
        [Preload]
        private IEnumerable<ItemCraftRecipe> ItemCraftRecipeList
        {
            get
            {
                if (_itemCraftRecipeList == null)
                {
                    _itemCraftRecipeList = GetItemCraftRecipeList();
                }

                return _itemCraftRecipeList;
            }
        }

        /// <summary>
        /// The first recipe whose ItemId matches, or null when the item has no recipe.
        /// </summary>
        public ItemCraftRecipe GetItemCraftRecipe(int itemId)
        {
            return ItemCraftRecipeList.FirstOrDefault(x => x.ItemId == itemId);
        }

        public IEnumerable<ItemCraftRecipe> GetItemCraftRecipeListForStructure(int structureId)
        {
            return ItemCraftRecipeList.Where(x => x.StructureId == structureId);
        }

        /// <summary>
        /// Selects items by ItemOrderStructureId, which is a separate field from the recipe's
        /// StructureId used just above.
        /// </summary>
        public IEnumerable<Item> GetItemListForStructure(int structureId)
        {
            return ItemList.Where(x => x.ItemOrderStructureId == structureId);
        }

        [Preload]
        public IEnumerable<ItemCraftMaterial> ItemCraftMaterialList
        {
            get
            {
                if (_itemCraftMaterialList == null)
                {
                    _itemCraftMaterialList = GetItemCraftMaterialList();
                }

                return _itemCraftMaterialList;
            }
        }

        /// <summary>
        /// Gets the item craft material list for recipe using itemId
        /// </summary>
        /// <param name="itemId">ItemId of recipe</param>
        /// <returns>List of recipe material</returns>
        public IEnumerable<ItemCraftMaterial> GetItemCraftMaterialListForRecipe(int itemId)
        {
            // Matches on the crafted item's id; each returned row's MaterialItemId and Quantity
            // describe one ingredient.
            return ItemCraftMaterialList.Where(x => x.ItemId == itemId);
        }

        public ItemCraftMaterial GetItemCraftMaterial(int itemCraftMaterialId)
        {
            // First throws InvalidOperationException when no material row has this id.
            return ItemCraftMaterialList.First(x => x.ItemCraftMaterialId == itemCraftMaterialId);
        }

        public bool HasCraftMaterial(int itemId)
        {
            // Stops at the first ingredient the player cannot cover; a recipe with no material
            // rows gives true.
            foreach (ItemCraftMaterial itemCraftMaterial in GetItemCraftMaterialListForRecipe(itemId))
            {
                if (!CanSpendItem(itemCraftMaterial.MaterialItemId, itemCraftMaterial.Quantity))
                {
                    return false;
                }
            }
            return true;
        }

        public bool CanCraftItem(int itemId, int userStructureId)
        {
            CannotCraftItemReason reason;

            return CanCraftItem(itemId, userStructureId, out reason);
        }

        /// <summary>
        /// Every failing condition is OR-ed into reason, so several flags can be set at once. The
        /// slot check needs an "empty" slot; without one, NoFreeSlotCanUnlock is set when a
        /// "locked" slot exists and NoFreeSlot otherwise. A too-low level with all slots busy and
        /// one locked gives NotEnoughLevel plus NoFreeSlotCanUnlock.
        /// </summary>
        public bool CanCraftItem(int itemId, int userStructureId, out CannotCraftItemReason reason)
        {
            ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(itemId);
            reason = CannotCraftItemReason.None;

            if (UserData.UserLevel < itemCraftRecipe.UnlockLevel)
            {
                reason |= CannotCraftItemReason.NotEnoughLevel;
            }

            foreach (var itemCraftMaterial in GetItemCraftMaterialListForRecipe(itemId))
            {
                if (!CanSpendItem(itemCraftMaterial.MaterialItemId, itemCraftMaterial.Quantity))
                {
                    reason |= CannotCraftItemReason.NotEnoughItem;
                    // One shortfall already sets NotEnoughItem, so the remaining materials are not
                    // checked.
                    break;
                }
            }

            var userFactorySlotList = GetUserFactorySlotListForStructure(userStructureId);
            if (!userFactorySlotList.Any(x => x.Status == "empty"))
            {
                if (!userFactorySlotList.Any(x => x.Status == "locked"))
                {
                    reason |= CannotCraftItemReason.NoFreeSlot;
                }
                else
                {
                    reason |= CannotCraftItemReason.NoFreeSlotCanUnlock;
                }
            }

            return reason == CannotCraftItemReason.None;
        }

        /// <summary>
        /// Takes the first "empty" slot of the user structure and does nothing if there is none. It
        /// consumes the recipe materials and assigns the item. The craft starts at once when no
        /// other slot of the structure is started or waiting; otherwise it is queued as "waiting"
        /// with zero progress.
        /// </summary>
        public void CraftItem(int itemId, int userStructureId)
        {
            UserStructure userStructure = GetUserStructure(userStructureId);
            int structureId = GetStructureIdForCraftedItem(itemId);
            Structure structure = GetStructure(structureId);
            bool lockTaken = false;

            // Holding CraftLock keeps two concurrent crafts on one structure from claiming the
            // same empty slot; lockTaken makes the finally block release it only if it was
            // acquired.
            Monitor.Enter(userStructure.CraftLock, ref lockTaken);
            try
            {
                var userFactorySlot = GetUserFactorySlotListForStructure(userStructure.UserStructureId).FirstOrDefault(x => x.Status == "empty");
                if (userFactorySlot != null)
                {
                    FactorySlot factorySlot = GetFactorySlot(userFactorySlot.StructureId, userFactorySlot.Slot);

                    TryRunInTransaction(() =>
                    {
                        foreach (ItemCraftMaterial itemCraftMaterial in GetItemCraftMaterialListForRecipe(itemId))
                        {
                            SpendItem(itemCraftMaterial.MaterialItemId, itemCraftMaterial.Quantity);
                        }

                        userFactorySlot.ItemId = itemId;
                        // The chosen slot is still "empty" at this point, so it does not count
                        // itself as started.
                        if (!HasStartedUserFactorySlot(userFactorySlot.UserStructureId))
                        {
                            StartCraftProgress(userFactorySlot, CurrentGameTime);
                        }
                        else
                        {
                            userFactorySlot.ProcessProgress = 0;
                            userFactorySlot.Status = "waiting";
                            userFactorySlot.Save();
                        }
                    });

                    // Raised after the transaction with the slot's final status, either "started"
                    // or "waiting".
                    RaiseEvent<UserFactorySlotUpdatedEventArgs>(UserFactorySlotUpdated, new UserFactorySlotUpdatedEventArgs()
                    {
                        StructureId = userFactorySlot.StructureId,
                        Slot = userFactorySlot.Slot,
                        ItemId = itemId,
                        Status = userFactorySlot.Status
                    });
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(userStructure.CraftLock);
            }
        }

        private bool HasStartedUserFactorySlot(int userStructureId)
        {
            // True when any slot of the user structure is "started" or "waiting".
            return
                GetUserFactorySlotListForStructure(userStructureId).FirstOrDefault(x => 
                    x.Status == "started" || x.Status == "waiting") != null;
        }

        /// <summary>
        /// Starts the craft progress.
        /// </summary>
        /// <param name="userFactorySlot">User factory slot</param>
        /// <param name='startTime'>game local time when user start to craft</param>
        private void StartCraftProgress(UserFactorySlot userFactorySlot, float startTime)
        {
            // Speed-up is BoostRating times BoostMultiplier, applied only when the player owns a
            // "speed_up" boost for the structure and a matching boost definition exists. With a
            // period of 600, a rating of 2 and a multiplier of 0.1, the speed-up is 0.2 and
            // EndGameTime is start plus 480.
            bool lockTaken = false;
            Structure structure = GetStructure(userFactorySlot.StructureId);
            ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(userFactorySlot.ItemId);
            float speedUpPercentage = 0;

            UserStructureBoost userStructureBoost = UserStructureBoostList.Where(x => x.BoostType == "speed_up" &&
                x.StructureId == userFactorySlot.StructureId).FirstOrDefault();

            if (userStructureBoost != null)
            {
                StructureBoost structureBoost = StructureBoostList.Where(x => x.StructureId == userFactorySlot.StructureId && 
                    x.StructureBoostType == "speed_up").FirstOrDefault();
                
                if (structureBoost != null)
                {
                    speedUpPercentage = userStructureBoost.BoostRating * structureBoost.BoostMultiplier;
                }
            }

            // The timing fields and status are written and saved under the slot's UpdateLock so no
            // reader sees a half-started slot.
            Monitor.Enter(userFactorySlot.UpdateLock, ref lockTaken);
            try
            {
                userFactorySlot.ProcessProgress = 0;
                userFactorySlot.StartGameTime = startTime;
                userFactorySlot.EndGameTime = 
                    startTime + (itemCraftRecipe.CraftPeriod * (1 - speedUpPercentage));
                userFactorySlot.Status = "started";
                userFactorySlot.Save();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(userFactorySlot.UpdateLock);
            }
        }

        /// <summary>
        /// Shifts queued items down: each "waiting" slot whose next lower slot is "empty" moves its
        /// item there. Because the filter is evaluated lazily, with slots listed in ascending
        /// order, empty 1, waiting 2 and waiting 3 end up as 1 and 2 filled and 3 empty. Afterwards
        /// slot 1 is started if it holds a waiting item.
        /// </summary>
        private void StartNextWaitingUserFactorySlot(int userStructureId, float startCraftTime)
        {
            UserStructure userStructure = GetUserStructure(userStructureId);

            TryRunInTransaction(() =>
            {
                foreach (UserFactorySlot userFactorySlot in 
                    GetUserFactorySlotListForStructure(userStructureId).Where(x => x.Status == "waiting"))
                {
                    UserFactorySlot prevUserFactorySlot = 
                        GetUserFactorySlot(userStructureId, userFactorySlot.Slot - 1);

                    if (prevUserFactorySlot != null && prevUserFactorySlot.Status == "empty")
                    {
                        // Both slot locks are held, the lower slot's first, so neither slot is
                        // seen halfway through the move.
                        lock (prevUserFactorySlot.UpdateLock)
                        {
                            lock (userFactorySlot.UpdateLock)
                            {
                                prevUserFactorySlot.ItemId = userFactorySlot.ItemId;
                                prevUserFactorySlot.Status = userFactorySlot.Status;
                                prevUserFactorySlot.Save();

                                userFactorySlot.ItemId = 0;
                                userFactorySlot.Status = "empty";
                                userFactorySlot.Save();
                            }
                        }
                    }
                }
            });

            // Only slot 1 is started here, using the supplied time, and its progress is then
            // refreshed through UpdateUserFactorySlotCraftProgress.
            var userFactory = GetUserFactorySlot(userStructureId, 1);
            if (userFactory.ItemId > 0 && userFactory.Status == "waiting")
            {
                StartCraftProgress(userFactory, startCraftTime);
                UpdateUserFactorySlotCraftProgress(userFactory);
            }
        }

        /// <summary>
        /// True only for a "started" slot when the caller-supplied gem amount can be spent; the
        /// rush price comes in as currentRushGem and is not computed here.
        /// </summary>
        public bool CanRushUserFactorySlot(int userFactorySlotId, int currentRushGem)
        {
            UserFactorySlot userFactorySlot = GetUserFactorySlot(userFactorySlotId);
            if (userFactorySlot.Status != "started")
            {
                return false;
            }
            
            ItemCraftRecipe itemCraftRecipe = GetItemCraftRecipe(userFactorySlot.ItemId);

            if (!CanSpendGem(currentRushGem))
            {
                return false;
            }

            return true;
        }
        #endregion
        
    }
}
