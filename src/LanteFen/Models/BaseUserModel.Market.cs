/*
 * Handles the player's crafted factory output, the market stalls with their simulated sales and
 * hot-item bonuses, and part of the order board, within one part of a partial class. Catalog lists
 * and per-user lists load on first access and are cached in fields. User entities are stored with
 * Create, Save and Remove, and each change is announced through RaiseEvent. A market slot moves
 * from "locked" to "empty" when bought, to "occupied" when stocked, to "collectable" or "empty"
 * when sold out, and back to "empty" when collected; sales made while the player was away are
 * replayed by SimulateBuyItemFromMarket.
 */
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Services;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using EvdaFen.Data;
using EvdaFen.IO;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Sound;
using System.Linq;
using System;
using RAIN.Action;
using RAIN.Core;
using EvdaFen.Quest;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, IQuestService
    {

        #region UserFactoryItem

        /// <summary>
        /// Stores a new factory item for the structure and adds it to the cached list, then
        /// notifies listeners for that structure; the quantity is taken as given, without
        /// validation.
        /// </summary>
        public void EarnUserFactoryItem(int userStructureId, int itemId, int quantity)
        {
            Mvx.Resolve<IMvxSound>().Play("ClickLobby");

            // earn
            var uItem = new UserFactoryItem()
            {
                UserStructureId = userStructureId,
                ItemId = itemId,
                Quantity = quantity
            };
            // The record is stored before it joins the cached list and before the event fires, so
            // handlers reading UserFactoryItemList see an item that already has its stored state.
            uItem.Create();
            UserFactoryItemList.Add(uItem);

            // update event
            this.RaiseEvent<UserFactoryItemUpdatedEventArgs>(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
            {
                UserStructureId = userStructureId
            });
        }

        /// <summary>
        /// Moves a finished factory item into the inventory inside one transaction: it grants the
        /// item and the recipe's XP, deletes the factory record, raises the structure's update
        /// event and credits the "craft" quest.
        /// </summary>
        public void CollectUserFactoryItem(int userFactoryItemId, bool forceStorage = false)
        {
            var uItem = GetUserFactoryItem(userFactoryItemId);
            // The structure is looked up before the transaction only to supply its id for the
            // event.
            var uStructure = GetUserStructure(uItem.UserStructureId);

            TryRunInTransaction(() =>
            {
                // play voice over on first craft of the item
                var _item = GetItem(uItem.ItemId);
                // A null user item means the player holds no inventory entry for this item, which
                // is taken as its first craft; the test runs before EarnItem so it sees the state
                // before this collection.
                if (GetUserItem(uItem.ItemId) == null)
                {
                    if (_item.Edible)
                    {
                        IVoiceOverService.Play("ediblecraft");
                    }
                    else
                    {
                        IVoiceOverService.Play("nonediblecraft");
                    }
                }

                // earn
                this.EarnItem(uItem.ItemId, uItem.Quantity, true);

                // earn xp
                var recipe = GetItemCraftRecipe(uItem.ItemId);
                this.EarnXp(recipe.EarnXp);

                // The in-memory object keeps its ItemId and Quantity after removal, and the quest
                // update below still reads them.
                UserFactoryItemList.Remove(uItem);
                uItem.Remove();
                this.RaiseEvent<UserFactoryItemUpdatedEventArgs>(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
                {
                    UserStructureId = uStructure.UserStructureId,
                });

                // log quest
                UpdateUserDynamicQuestByType("craft", uItem.ItemId, uItem.Quantity);
            });
        }

        /// <summary>
        /// Deletes a factory item without any reward, using the same removal and event as
        /// collection.
        /// </summary>
        public void DiscardUserFactoryItem(int userFactoryItemId)
        {
            // get item
            var uItem = GetUserFactoryItem(userFactoryItemId);
            var uStructure = GetUserStructure(uItem.UserStructureId);

            // remove
            UserFactoryItemList.Remove(uItem);
            uItem.Remove();
            this.RaiseEvent<UserFactoryItemUpdatedEventArgs>(UserFactoryItemUpdated, new UserFactoryItemUpdatedEventArgs
            {
                UserStructureId = uStructure.UserStructureId,
            });
        }

        #endregion

        #region MarketSlot

        /// <summary>
        /// The slot definitions are fetched once through GetMarketSlotList and then served from
        /// _marketSlotList.
        /// </summary>
        [Preload]
        public IEnumerable<MarketSlot> MarketSlotList
        {
            get { return _marketSlotList ?? (_marketSlotList = GetMarketSlotList()); }
        }

        public MarketSlot GetMarketSlot(int marketSlotId)
        {
            // First throws InvalidOperationException when nothing matches, while the user-slot
            // lookups below return null instead.
            return MarketSlotList.First(x => x.MarketSlotId == marketSlotId);
        }

        public MarketSlot GetMarketSlot(int structureId, int slot)
        {
            return MarketSlotList.First(x => x.StructureId == structureId && x.Slot == slot);
        }

        public IEnumerable<MarketSlot> GetMarketSlotForStructure(int structureId)
        {
            return MarketSlotList.Where(x => x.StructureId == structureId);
        }

        #endregion

        #region UserMarketSlot

        /// <summary>
        /// The observable copy raises collection-change notifications when AddUserMarketSlot adds a
        /// slot.
        /// </summary>
        [Preload]
        public ObservableCollection<UserMarketSlot> UserMarketSlotList
        {
            get
            {
                if (_userMarketSlotList == null)
                {
                    ICollection<UserMarketSlot> _lUserMarketSlot = GetUserMarketSlotList();
                    _userMarketSlotList = new ObservableCollection<UserMarketSlot>(_lUserMarketSlot);
                }
                return _userMarketSlotList;
            }
        }

        public UserMarketSlot GetUserMarketSlot(int userMarketSlotId)
        {
            return UserMarketSlotList.FirstOrDefault(x => x.UserMarketSlotId == userMarketSlotId);
        }

        public UserMarketSlot GetUserMarketSlot(int structureId, int slot)
        {
            return UserMarketSlotList.FirstOrDefault(x => x.StructureId == structureId && x.Slot == slot);
        }

        public ObservableCollection<UserMarketSlot> GetUserMarketSlotListForStructure(int structureId)
        {
            // Returns a new snapshot collection: adding to or removing from it leaves
            // UserMarketSlotList unchanged, though the slot objects are shared.
            var list = new ObservableCollection<UserMarketSlot>(UserMarketSlotList.Where(x => x.StructureId == structureId).ToList());
            return list;
        }

        public UserMarketSlot GetLockedUserMarketSlot(int structureId)
        {
            // Returns null once every slot of the structure is unlocked.
            return UserMarketSlotList.Where(x => x.StructureId == structureId && x.Status == "locked").FirstOrDefault();
        }

        public void AddAllUserMarketSlot()
        {
            // All market-type structures are processed in a single transaction.
            TryRunInTransaction(() =>
            {
                foreach (var structure in StructureList.Where(x => x.StructureType == "market"))
                {
                    AddUserMarketSlotForStructure(structure.StructureId);
                }
            });
        }

        /// <summary>
        /// Creates one user slot per catalog slot and skips any that already exist, so repeated
        /// calls add nothing new. Slot 1 starts "empty" and higher slots start "locked"; for
        /// example, catalog slots 1, 2 and 3 become empty, locked and locked.
        /// </summary>
        public void AddUserMarketSlotForStructure(int structureId)
        {
            foreach (var ms in GetMarketSlotForStructure(structureId))
            {
                var status = "empty";
                if (ms.Slot > 1)
                    status = "locked";

                var ums = GetUserMarketSlot(structureId, ms.Slot);
                if (ums == null)
                {
                    AddUserMarketSlot(ms, status);
                }
            }
        }

        protected virtual UserMarketSlot AddUserMarketSlot(MarketSlot marketSlot, string status)
        {
            UserMarketSlot uMarketSlot = new UserMarketSlot()
            {
                StructureId = marketSlot.StructureId,
                Slot = marketSlot.Slot,
                Status = status,
            };
            // The slot is stored first and then added, so the bound collection only ever shows
            // stored slots.
            uMarketSlot.Create();
            UserMarketSlotList.Add(uMarketSlot);
            return uMarketSlot;
        }

        public bool CanBuyUserMarketSlot(int userMarketSlotId)
        {
            // An unknown id gives a null slot, and the next line then throws.
            var umSlot = GetUserMarketSlot(userMarketSlotId);
            var mSlot = GetMarketSlot(umSlot.StructureId, umSlot.Slot);
            return CanSpendGem(mSlot.BuyGem);
        }

        /// <summary>
        /// Charges the slot's gem price and sets the slot to "empty". It does not test
        /// affordability or the current status; CanBuyUserMarketSlot does that check separately.
        /// </summary>
        public void BuyUserMarketSlot(int userMarketSlotId)
        {
            var umSlot = GetUserMarketSlot(userMarketSlotId);
            var mSlot = GetMarketSlot(umSlot.StructureId, umSlot.Slot);
            TryRunInTransaction(delegate
            {
                // Statistics logging is posted to the main thread, while the gem spend and the
                // save stay inside the transaction.
                InvokeOnMainThread(delegate
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.buyMarketSlot, mSlot.BuyGem);
                    IStatisticsService.LogIapActionSequence("gem", 0, "market_add_slot_" + umSlot.Slot, mSlot.BuyGem);
                });
                SpendGem(mSlot.BuyGem, "MarketBuy");
                umSlot.Status = "empty";
                umSlot.Save();
            });
            // The event is raised after the transaction block has finished.
            this.RaiseEvent<UserMarketSlotUpdatedEventArgs>(UserMarketSlotUpdated, new UserMarketSlotUpdatedEventArgs
            {
                UserMarketSlotId = umSlot.UserMarketSlotId,
                StructureId = umSlot.StructureId
            });
        }

        public void AssignItemToUserMarketSlot(int userMarketSlotId, int itemId, int quantity)
        {
            var umSlot = GetUserMarketSlot(userMarketSlotId);
            var userItem = GetUserItem(itemId);

            // Stocking happens only when the slot is empty, the item is owned and enough units are
            // held; otherwise the call does nothing.
            if (umSlot.Status == "empty" && userItem != null && userItem.Quantity >= quantity)
            {
                TryRunInTransaction(delegate
                {
                    // change user item
                    userItem.Quantity -= quantity;
                    userItem.Save();
                    this.RaiseEvent<UserItemQuantityChangedEventArgs>(UserItemQuantityChanged, new UserItemQuantityChangedEventArgs
                    {
                        ItemId = itemId,
                        QuantityChange = -quantity,
                    });

                    // update market
                    umSlot.Status = "occupied";
                    umSlot.ItemId = itemId;
                    umSlot.Quantity = quantity;

                    // apply hot
                    if (UserData.MarketHotItemId > 0)
                    {
                        // When the current hot item matches the stocked item, the slot records its
                        // id. The sale multipliers then come from that record until the stock
                        // sells out, even if the hot item changes later.
                        var hot = GetMarketHotItem(UserData.MarketHotItemId);
                        if (umSlot.ItemId == hot.ItemId)
                        {
                            umSlot.MarketHotItemId = hot.MarketHotItemId;
                        }
                    }
                    umSlot.Save();
                    this.RaiseEvent<UserMarketSlotUpdatedEventArgs>(UserMarketSlotUpdated, new UserMarketSlotUpdatedEventArgs
                    {
                        UserMarketSlotId = umSlot.UserMarketSlotId,
                        StructureId = umSlot.StructureId,
                    });
                });
            }
        }

        /// <summary>
        /// Simulates one customer. Ordering by random numbers shuffles the stocked slots, so one is
        /// picked at random. One unit is sold, and its coin and XP are added to the slot's pending
        /// totals rather than to the player.
        /// </summary>
        public void BuyItemFromUserMarketSlot()
        {
            var umSlot = UserMarketSlotList.Where(x => x.Quantity > 0 && x.Status == "occupied").OrderBy(x => _random.Next()).FirstOrDefault();
            if (umSlot != null && umSlot != null && umSlot.Status == "occupied" && umSlot.Quantity > 0)
            {
                // UpdateLock stops this sale from interleaving with CollectUserMarketSlot on the
                // same slot.
                lock (umSlot.UpdateLock)
                {
                    var item = GetItem(umSlot.ItemId);
                    var hot = umSlot.MarketHotItemId <= 0 ? null : GetMarketHotItem(umSlot.MarketHotItemId);
                    // Both values scale SellCoin, and the cast truncates: with SellCoin 10,
                    // CoinMultiplier 1.25 and XpMultiplier 2, the sale adds 12 coin and 20 XP.
                    // Without a hot item, each adds 10.
                    int addCoin = (int)(item.SellCoin * (hot == null ? 1 : hot.CoinMultiplier));
                    int addXp = (int)(item.SellCoin * (hot == null ? 1 : hot.XpMultiplier));
                    umSlot.CollectCoin += addCoin;
                    umSlot.CollectXp += addXp;

                    if (umSlot.Quantity > 0)
                    {
                        umSlot.Quantity--;
                        // At zero stock the hot link is cleared, and the slot becomes
                        // "collectable" if coin has built up, otherwise "empty". ItemId stays set
                        // until collection.
                        if (umSlot.Quantity == 0)
                        {
                            umSlot.MarketHotItemId = 0;
                            if (umSlot.CollectCoin > 0)
                                umSlot.Status = "collectable";
                            else
                                umSlot.Status = "empty";
                        }
                    }
                    umSlot.Save();
                }

                this.RaiseEvent<UserMarketSlotUpdatedEventArgs>(UserMarketSlotUpdated, new UserMarketSlotUpdatedEventArgs
                {
                    UserMarketSlotId = umSlot.UserMarketSlotId,
                    StructureId = umSlot.StructureId,
                });
            }
        }

        /// <summary>
        /// Zeroes the slot's pending totals, clears its item and sets it to "empty". The coin and
        /// XP are not added here; they are passed on only in the UserMarketSlotCollected event
        /// arguments.
        /// </summary>
        public void CollectUserMarketSlot(int userMarketSlotId)
        {
            var umSlot = GetUserMarketSlot(userMarketSlotId);
            if (umSlot != null && umSlot.Status == "collectable")
            {
                lock (umSlot.UpdateLock)
                {

                    // collect
                    int addCoin = umSlot.CollectCoin;
                    int addXp = umSlot.CollectXp;
                    umSlot.ItemId = 0;
                    umSlot.CollectCoin = 0;
                    umSlot.CollectXp = 0;
                    umSlot.Status = "empty";
                    umSlot.Save();

                    // broadcast
                    this.RaiseEvent<UserMarketSlotCollectedEventArgs>(UserMarketSlotCollected, new UserMarketSlotCollectedEventArgs
                    {
                        UserMarketSlotId = umSlot.UserMarketSlotId,
                        StructureId = umSlot.StructureId,
                        EarnCoin = addCoin,
                        EarnXp = addXp,
                    });
                }
            }
        }

        public bool HasCollectableUserMarketSlot(int structureId)
        {
            return UserMarketSlotList.Count(x => x.StructureId == structureId && x.Status == "collectable") > 0;
        }

        public void SimulateBuyItemFromMarket(DateTime signOut, DateTime now)
        {
            // Each full 360 seconds away buys one unit. For example, 3600 seconds gives up to 10
            // sales, stopping early once no stock is left. A now earlier than signOut gives a
            // count of zero or less, so no sales happen.
            float dist = (float)(now - signOut).TotalSeconds;
            for (long t = (long)((float)dist / 360f); t > 0 && MarketHasItem(); t--)
            {
                BuyItemFromUserMarketSlot();
            }
        }

        public bool MarketHasItem()
        {
            // Returns false when the user owns no market structure; otherwise any stocked slot in
            // any structure counts.
            var structure = GetUserStructureOfType("market");
            if (structure == null)
                return false;

            return UserMarketSlotList.Count(x => x.Quantity > 0) > 0;
        }

        #endregion

        #region MarketHotItem

        [Preload]
        public IEnumerable<MarketHotItem> MarketHotItemList
        {
            get { return _marketHotItemList ?? (_marketHotItemList = GetMarketHotItemList()); }
        }

        public MarketHotItem GetMarketHotItem(int marketHotItemId)
        {
            // Throws if the id is missing, which BuyItemFromUserMarketSlot relies on never
            // happening for a stored MarketHotItemId.
            return MarketHotItemList.First(x => x.MarketHotItemId == marketHotItemId);
        }

        #endregion

        #region TimeLimitOrdersNoun

        [Preload]
        public IEnumerable<TimeLimitOrdersNoun> TimeLimitOrdersNounList
        {
            get { return _timeLimitOrdersNounList ?? (_timeLimitOrdersNounList = GetTimeLimitOrdersNounList()); }
        }

        public TimeLimitOrdersNoun GetTimeLimitOrdersNoun(int timeLimitOrdersNounId)
        {
            return TimeLimitOrdersNounList.First(x => x.TimeLimitOrdersNounId == timeLimitOrdersNounId);
        }

        /// <summary>
        /// Picks uniformly among nouns with LevelShowFrom at or below the level. If none qualify,
        /// _random.Next(0) returns 0 and ElementAt(0) throws ArgumentOutOfRangeException.
        /// </summary>
        public TimeLimitOrdersNoun GetTimeLimitOrdersNounRandomByLevel(int level)
        {
            var list = TimeLimitOrdersNounList.Where(x => x.LevelShowFrom <= level).ToList();
            return list.ElementAt(_random.Next(list.Count()));
        }

        #endregion

        #region UserBoardOrder

        [Preload]
        public ObservableCollection<UserBoardOrder> UserBoardOrderList
        {
            get
            {
                if (_userBoardOrderList == null)
                {
                    var _lUserBoardOrder = GetUserBoardOrderList();
                    _userBoardOrderList = new ObservableCollection<UserBoardOrder>(_lUserBoardOrder);
                }
                return _userBoardOrderList;
            }
        }

        public UserBoardOrder GetUserBoardOrder(int index)
        {
            // Orders are found by their board position Index, not by their place in the list.
            return UserBoardOrderList.FirstOrDefault(x => x.Index == index);
        }

        public int GetNonRejectableOrderCount()
        {
            return UserBoardOrderList.Count(x => x.NonRejectable);
        }

        public bool IsItemFeasible(int itemId)
        {
            Item item = GetItem(itemId);
            UserItem uItem = GetUserItem(itemId);

            // Example: at level 10 with EffortValue 3, the ceiling of 3.33 is 4 and half of that
            // floors to 2, so the item counts as feasible only when more than 2 units are held.
            // With EffortValue 4, the ceiling of 2.5 is 3 and remit is 1, which again needs more
            // than 2.
            int maxWithEffortQ = (int)Math.Ceiling((float)UserData.UserLevel / (float)item.EffortValue);
            int remit = (int)Math.Floor((float)(maxWithEffortQ * 0.5f));
            int uQ = uItem == null ? 0 : uItem.Quantity;
            bool result = uQ > (maxWithEffortQ - remit);
            return result;
        }

        /// <summary>
        /// Counts orders that can already be sold and returns true while that count is below the
        /// level's CompleteOrderCount.
        /// </summary>
        public bool CanAddCompleteUserBoardOrder()
        {
            var count = 0;
            foreach (var order in UserBoardOrderList)
            {
                if (CanSellUserBoardOrder(order.Index))
                {
                    count++;
                }
            }
            return count < GetLevelConfig(UserData.UserLevel).CompleteOrderCount;
        }

        /// <summary>
        /// Same rule for partially complete orders against PartialCompleteOrderCount.
        /// </summary>
        public bool CanAddPartialCompleteUserBoardOrder()
        {
            var count = 0;
            foreach (var order in UserBoardOrderList)
            {
                if (IsPartialCompleteUserBoardOrder(order.Index))
                {
                    count++;
                }
            }
            return count < GetLevelConfig(UserData.UserLevel).PartialCompleteOrderCount;
        }

        public int GetUserBoardOrderMax()
        {
            var config = GetLevelConfig(UserData.UserLevel);
            // The board size is the sum of the level's three order quotas.
            return config.CompleteOrderCount + config.PartialCompleteOrderCount + config.FarFromCompleteOrderCount;
        }

        /// <summary>
        /// Fills gaps only: each position from 1 to the maximum that has no order gets a generated
        /// one. Existing orders, and any with an Index above the maximum, are left unchanged.
        /// </summary>
        public void CheckGenerateUserBoardOrders()
        {
            var uborderMax = GetUserBoardOrderMax();
            for (int i = 1; i <= uborderMax; i++)
            {
                var userBoardOrder = GetUserBoardOrder(i);
                if (userBoardOrder == null)
                {
                    GenerateUserBoardOrder(i);
                }
            }
        }

        #endregion
    }
}
