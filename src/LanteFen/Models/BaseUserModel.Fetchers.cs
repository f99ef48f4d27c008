/*
 * Manages the order-boat "fetcher" attached to a structure: a persistent UserFetcher row plus five
 * UserFetcherSlot rows ("carts"), each holding a requested item and a reward item.
 * CreateFetcherRequestItemObjectList rolls new requests, GetFetcherItemObjecList turns stored
 * slots into FetcherItemObject views, and UpdateFetcherItemObjectList writes views back in one
 * transaction. The fetcher moves idle → sent → back through UpdateUserFetcherState, with
 * UpdateFetcherTime or RushUserFetcher counting down the trip. The counters _totalCart,
 * _loadedCart and _rewardCollectedCart are reset by GetFetcherItemObjecList and bumped by
 * GetFetcherItemObject, so IsAllSlotLoaded and IsAllSlotRewardCollected are only meaningful after
 * a list rebuild. The file also holds lazily built event objects and cached item lookups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using LanteFen.Services;
using LanteFen.ViewModels;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// Returns 0 for item id 0, for an item that is not found, and for any status other than
        /// "idle" or "reward". Otherwise the XP is multiplier × quantity × ItemOrderXp, cast to
        /// int, which drops the fraction: multiplier 1.5, quantity 3 and ItemOrderXp 5 give 22.5,
        /// returned as 22.
        /// </summary>
        protected int GetRewardXp(int itemId, int itemQuantity, string fetcherSlotStatus)
        {
            int rewardXp = 0;

            // The early return keeps id 0 away from GetItem, which would log a warning and then
            // find no match.
            if (itemId == 0)
            {
                EvdaFenDebugTrace.Trace(GetType().Name,
                    "<size=20><color=orange>GetRewardCoin : {0} item - Fail</color></size>", itemId);
                return 0;
            }

            // GetItem(int) uses First, so an id with no matching item throws
            // InvalidOperationException before the null check below is reached.
            Item item = GetItem(itemId);

            if (item == null)
            {
                EvdaFenDebugTrace.Trace(GetType().Name,
                    "<size=20><color=orange>GetRewardCoin : {0} item - Fail</color></size>", itemId);
                return 0;
            }

            bool itemIsRaw = item.ItemType == "raw";
            float Multiplier = GeneralConfig.BoatRewardXpMultiplier;

            switch (fetcherSlotStatus)
            {
                case "idle":
                    if (!itemIsRaw)
                    {
                        Multiplier = GeneralConfig.BoatRewardXpMultiplier;
                    }

                    rewardXp = (int)(Multiplier*itemQuantity*item.ItemOrderXp);
                    break;

                case "reward":
                    if (itemIsRaw)
                    {
                        Multiplier = GeneralConfig.BoatRewardXpMultiplier;
                    }
                    else
                    {
                        Multiplier = GeneralConfig.BoatRewardXpMultiplier;
                    }

                    rewardXp = (int)(Multiplier * itemQuantity * item.ItemOrderXp);
                    break;
            }

            return rewardXp;
        }

        /// <summary>
        /// Reward chance rows are keyed by the total number of carts on a boat, so the caller
        /// passes raw plus crafted carts together.
        /// </summary>
        protected List<FetcherRewardChance> GetFetcherRewardChanceListByTotalCart(int totalCart)
        {
            return FetcherRewardChanceList.Where(x => x.TotalCart == totalCart).ToList();
        }


        /// <summary>
        /// Grants the slot's reward item, marks the slot "reward_collected" and saves and commits
        /// it through UpdateUserFetcherSlot. The counter is bumped here so IsAllSlotRewardCollected
        /// reflects the collection without rebuilding the list.
        /// </summary>
        public void EarnRewardItemBySlot(FetcherItemObject fetcherItemObject, int slot)
        {
            EarnItem(fetcherItemObject.RewardItemId, fetcherItemObject.RewardItemQuantity, false);
            fetcherItemObject.SlotState = "reward_collected";
            UpdateUserFetcherSlot(fetcherItemObject);
            _rewardCollectedCart++;
        }

        /// <summary>
        /// True only when the loaded count equals the total counted in the last
        /// GetFetcherItemObjecList call; with no carts counted, both are 0 and this returns true.
        /// </summary>
        public bool IsAllSlotLoaded()
        {
            bool isAllSlotLoaded = false;

            if (_loadedCart == _totalCart)
            {
                isAllSlotLoaded = true;
            }

            return isAllSlotLoaded;
        }

        /// <summary>
        /// Uses &gt;= because _rewardCollectedCart is raised both while building the list and by
        /// EarnRewardItemBySlot, so it can pass _totalCart between rebuilds.
        /// </summary>
        public bool IsAllSlotRewardCollected()
        {
            bool isTotalRewardCartCollected = false;

            if (_rewardCollectedCart >= _totalCart)
            {
                isTotalRewardCartCollected = true;
            }

            return isTotalRewardCartCollected;

        }


        /// <summary>
        /// Marks the fetcher "sent" and sets both remaining and total trip time from the boat for
        /// the player's level. If no boat matches, the state changes but no time is set or saved
        /// here; UpdateUserFetcherState saves the fetcher afterwards.
        /// </summary>
        protected void SendFetecher(int userFetcherId)
        {
            UserFetcher userFetcher = UserFetcherList.FirstOrDefault(x => x.UserFetcherId == userFetcherId);

            if (userFetcher != null)
            {
                float maximumTimePercenatge = 1;

                userFetcher.State = "sent";
                OrderBoat orderBoat = GetOrderBoatByLevel(UserData.UserLevel);

                if (orderBoat != null)
                {
                    int boatMinTime = orderBoat.BoatMinTime;
                    int boatMaxTime = orderBoat.BoatMaxTime;

                    // Random.Next excludes its upper bound, so BoatMinTime 600 and BoatMaxTime 900
                    // give a trip of 600 to 899; the 1.0 factor leaves the value unchanged.
                    int time = Mathf.RoundToInt(maximumTimePercenatge*_Random.Next(boatMinTime, boatMaxTime));

                    userFetcher.RemainActionTime = time;
                    userFetcher.TotalActionTime = time;
                    userFetcher.Save();
                }
            }

            // After each send, the structure's session is checked so a session older than the
            // boat's reset time starts over.
            IsFetcherOverTime(userFetcher.StructureId);
        }

        

        /// <summary>
        /// Raises a spawn event for the "OrderBoat" vehicle at tier 1, with a begin play time of 0,
        /// for listeners that show the boat arriving.
        /// </summary>
        public void ReturnFetecher(int userFetcherId)
        {
            this.RaiseEvent(VehicleSpawned, new VehicleSpawnedEventArgs {VehicleName = "OrderBoat", BeginPlayTime = 0, Tier = 1});  

        }

        public void SendingFetecher(int userFetcherId)
        {
            this.RaiseEvent(VehicleLeave, new VehicleLeaveEventArgs {VehicleName = "OrderBoat"});
        }

        /// <summary>
        /// Resets the structure session when the time since its LastStartTime exceeds the boat's
        /// BoatSessionResetTime. Example: LastStartTime 1000, CurrentGameTime 5000 and reset time
        /// 3600 give 4000 &gt; 3600, so the session is reset.
        /// </summary>
        protected void IsFetcherOverTime(int structureId)
        {
            UserStructureSession structureSession = GetUserStructureSessionByStructureId(structureId);
            OrderBoat orderBoat = GetOrderBoatByLevel(UserData.UserLevel);

            if (orderBoat != null && CurrentGameTime - structureSession.LastStartTime > orderBoat.BoatSessionResetTime)
            {
                ResetUserStructureSessionByStructureId(structureId);
            }
        }

        /// <summary>
        /// Convenience overload that unpacks a stored slot row into the full overload.
        /// </summary>
        public FetcherItemObject GetFetcherItemObject(UserFetcherSlot userFetcherSlot)
        {
            return GetFetcherItemObject(userFetcherSlot.RequestItemId, userFetcherSlot.RequestItemQuantity,
                userFetcherSlot.RewardItemId, userFetcherSlot.RewardItemQuantity, userFetcherSlot.State,
                userFetcherSlot.Slot, userFetcherSlot.UserFetcherId);
        }

        /// <summary>
        /// Builds a view of one slot and, as a side effect, advances the shared cart counters. A
        /// fetcher with userFetcherId must exist in UserFetcherList, because its StructureId is
        /// read without a null check.
        /// </summary>
        public FetcherItemObject GetFetcherItemObject(int requestItemtemId, int requestItemQuantity, int rewardItemId,
            int rewardItemQuantity, string fetcherSlotStatus, int userFetcherSlot, int userFetcherId)
        {
            FetcherItemObject fetcherItemObject = new FetcherItemObject();


            fetcherItemObject.RequestItemId = requestItemtemId;
            fetcherItemObject.RequestItemQuantity = requestItemQuantity;
            fetcherItemObject.RewardItemId = rewardItemId;
            fetcherItemObject.RewardItemQuantity = rewardItemQuantity;
            fetcherItemObject.Slot = userFetcherSlot;
            fetcherItemObject.SlotState = fetcherSlotStatus;
            fetcherItemObject.UserFetcherId = userFetcherId;
            // An item id of 0 marks an empty side of the slot, so spend and earn checks are
            // skipped and reported as false.
            fetcherItemObject.CanSpendItem = requestItemtemId != 0 ? CanSpendItem(requestItemtemId, requestItemQuantity) : false;
            fetcherItemObject.CanEarnItem = rewardItemId != 0 ? CanEarnItem(rewardItemId, rewardItemQuantity) : false;


            UserFetcher userFetcher = GetUserFetcher(userFetcherId);

            fetcherItemObject.StructureId = userFetcher.StructureId;

            // Both multipliers are 1, so the RoundToInt calls below pass the integer rewards
            // through unchanged.
            float Multiplier = 1f;
            float XpMultiplier = 1f;

            switch (fetcherSlotStatus)
            {
                // Only "loaded" and "reward_collected" touch the counters; "idle" and "reward"
                // instead fill in coin and XP previews.
                case "loaded":
                    _loadedCart++;
                    break;

                case "idle":
                    // An idle slot previews what delivering the requested item is worth, so coins
                    // and XP come from the request item and quantity.
                    fetcherItemObject.RewardCoins =
                        Mathf.RoundToInt(Multiplier *
                                         GetRewardCoin(fetcherItemObject.RequestItemId, requestItemQuantity));

                    fetcherItemObject.RewardXp =
                        Mathf.RoundToInt(XpMultiplier *
                                         GetRewardXp(fetcherItemObject.RequestItemId, requestItemQuantity,
                                             fetcherSlotStatus));

                    break;

                // A slot in "reward" previews the reward item instead, passing the reward id and
                // quantity.
                case "reward":
                    fetcherItemObject.RewardCoins =
                        Mathf.RoundToInt(Multiplier * GetRewardCoin(fetcherItemObject.RewardItemId, rewardItemQuantity));

                    fetcherItemObject.RewardXp =
                        Mathf.RoundToInt(XpMultiplier *
                                         GetRewardXp(fetcherItemObject.RewardItemId, rewardItemQuantity,
                                             fetcherSlotStatus));


                    break;

                case "reward_collected":
                    _rewardCollectedCart++;
                    break;
            }

            return fetcherItemObject;
        }


        /// <summary>
        /// Rebuilds views for every slot of the structure's fetcher that has a requested item,
        /// creating the fetcher if none exists. It resets the three cart counters first, so counts
        /// from earlier calls do not accumulate. Slots come out in ascending slot order because
        /// UserFetcherSlotList is sorted by Slot.
        /// </summary>
        public List<FetcherItemObject> GetFetcherItemObjecList(int structureId)
        {
            UserFetcher userFetcher = GetUserFetcherByStructureId(structureId);
            List<FetcherItemObject> fetcherItemObjectList = new List<FetcherItemObject>();

            int totalRewardCoin = 0;
            int totalXp = 0;
            _totalCart = 0;
            _loadedCart = 0;
            _rewardCollectedCart = 0;
            float Multiplier = 1f;
            float XpMultiplier = 1f;

            foreach (UserFetcherSlot userFetcherSlot in UserFetcherSlotList)
            {
                if (userFetcherSlot.RequestItemId > 0 && userFetcherSlot.UserFetcherId == userFetcher.UserFetcherId)
                {
                    FetcherItemObject fetcherItemObject =
                        GetFetcherItemObject(userFetcherSlot.RequestItemId, userFetcherSlot.RequestItemQuantity,
                            userFetcherSlot.RewardItemId, userFetcherSlot.RewardItemQuantity, userFetcherSlot.State,
                            userFetcherSlot.Slot, userFetcherSlot.UserFetcherId);
                    fetcherItemObjectList.Add(fetcherItemObject);

                    // Totals for "reward" slots are taken from the request item and quantity and
                    // stored on the fetcher object in memory; this method does not save the
                    // fetcher.
                    if (userFetcherSlot.State == "reward")
                    {
                        totalRewardCoin += Mathf.RoundToInt(Multiplier * GetRewardCoin(fetcherItemObject.RequestItemId,
                            userFetcherSlot.RequestItemQuantity));

                        totalXp += Mathf.RoundToInt(XpMultiplier * GetRewardXp(fetcherItemObject.RequestItemId,
                            userFetcherSlot.RequestItemQuantity, userFetcherSlot.State));


                        // A slot in "reward" with no reward item has nothing to collect, so it is
                        // marked collected and saved at once and counted toward
                        // IsAllSlotRewardCollected.
                        if (userFetcherSlot.RewardItemId == 0 && userFetcherSlot.State == "reward")
                        {
                            _rewardCollectedCart++;
                            userFetcherSlot.State = "reward_collected";
                            userFetcherSlot.Save();
                        }
                    }

                    _totalCart++;
                }
            }

            userFetcher.RewardXp = totalXp;
            userFetcher.RewardCoin = totalRewardCoin;
            return fetcherItemObjectList;
        }

        /// <summary>
        /// Rolls a new order: one random raw item spread over the boat's raw carts, then one random
        /// crafted item over its crafted carts. Each cart gets a reward from the chance table for
        /// the total cart count. When no boat matches the level or the boat has no crafted carts,
        /// the list stays empty. The session is updated and the slots are written back in every
        /// case.
        /// </summary>
        public List<FetcherItemObject> CreateFetcherRequestItemObjectList(int structureId)
        {
            List<FetcherItemObject> fetcherItemObjectList = new List<FetcherItemObject>();

            UserFetcher userFetcher = GetUserFetcherByStructureId(structureId);
            OrderBoat orderBoat = GetOrderBoatByLevel(UserData.UserLevel);
            if (orderBoat != null && orderBoat.BoatCraftItemCart > 0)
            {
                int rawItemCart = orderBoat.BoatRawItemCart;
                int craftItemCart = orderBoat.BoatCraftItemCart;
                List<FetcherRewardChance> fetcherRewardChances =
                    GetFetcherRewardChanceListByTotalCart(rawItemCart + craftItemCart);
                // The structure's session config adds a bonus to the boat's base effort values, so
                // a later session can ask for more of each item.
                int sessionConfigId = GetUserStructureSessionByStructureId(structureId).SessionConfigId;
                int bonusBaseRawEffortValue = GetOrderBoatRawItemBaseEffortValue(sessionConfigId);
                int bonusBaseCraftEffortValue = GetOrderBoatCraftItemBaseEffortValue(sessionConfigId);
                float rawItemTotalEffortValue = orderBoat.BoatRawItemEffortValue + bonusBaseRawEffortValue;
                float craftItemTotalEffortValue = orderBoat.BoatCraftItemEffortValue + bonusBaseCraftEffortValue;

                int rawItemMaxQuantity = orderBoat.BoatRawItemMaxQuantity;
                int craftItemMaxQuantity = orderBoat.BoatCraftItemMaxQuantity;

                IEnumerable<Item> rawItemList = ItemList.Where(
                    x =>
                        x.ItemType == "raw" && x.ItemType != "expansion" &&
                        x.EffortValue >= 1 && x.Servable && (x.UnlockLevel <= UserData.UserLevel)).ToList();
                // Random.Next(0, count) gives a valid index only when at least one raw item passes
                // the filter; an empty list makes ElementAt throw.
                Item rawItem = rawItemList.ElementAt(_random.Next(0, rawItemList.Count()));

                // Quantity comes from dividing total effort by the item's effort, rounding .5 up,
                // and then splitting across carts with integer division. Example: total effort 30
                // and item effort 4 give 7.5 → 8; with 2 raw carts that is 4 per cart, capped at
                // the boat's max and raised to at least 1.
                int rawValue = (int) Math.Round(rawItemTotalEffortValue/rawItem.EffortValue, MidpointRounding.AwayFromZero);

                int rawItemQuantity = (rawItemCart > 0 ? rawValue/rawItemCart : 0);

                //if boat order exceed max ordering quantity
                if (rawItemQuantity > rawItemMaxQuantity)
                {
                    rawItemQuantity = rawItemMaxQuantity;
                }
                else if (rawItemQuantity <= 0)
                {
                    rawItemQuantity = 1;
                }


                

                // Raw carts are numbered from 1, and crafted carts continue after them, so raw 2
                // and crafted 3 fill slots 1–2 with the raw item and 3–5 with the crafted item.
                // Every cart number needs a slot row for the write-back, and CreateUserFetchSlot
                // creates rows 1 to 5.
                for (int cart = 1; cart <= rawItemCart; cart++)
                {
                    // The same chance list is searched by cart number, so each cart position can
                    // carry its own reward.
                    FetcherRewardChance fetcherRewardChance = GetRewardItemByCart(fetcherRewardChances, cart);

                    fetcherItemObjectList.Add(GetFetcherItemObject(rawItem.ItemId, rawItemQuantity,
                        fetcherRewardChance.ItemId, fetcherRewardChance.ItemQuantity,
                        "idle", cart, userFetcher.UserFetcherId));
                }

                IEnumerable<Item> craftItemList = ItemList.Where(
                    x =>
                        x.ItemType == "crafted" && x.ItemType != "expansion" && x.EffortValue >= 1 &&
                        x.Servable && (x.UnlockLevel <= UserData.UserLevel)).ToList();
                // As with raw items, at least one servable crafted item unlocked at the player's
                // level must exist, or ElementAt throws.
                Item craftItem = craftItemList.ElementAt(_random.Next(0, craftItemList.Count()));

                int craftValue = (int) Math.Round(craftItemTotalEffortValue/craftItem.EffortValue, MidpointRounding.AwayFromZero);

                int craftItemQuantity = (craftItemCart > 0 ? craftValue/craftItemCart : 0);

                //if boat order exceed max ordering quantity
                if (craftItemQuantity > craftItemMaxQuantity)
                {
                    craftItemQuantity = craftItemMaxQuantity;
                }
                else if (craftItemQuantity <= 0)
                {
                    craftItemQuantity = 1;
                }


                

                for (int cart = 1; cart <= craftItemCart; cart++)
                {
                    // Offsetting by rawItemCart keeps crafted carts from overwriting the raw
                    // carts' slots.
                    int newCart = cart + rawItemCart;

                    FetcherRewardChance fetcherRewardChance = GetRewardItemByCart(fetcherRewardChances, newCart);

                    fetcherItemObjectList.Add(GetFetcherItemObject(craftItem.ItemId, craftItemQuantity,
                        fetcherRewardChance.ItemId, fetcherRewardChance.ItemQuantity,
                        "idle", newCart, userFetcher.UserFetcherId));
                }
            }

            // The session is updated before the slots are saved, and the slots are saved even when
            // the list is empty.
            UpdateUserStructureSessionByStructureId(structureId);
            UpdateFetcherItemObjectList(fetcherItemObjectList);
            return fetcherItemObjectList;
        }

        /// <summary>
        /// Runs the side effect for the new state first and then stores the state on the fetcher.
        /// "idle" rolls a new order, "sent" starts the trip timer, "back" turns the slots into
        /// rewards, and "reward" only records the state. Any other string is stored as is.
        /// </summary>
        public void UpdateUserFetcherState(int structureId, string state)
        {
            UserFetcher userFetcher = GetUserFetcherByStructureId(structureId);

            switch (state)
            {
                case "idle":
                    CreateFetcherRequestItemObjectList(structureId);
                    break;

                case "sent":
                    SendFetecher(userFetcher.UserFetcherId);
                    break;

                case "reward":
                    break;
                case "back":
                    {
                        // Only the first slot keeps "reward" here; the rest become
                        // "reward_collected" (see UpdateFetcherItemObjectState).
                        UpdateFetcherItemObjectState(structureId, "reward");
                        break;
                    }
            }

            userFetcher.State = state;
            userFetcher.Save();
        }

        /// <summary>
        /// Loaded from the database on first access and cached; later changes must go through this
        /// collection, such as the Add in CreateUserFetcher, to stay visible.
        /// </summary>
        [Preload]
        public ObservableCollection<UserFetcher> UserFetcherList
        {
            get
            {
                if (_userFetcherList == null)
                {
                    _userFetcherList = new ObservableCollection<UserFetcher>(Connection.Table<UserFetcher>().ToList());
                }
                
                return _userFetcherList;
            }
        }

        [Preload]
        public ObservableCollection<UserFetcherSlot> UserFetcherSlotList
        {
            get
            {
                if (_userFetcherSlotList == null)
                {
                    // Ordering by Slot fixes the order in which GetFetcherItemObjecList and
                    // UpdateFetcherItemObjectState see the slots, which decides which slot counts
                    // as the first.
                    _userFetcherSlotList = new ObservableCollection<UserFetcherSlot>(Connection.Table<UserFetcherSlot>().OrderBy(i=>i.Slot).ToList());
                }
                return _userFetcherSlotList;
            }
        }


        /// <summary>
        /// Creates and commits the fetcher before its UserFetcherId goes to the slot rows. It is
        /// added to UserFetcherList before the order is rolled, because
        /// CreateFetcherRequestItemObjectList calls GetUserFetcherByStructureId. Without the Add,
        /// that lookup would call this method again.
        /// </summary>
        public UserFetcher CreateUserFetcher(int structureId)
        {
            UserFetcher userFetcher = new UserFetcher { StructureId= structureId,State = "idle"};
            userFetcher.Create();
            CommitDatabase();
            UserFetcherList.Add(userFetcher);

            CreateUserFetchSlot(userFetcher.UserFetcherId);
            CreateFetcherRequestItemObjectList(structureId);
            return userFetcher;
        }

        /// <summary>
        /// Always creates slots numbered 1 to 5 for the fetcher, each with no request or reward,
        /// and adds them to the cached list.
        /// </summary>
        public void CreateUserFetchSlot(int userFetcherId)
        {
            const int MAX_SLOT = 5;
            for (int slot = 1; slot <= MAX_SLOT; slot++)
            {
                UserFetcherSlot userFetcherSlot = new UserFetcherSlot
                {
                    UserFetcherId = userFetcherId,
                    Slot = slot
                };

                userFetcherSlot.Create();

                UserFetcherSlotList.Add(userFetcherSlot);
            }
        }

        /// <summary>
        /// Returns null when no fetcher has that id.
        /// </summary>
        public UserFetcher GetUserFetcher(int userFetcherId)
        {
            return UserFetcherList.FirstOrDefault(x => x.UserFetcherId == userFetcherId);
        }


        /// <summary>
        /// Never returns null: a missing fetcher is created, which also creates its five slots and
        /// rolls a first order.
        /// </summary>
        public UserFetcher GetUserFetcherByStructureId(int structureId)
        {
            UserFetcher userFetcher = UserFetcherList.FirstOrDefault(x => x.StructureId == structureId);

            //if user fetcher not exist
            if (userFetcher == null)
            {
                return CreateUserFetcher(structureId);
            }

            return userFetcher;
        }

        /// <summary>
        /// The matching slot row must already exist, or the assignments below throw. The row is
        /// saved and the database is committed on every call.
        /// </summary>
        public void UpdateUserFetcherSlot(FetcherItemObject fetcherItemObject)
        {
            // This matches on both fetcher and slot number.
            UserFetcherSlot userFetcherSlot =
                UserFetcherSlotList.FirstOrDefault(
                    x => x.UserFetcherId == fetcherItemObject.UserFetcherId && x.Slot == fetcherItemObject.Slot);

            userFetcherSlot.UserFetcherId = fetcherItemObject.UserFetcherId;
            userFetcherSlot.RequestItemId = fetcherItemObject.RequestItemId;
            userFetcherSlot.RequestItemQuantity = fetcherItemObject.RequestItemQuantity;
            userFetcherSlot.RewardItemId = fetcherItemObject.RewardItemId;
            userFetcherSlot.RewardItemQuantity = fetcherItemObject.RewardItemQuantity;
            userFetcherSlot.State = fetcherItemObject.SlotState;
            userFetcherSlot.Save();
            CommitDatabase();
        }

        /// <summary>
        /// Counts down every "sent" fetcher by diffTime rounded to whole units. A fetcher at zero
        /// or below moves to "back" on the next call, so a trip ends one tick after the time runs
        /// out. Example: remaining 3 with diffTime 2.6 subtracts 3, leaving 0; the following call
        /// sets "back". ToList takes a snapshot so changes to UserFetcherList during the loop do
        /// not break enumeration.
        /// </summary>
        public void UpdateFetcherTime(float diffTime)
        {
            foreach (UserFetcher userFetcher in UserFetcherList.ToList())
            {
                //update time 
                if (userFetcher.State == "sent")
                {
                    if (userFetcher.RemainActionTime > 0)
                    {
                        // ActionLock is also taken by RushUserFetcher, so a tick and a rush cannot
                        // change the same fetcher's time at once.
                        lock (userFetcher.ActionLock)
                        {
                            userFetcher.LastUpdateGameTime = CurrentGameTime;
                            userFetcher.RemainActionTime -= Mathf.RoundToInt(diffTime);
                        }
                    }
                    else
                    {
                        lock (userFetcher.ActionLock)
                        {
                            userFetcher.RemainActionTime = 0;
                            userFetcher.Save();
                            UpdateUserFetcherState(userFetcher.StructureId, "back");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the trip at once for a gem cost and moves the fetcher to "back". The gem price is
        /// read before the state changes, because GetOrderBoatRushGem charges by remaining time
        /// only while the fetcher is "sent".
        /// </summary>
        public void RushUserFetcher(int userFetcherId)
        {
            UserFetcher userFetcher = GetUserFetcher(userFetcherId);


            if (userFetcher.RemainActionTime >= 0)
            {
                // The spend, the save and the state change run inside one TryRunInTransaction
                // call, and the sound plays after the locked block.
                TryRunInTransaction(() =>
                {

                    int orderBoatRushGem = GetOrderBoatRushGem(userFetcher.StructureId);

                    lock (userFetcher.ActionLock)
                    {
                        SpendGem(orderBoatRushGem, "RushFetcher");
                        userFetcher.RemainActionTime = 0;
                        userFetcher.Save();
                        UpdateUserFetcherState(userFetcher.StructureId, "back");
                    }
                    IMvxSound.Play("Rush");
                });
            }
        }

        /// <summary>
        /// Applies one state to every slot built by GetFetcherItemObjecList, except that for
        /// "reward" only the first slot, the lowest slot number, keeps "reward"; all others become
        /// "reward_collected". Building the list also auto-collects "reward" slots that have no
        /// reward item.
        /// </summary>
        public void UpdateFetcherItemObjectState(int structureId, string userFetcherSlotState)
        {
            UnityEngine.Debug.Log("UpdateFetcherItemObjectstate!!!");
            List<FetcherItemObject> fetcherItemObjectList = new List<FetcherItemObject>();

            int fetcherItemObjectListIndex = 0;

            foreach (FetcherItemObject fetcherItemObject in GetFetcherItemObjecList(structureId))
            {
                //special case for reward prevent self collect item in state reward
                if (userFetcherSlotState == "reward" && fetcherItemObjectListIndex != 0)
                {
                    fetcherItemObject.SlotState = "reward_collected";
                }
                else
                {
                    fetcherItemObject.SlotState = userFetcherSlotState;
                }

                fetcherItemObjectList.Add(fetcherItemObject);

                fetcherItemObjectListIndex++;
            }
            
            UpdateFetcherItemObjectList(fetcherItemObjectList);
        }

        /// <summary>
        /// Rebuilds the whole list, resetting the cart counters, and returns the view for the given
        /// slot, or null when no slot with a request item has that number.
        /// </summary>
        public FetcherItemObject GetFetcherItemObjectByCart(int structureId, int slot)
        {
            FetcherItemObject fetcherItemObject = new FetcherItemObject();
            fetcherItemObject =
                this.GetFetcherItemObjecList(structureId).FirstOrDefault(x => x.Slot == slot);
            return fetcherItemObject;
        }

        /// <summary>
        /// Writes each view back onto its matching slot row and commits once at the end, all inside
        /// TryRunInTransaction. Every view's fetcher and slot pair must have a row.
        /// </summary>
        public void UpdateFetcherItemObjectList(List<FetcherItemObject> fetcherItemObjectList)
        {
            int index = 0;
            TryRunInTransaction(() =>
            {
                foreach (FetcherItemObject fetcherItemObject in fetcherItemObjectList)
                {
                    UserFetcherSlot userFetcherSlot =
                        UserFetcherSlotList.FirstOrDefault(
                            x => x.UserFetcherId == fetcherItemObject.UserFetcherId && x.Slot == fetcherItemObject.Slot);
                    userFetcherSlot.UserFetcherId = fetcherItemObject.UserFetcherId;
                    userFetcherSlot.RequestItemId = fetcherItemObject.RequestItemId;
                    userFetcherSlot.RequestItemQuantity = fetcherItemObject.RequestItemQuantity;
                    userFetcherSlot.RewardItemId = fetcherItemObject.RewardItemId;
                    userFetcherSlot.RewardItemQuantity = fetcherItemObject.RewardItemQuantity;
                    userFetcherSlot.State = fetcherItemObject.SlotState;
                    userFetcherSlot.Save();

                    index++;
                }
                CommitDatabase();
            });
        }
        #region commmissionBoat

        /// <summary>
        /// Charges one gem per RushBoatTimeToOneGemRatio units of remaining time, using integer
        /// division and a floor of 1. Example: remaining 250 with ratio 60 gives 4, and remaining
        /// 30 gives 0, raised to 1. A fetcher that is not "sent" logs a warning and returns 999.
        /// </summary>
        public int GetOrderBoatRushGem(int structureId)
        {
            UserFetcher userFetcher = GetUserFetcherByStructureId(structureId);
            if (userFetcher.State == "sent")
            {
                int gem = userFetcher.RemainActionTime/GeneralConfig.RushBoatTimeToOneGemRatio;
                return Mathf.Clamp(gem, 1, int.MaxValue);
            }
            else
            {
                Mvx.Warning("Should not call GetOrderBoatRushGem() when UserFetcher haven't sent");
                return 999;
            }
        }

        /// <summary>
        /// Takes the unlock level of the first boat in OrderBoatList order. With no boats it
        /// returns int.MaxValue, so no player level reaches it.
        /// </summary>
        public int GetOrderBoatFirstUnlockedLevel()
        {
            OrderBoat orderBoat = OrderBoatList.FirstOrDefault();
            if (orderBoat == null)
            {
                return int.MaxValue;
            }
            else
            {
                return orderBoat.UnlockLevel;
            }
        }

        #endregion

        /// <summary>
        /// Only an idle fetcher is checked. The answer comes from the first "idle" slot in
        /// UserFetcherSlotList: true when the player holds at least that slot's requested quantity,
        /// false when they hold none of the item, and false when no idle slot is found.
        /// </summary>
        public bool GetAnyOrderReadyToLoad(int structureId)
        {
            UserFetcher userFetcher = UserFetcherList.FirstOrDefault(x => x.StructureId == structureId);
            if (userFetcher != null && userFetcher.State == "idle")
            {
                foreach (UserFetcherSlot userFetcherSlot in UserFetcherSlotList)
                {
                    if (userFetcherSlot.State == "idle")
                    {
                            UserItem userItem = GetUserItem(userFetcherSlot.RequestItemId);
                            return userItem != null ? userItem.Quantity >= userFetcherSlot.RequestItemQuantity : false;
                    }
                }
            }

            return false;
        }

        //Events
        public EventObject<NewUserItemAddedEventArgs> NewUserItemAdded
        {
            // Each event object is created on first access and reused afterwards, so subscribers
            // and raisers share the same instance.
            get { return _NewUserItemAdded ?? (_NewUserItemAdded = new EventObject<NewUserItemAddedEventArgs>()); }
        }

        public EventObject<UserItemQuantityChangedEventArgs> UserItemQuantityChanged
        {
            get { return _UserItemQuantityChanged ?? (_UserItemQuantityChanged = new EventObject<UserItemQuantityChangedEventArgs>()); }
        }
        public EventObject<UserItemStorageHintEventArgs> UserItemStorageHint
        {
            get { return _UserItemStorageHint ?? (_UserItemStorageHint = new EventObject<UserItemStorageHintEventArgs>()); }
        }

        public EventObject<UserFactorySlotAddedEventArgs> UserFactorySlotAdded
        {
            get { return _UserFactorySlotAdded ?? (_UserFactorySlotAdded = new EventObject<UserFactorySlotAddedEventArgs>()); }
        }

        public EventObject<UserFactorySlotUpdatedEventArgs> UserFactorySlotUpdated
        {
            get
            {
                return _UserFactorySlotUpdated ?? (_UserFactorySlotUpdated = new EventObject<UserFactorySlotUpdatedEventArgs>());
            }
        }

        public EventObject<UserFactorySlotCollectedEventArgs> UserFactorySlotCollected
        {
            get { return _UserFactorySlotCollected ?? (_UserFactorySlotCollected = new EventObject<UserFactorySlotCollectedEventArgs>()); }
        }

        public EventObject<UserFactoryItemUpdatedEventArgs> UserFactoryItemUpdated
        {
            get { return _UserFactoryItemUpdated ?? (_UserFactoryItemUpdated = new EventObject<UserFactoryItemUpdatedEventArgs>()); }
        }

        public EventObject<UserItemOrderAddedEventArgs> UserItemOrderAdded
        {
            get { return _UserItemOrderAdded ?? (_UserItemOrderAdded = new EventObject<UserItemOrderAddedEventArgs>()); }
        }

        public EventObject<UserItemOrderDroppedEventArgs> UserItemOrderDropped
        {
            get { return _UserItemOrderDropped ?? (_UserItemOrderDropped = new EventObject<UserItemOrderDroppedEventArgs>()); }
        }

        public EventObject<UserItemOrderCompletedEventArgs> UserItemOrderCompleted
        {
            get { return _UserItemOrderCompleted ?? (_UserItemOrderCompleted = new EventObject<UserItemOrderCompletedEventArgs>()); }
        }

        public EventObject<UserBoardOrderGeneratedEventArgs> UserBoardOrderGenerated
        {
            get { return _UserBoardOrderGenerated ?? (_UserBoardOrderGenerated = new EventObject<UserBoardOrderGeneratedEventArgs>()); }
        }

        public EventObject<UserBoardOrderRemovedEventArgs> UserBoardOrderRemoved
        {
            get { return _UserBoardOrderRemoved ?? (_UserBoardOrderRemoved = new EventObject<UserBoardOrderRemovedEventArgs>()); }
        }

        public EventObject<UserBoardOrderRechangedEventArgs> UserBoardOrderRechanged
        {
            get { return _UserBoardOrderRechanged ?? (_UserBoardOrderRechanged = new EventObject<UserBoardOrderRechangedEventArgs>()); }
        }

        public EventObject<UserMarketSlotUpdatedEventArgs> UserMarketSlotUpdated
        {
            get { return _UserMarketSlotUpdated ?? (_UserMarketSlotUpdated = new EventObject<UserMarketSlotUpdatedEventArgs>()); }
        }

        public EventObject<UserMarketSlotCollectedEventArgs> UserMarketSlotCollected
        {
            get { return _UserMarketSlotCollected ?? (_UserMarketSlotCollected = new EventObject<UserMarketSlotCollectedEventArgs>()); }
        }

        /// <summary>
        /// The item catalogue is fetched once through GetItemList and cached for all lookups below.
        /// </summary>
        [Preload]
        public IEnumerable<Item> ItemList
        {
            get
            {
                if (_itemList == null)
                {
                    _itemList = GetItemList();
                }
                return _itemList;
            }
        }

        public Item GetItem(int itemId)
        {
            if (itemId == 0)
            {
                EvdaFenDebugTrace.TaggedWarning(GetType().Name, "GetItem(0), itemId 0 may not exist.");
            }

            // First throws InvalidOperationException when no item matches, so callers get an
            // exception rather than null. Id 0 also logs a warning first.
            return ItemList.First(x => x.ItemId == itemId);
        }

        /// <summary>
        /// Compares names after lower-casing both sides, so "Wheat" matches "wheat"; this overload
        /// returns null when no item matches.
        /// </summary>
        public Item GetItem(string itemName)
        {
            return ItemList.FirstOrDefault(x => x.ItemName.ToLower() == itemName.ToLower());
        }

        public Item GetItemByItemSpriteName(string itemSpriteName)
        {
            return ItemList.FirstOrDefault(x => x.ItemSpriteName == itemSpriteName);
        }

        /// <summary>
        /// Collects raw and crafted items that unlock at exactly the current user level, not below
        /// it, and leaves out any item listed in ResourceRareItemList.
        /// </summary>
        public IEnumerable<Item> GetLevelUnlockedItem()
        {
            List<Item> levelUnlockedItem = new List<Item>();

            foreach (Item item in ItemList)
            {
                if (item.UnlockLevel == UserData.UserLevel)
                {
                    if (item.ItemType == "raw" || item.ItemType == "crafted")
                    {
                        bool appendToList = true;

                        foreach (ResourceRareItem resourceRareItem in ResourceRareItemList)
                        {
                            if (resourceRareItem.ItemId == item.ItemId)
                            {
                                appendToList = false;
                                break;
                            }
                        }

                        if (appendToList)
                        {
                            levelUnlockedItem.Add(item);
                        }
                    }
                }
            }


            return levelUnlockedItem;
        }
    }
}
