/*
 * Manages the per-user order board, where each numbered order asks for up to four items and pays
 * coins and XP when it is sold. GenerateUserBoardOrder picks the items, quantities, rewards,
 * optional time limit and display name, then saves the order and raises UserBoardOrderGenerated.
 * Selling, rushing, expiry and the end of a recharge all regenerate the same index, while dropping
 * only starts a recharge. UpdateUserBoardOrderTime advances the recharge and time-limit counters
 * from elapsed seconds. The same section also keeps lazily loaded caches of level drop tables and
 * of pending rare and expansion item rewards, each mirrored to database records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using UnityEngine;
using Cirrious.MvvmCross.ViewModels;

using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;

using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, System.ComponentModel.INotifyPropertyChanged, IQuestService
    {
        #region UserOrderBoard
        /// <summary>
        /// Builds or rebuilds the order at the given index. An existing order object is reused and
        /// all of its fields are overwritten; it is saved before the generated event is raised, so
        /// listeners read the persisted state.
        /// </summary>
        public UserBoardOrder GenerateUserBoardOrder(int index)
        {
            //get
            var userBoardOrder = GetUserBoardOrder(index);

            //new or reset
            if (userBoardOrder == null)
            {
                // A new order only appears when no order exists at this index, so this is the only
                // point where UserBoardOrderList grows.
                userBoardOrder = new UserBoardOrder();
                userBoardOrder.Index = index;
                userBoardOrder.Create();
                UserBoardOrderList.Add(userBoardOrder);
            }

            //reset boardOrder attribute
            userBoardOrder.NonRejectable = false;
            // Both flags are cleared first so that a regenerated order only becomes time-limited
            // if the random branch below sets them again.
            userBoardOrder.StartCountdown = false;

            //level
            LevelConfig levelConfig = GetLevelConfig(UserData.UserLevel);

            //generate info
            bool complete = false;
            // Next's upper bound is exclusive, so the count runs from 1 to OrderBoardMaxItem; for
            // example a maximum of 3 gives 1, 2 or 3 items.
            int randomItemListCount = _random.Next(1, levelConfig.OrderBoardMaxItem + 1);
            //has ability and unlocked
            var availableItemList = ItemList.Where(x => (
                    x.ItemType == "raw" || x.ItemType == "crafted"
                ) && x.UnlockLevel <= UserData.UserLevel && this.IsItemFeasible(x.ItemId));
            // Same filter as the feasible list but negated, so every unlocked raw or crafted item
            // is in exactly one of the two lists.
            var unfeasibleItemList = ItemList.Where(x =>
                (
                    x.ItemType == "raw" || x.ItemType == "crafted"
                ) && x.UnlockLevel <= UserData.UserLevel && !this.IsItemFeasible(x.ItemId));

            //random item
            List<Item> tmpItemList = new List<Item>();

            // The do-while(false) is a block that runs once and can be left with break: the first
            // branch whose conditions hold fixes the item list, and only when neither holds does
            // control reach the random pick.
            do
            {
                // A complete order uses only feasible items and needs at least as many of them as
                // the random count; otherwise control falls through to the partial check.
                if (CanAddCompleteUserBoardOrder())
                {
                    //complete
                    if (availableItemList.ToList().Count >= randomItemListCount)
                    {
                        // Sorting by a fresh random key per element shuffles the list, so Take
                        // returns a random subset without duplicates.
                        tmpItemList = availableItemList.OrderBy(x => _random.Next()).Take(randomItemListCount).ToList();
                        break;
                    }
                }

                // A partial order needs one unfeasible item plus count minus one feasible ones;
                // with a count of 1 it needs zero feasible items and just one unfeasible item.
                if (CanAddPartialCompleteUserBoardOrder())
                {
                    //partial complete
                    if (availableItemList.ToList().Count >= randomItemListCount - 1 && unfeasibleItemList.ToList().Count >= 1)
                    {
                        // The unfeasible item is appended last, so it always lands in the highest
                        // filled slot.
                        tmpItemList = availableItemList.OrderBy(x => _random.Next()).Take(randomItemListCount - 1).ToList();
                        tmpItemList.Add(unfeasibleItemList.OrderBy(x => _random.Next()).First());
                        break;
                    }
                }

                //random
                tmpItemList = ItemList.Where(x =>
                    (
                        x.ItemType == "raw" || x.ItemType == "crafted"
                    )
                    && x.UnlockLevel <= UserData.UserLevel)
                    .OrderBy(x => _random.Next()).Take(randomItemListCount).ToList();

                //can be non rejectable
                int nonRejectableCount = GetNonRejectableOrderCount();
                // Only the random branch can make an order time-limited, and only while the number
                // of such orders stays below both level limits; for example with limits 2 and 3
                // and one existing order, 1 < 2 and 1 < 3, so this order becomes one.
                if (nonRejectableCount < levelConfig.FarFromCompleteOrderCount && nonRejectableCount < levelConfig.TimeLimitOrdersCount)
                {
                    // The complete flag marks the order as time-limited and later decides whether
                    // a time limit is set.
                    complete = true;
                    userBoardOrder.NonRejectable = true;
                    // The countdown is not started here; UserBoardOrderStartCountDown starts it
                    // later.
                    userBoardOrder.StartCountdown = false;
                }
            } while (false);



            // Rewards are reset because the loop below only adds to them.
            userBoardOrder.EarnCoin = 0;
            userBoardOrder.EarnXp = 0;

            // The boost is added to one, so a zero boost leaves rewards unchanged and a boost of
            // 0.2 raises them by 20 percent.
            float coinMultiplier = 1 + GetUserStructureBoostMultiplier(52, "coin");
            float xpMultiplier = 1 + GetUserStructureBoostMultiplier(52, "xp");


            // Item order in tmpItemList maps to slots 1 to 4 through the switch below.
            for (int index1 = 0; index1 < tmpItemList.Count; index1++)
            {
                var itemId = tmpItemList[index1].ItemId;
                var itemQty = 0;

                //random quantity
                var userItem = GetUserItem(tmpItemList[index1].ItemId);
                int userItemQty = userItem == null ? 0 : userItem.Quantity;
                // The base quantity is the user level divided by the item's effort value, rounded
                // up; for level 10 and effort 3 this gives ceil(3.33) = 4.
                int userLevel = (int)Mathf.Ceil((float)UserData.UserLevel / tmpItemList[index1].EffortValue);
                // The offset is half the base rounded down, so a base of 4 gives an offset of 2
                // and quantities around the range 2 to 6.
                int tmpOffset = (int)Math.Floor(userLevel * 0.5f);

                // An unfeasible item always asks for the low end of the range, for example 4 - 2 =
                // 2.
                if (!IsItemFeasible(tmpItemList[index1].ItemId))
                {
                    itemQty = userLevel - tmpOffset;
                }
                else if (userItemQty <= userLevel + tmpOffset)
                {
                    // When the user holds no more than the top of the range, the quantity is drawn
                    // between the held amount and the low end; holding 5 with a range of 2 to 6
                    // draws from 2 to 5.
                    var min = Math.Min(userItemQty, userLevel - tmpOffset);
                    var max = Math.Max(userItemQty, userLevel - tmpOffset);
                    itemQty = _random.Next(min, max + 1);
                }
                else
                {
                    // When the user holds more than the range top, the quantity is drawn from the
                    // full range, for example 2 to 6 inclusive.
                    itemQty = _random.Next(userLevel - tmpOffset, userLevel + tmpOffset + 1);
                }

                // Only indexes 0 to 3 have a slot, which matches the four item columns of the
                // order.
                switch (index1)
                {
                    case 0:
                        userBoardOrder.Item1Id = itemId;
                        userBoardOrder.Quantity1 = itemQty;
                        break;
                    case 1:
                        userBoardOrder.Item2Id = itemId;
                        userBoardOrder.Quantity2 = itemQty;
                        break;
                    case 2:
                        userBoardOrder.Item3Id = itemId;
                        userBoardOrder.Quantity3 = itemQty;
                        break;
                    case 3:
                        userBoardOrder.Item4Id = itemId;
                        userBoardOrder.Quantity4 = itemQty;
                        break;
                }

                //increment coin and exp earning by specific item
                //multiplier add one
                userBoardOrder.EarnCoin += Math.Max(1, (int)(tmpItemList[index1].ItemOrderCoin * GetUserBoardOrderItemQty(userBoardOrder, index1) * GeneralConfig.OrderBoardMultiplier * coinMultiplier));
                // The quantity is read back from the slot just written. Each item pays at least 1;
                // for example ItemOrderXp 5, quantity 3, board multiplier 1 and xp multiplier 1.2
                // gives (int)18 = 18, and the cast truncates any fraction.
                userBoardOrder.EarnXp += Math.Max(1, (int)(tmpItemList[index1].ItemOrderXp * GetUserBoardOrderItemQty(userBoardOrder, index1) * GeneralConfig.OrderBoardMultiplier * xpMultiplier));
            }

            //fill empty requirement
            var blankIndex = 4 - tmpItemList.Count;
            // The post-decrement clears slots from the top down: with 2 items, blankIndex goes 2
            // to 1, then 1 to 0, so case 1 clears slot 3 and case 0 clears slot 4, and leftover
            // values from an earlier order are wiped.
            while (blankIndex-- > 0)
            {
                switch (blankIndex)
                {
                    case 3:
                        // The chained assignment sets the item id to 0 and then copies that 0 into
                        // the quantity.
                        userBoardOrder.Quantity1 = userBoardOrder.Item1Id = 0;
                        break;
                    case 2:
                        userBoardOrder.Quantity2 = userBoardOrder.Item2Id = 0;
                        break;
                    case 1:
                        userBoardOrder.Quantity3 = userBoardOrder.Item3Id = 0;
                        break;
                    case 0:
                        userBoardOrder.Quantity4 = userBoardOrder.Item4Id = 0;
                        break;
                    // With four or more items blankIndex starts at zero or below, the loop body
                    // never runs, and no slot is cleared.
                    default:
                        //intended
                        break;
                }
            }

            // The loop below adds up production time and finds the item with the largest quantity,
            // which names the order.
            int totalTime = 0;
            int maxQtyForSingleItem = userBoardOrder.Quantity1;
            // Starting from slot 1 and replacing only on a strictly larger quantity means ties
            // keep the earlier slot.
            int itemIdForMaximumQty = userBoardOrder.Item1Id;

            for (int i = 0; i < tmpItemList.Count; i++)
            {
                int curItemId = GetUserBoardOrderItemId(userBoardOrder, i);
                int curItemQty = GetUserBoardOrderItemQty(userBoardOrder, i);

                int reqOrderQty = 0;

                // Slots cleared to 0 are skipped, so they add no time and cannot become the naming
                // item.
                if (curItemId > 0)
                {
                    var userItem = GetUserItem(curItemId);

                    if (userItem == null)
                    {
                        reqOrderQty = curItemQty;
                    }
                    else
                    {
                        reqOrderQty = (curItemQty - userItem.Quantity) < 0 ? 0 : (curItemQty - userItem.Quantity);
                    }

                    // Each item adds its production time plus a fixed 60 seconds; items needing
                    // 120 and 300 seconds give 180 + 360 = 540.
                    totalTime = totalTime + GetItem(curItemId).ItemTimeNeeded + 60; // + 60 secs for each item

                    if (maxQtyForSingleItem < curItemQty)
                    {
                        maxQtyForSingleItem = curItemQty;
                        itemIdForMaximumQty = curItemId;
                    }
                }
            }

            var generalConfig = GetGeneralConfig();

            // UnityEngine.Random.Range with float arguments returns a value between the configured
            // min and max, inclusive of both.
            float timeMultiplier = UnityEngine.Random.Range(generalConfig.TimeMultiplierMin, generalConfig.TimeMultiplierMax);

            // Only orders made time-limited in the random branch get a limit; 540 seconds with a
            // multiplier of 1.5 gives a limit of 810.
            if (complete)
            {
                userBoardOrder.TimeLimitRemainGameTime = (int)Math.Round(totalTime * timeMultiplier);
            }
            else
            {
                // A zero limit also lets DropUserBoardOrder reject the order, because its check
                // requires a positive time.
                userBoardOrder.TimeLimitRemainGameTime = 0;
            }

            //generating order board info
            Debug.Log("Generating orderboard");

            // The display name is built from a random noun record for the current level, its NPC,
            // one of its adjectives and a noun of the naming item.
            var basicTimeLimitOrderNoun = this.GetTimeLimitOrdersNounRandomByLevel(levelConfig.UserLevel);
            // A missing character falls back to the name "Someone", and in that case the stored
            // CharacterId becomes 0.
            var npName = (GetCharacter(basicTimeLimitOrderNoun.Npc) == null) ? "Someone" : GetCharacter(basicTimeLimitOrderNoun.Npc).DisplayName;
            // Next(0, 3) yields 0, 1 or 2, so the fourth adjective and the fourth noun are never
            // picked from here.
            var boardOrderAdj = GetTimeLimitOrderAdjective(basicTimeLimitOrderNoun, _random.Next(0, 3));
            var boardOrderNoun = GetItemNoun(GetItem(itemIdForMaximumQty), _random.Next(0, 3));

            // The result has the form "<npc>'s <adjective>" on the first line and the item noun on
            // the second.
            userBoardOrder.UserBoardOrderName = string.Format("{0}'s {1}\n{2}", npName, boardOrderAdj, boardOrderNoun);
            userBoardOrder.CharacterId = (GetCharacter(basicTimeLimitOrderNoun.Npc) == null) ? 0 : GetCharacter(basicTimeLimitOrderNoun.Npc).CharacterId;

            //save
            userBoardOrder.Save();

            //invoke generated
            this.RaiseEvent(UserBoardOrderGenerated, new UserBoardOrderGeneratedEventArgs { Index = userBoardOrder.Index });

            return userBoardOrder;
        }

        /// <summary>
        /// Maps 0 to 3 onto the four adjective fields; any other index logs a message and returns
        /// the fallback "want".
        /// </summary>
        public string GetTimeLimitOrderAdjective(TimeLimitOrdersNoun timeLimitOrdersNoun, int index)
        {
            switch (index)
            {
                case 0:
                    return timeLimitOrdersNoun.Adjective1;

                case 1:
                    return timeLimitOrdersNoun.Adjective2;

                case 2:
                    return timeLimitOrdersNoun.Adjective3;

                case 3:
                    return timeLimitOrdersNoun.Adjective4;

                default:
                    Debug.Log("Returning default adjective");
                    return "want";
            }
        }
        /// <summary>
        /// Maps 0 to 3 onto the item's four order nouns; any other index logs a message and returns
        /// "special treat".
        /// </summary>
        public string GetItemNoun(Item item, int index)
        {
            switch (index)
            {
                case 0:
                    return item.OrderNoun1;
                case 1:
                    return item.OrderNoun2;
                case 2:
                    return item.OrderNoun3;
                case 3:
                    return item.OrderNoun4;
                default:
                    Debug.Log("Returning default:Item Noun");
                    return "special treat";
            }
        }

        /// <summary>
        /// Reads the quantity of a zero-based slot index and returns 0 for any index outside 0 to
        /// 3, so callers can loop past the four slots.
        /// </summary>
        private int GetUserBoardOrderItemQty(UserBoardOrder userBoardOrder, int index)
        {
            switch (index)
            {
                case 0:
                    return userBoardOrder.Quantity1;
                case 1:
                    return userBoardOrder.Quantity2;
                case 2:
                    return userBoardOrder.Quantity3;
                case 3:
                    return userBoardOrder.Quantity4;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Same slot mapping for item ids; 0 doubles as the empty-slot marker used across this
        /// section.
        /// </summary>
        private int GetUserBoardOrderItemId(UserBoardOrder userBoardOrder, int index)
        {
            switch (index)
            {
                case 0:
                    return userBoardOrder.Item1Id;
                case 1:
                    return userBoardOrder.Item2Id;
                case 2:
                    return userBoardOrder.Item3Id;
                case 3:
                    return userBoardOrder.Item4Id;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Returns the item's sprite name for statistics logging, or an empty string for an empty
        /// slot.
        /// </summary>
        private string GetUserBoardOrderItemName(UserBoardOrder userBoardOrder, int index)
        {
            var itemId = GetUserBoardOrderItemId(userBoardOrder, index);

            if (itemId == 0)
                return string.Empty;
            else
                return this.GetItem(itemId).ItemSpriteName;
        }

        /// <summary>
        /// Start count down.
        /// </summary>
        /// <returns> 
        /// true when countdown started, false if 
        /// <ul>
        /// <li>is rejectable</li>
        /// <li>already started countdown</li>
        /// <li>giving rush penalty</li>
        /// </ul>
        /// </returns>
        public bool UserBoardOrderStartCountDown(int index)
        {
            // Starting requires a time-limited order whose countdown has not started and that is
            // not recharging; any other state returns false without changes.
            var userBoardOrder = GetUserBoardOrder(index);

            if (userBoardOrder.NonRejectable && !userBoardOrder.StartCountdown && userBoardOrder.RemainRechargeGameTime == 0)
            {
                // Statistics are logged through InvokeOnMainThread, which queues the logging
                // delegate, so its values are read when it runs.
                this.InvokeOnMainThread(() =>
                {
                    //log statistics
                    IStatisticsService.LogTimeLimitedOrder(
                        true,
                        false,
                        UserData.UserCoin,
                        UserData.UserXp,
                        GetUserBoardOrderItemName(userBoardOrder, 0),
                        userBoardOrder.Quantity1,
                        GetUserBoardOrderItemName(userBoardOrder, 1),
                        userBoardOrder.Quantity2,
                        GetUserBoardOrderItemName(userBoardOrder, 2),
                        userBoardOrder.Quantity3,
                        GetUserBoardOrderItemName(userBoardOrder, 3),
                        userBoardOrder.Quantity4
                    );
                });


                // The flag change and save happen under the order's UpdateLock, the same lock that
                // the tick update and the sell, drop and rush paths take.
                lock (userBoardOrder.UpdateLock)
                {
                    userBoardOrder.StartCountdown = true;
                    userBoardOrder.Save();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A recharging order can never be sold. Every non-empty slot must be spendable in full,
        /// empty slots are skipped, and an order with no items that is not recharging counts as
        /// sellable.
        /// </summary>
        public bool CanSellUserBoardOrder(int index)
        {
            //get
            var userBoardOrder = GetUserBoardOrder(index);

            //check remain game time
            if (userBoardOrder.RemainRechargeGameTime > 0)
                return false;

            //check item availability
            if (userBoardOrder.Item1Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item1Id, userBoardOrder.Quantity1))
                    return false;
            }
            if (userBoardOrder.Item2Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item2Id, userBoardOrder.Quantity2))
                    return false;
            }
            if (userBoardOrder.Item3Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item3Id, userBoardOrder.Quantity3))
                    return false;
            }
            if (userBoardOrder.Item4Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item4Id, userBoardOrder.Quantity4))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// True only when exactly one non-empty slot cannot be spent; zero or two or more short
        /// slots give false, and the recharge state is not checked.
        /// </summary>
        public bool IsPartialCompleteUserBoardOrder(int index)
        {
            int incompleteItems = 0;
            var userBoardOrder = GetUserBoardOrder(index);

            //check item availability
            if (userBoardOrder.Item1Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item1Id, userBoardOrder.Quantity1))
                    incompleteItems++;
            }
            if (userBoardOrder.Item2Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item2Id, userBoardOrder.Quantity2))
                    incompleteItems++;
            }
            if (userBoardOrder.Item3Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item3Id, userBoardOrder.Quantity3))
                    incompleteItems++;
            }
            if (userBoardOrder.Item4Id > 0)
            {
                if (!CanSpendItem(userBoardOrder.Item4Id, userBoardOrder.Quantity4))
                    incompleteItems++;
            }

            if (incompleteItems == 1)
                return true;

            return false;
        }

        /// <summary>
        /// This method checks nothing about item availability itself; CanSellUserBoardOrder is the
        /// check for that.
        /// </summary>
        public void SellUserBoardOrder(int index)
        {
            var userBoardOrder = GetUserBoardOrder(index);

            // Time-limited orders get an extra time-limited log entry before the normal sell
            // entry.
            this.InvokeOnMainThread(() =>
            {
                //log statistics
                if (userBoardOrder.NonRejectable)
                {
                    IStatisticsService.LogTimeLimitedOrder(
                        false,
                        true,
                        UserData.UserCoin,
                        UserData.UserXp,
                        GetUserBoardOrderItemName(userBoardOrder, 0),
                        userBoardOrder.Quantity1,
                        GetUserBoardOrderItemName(userBoardOrder, 1),
                        userBoardOrder.Quantity2,
                        GetUserBoardOrderItemName(userBoardOrder, 2),
                        userBoardOrder.Quantity3,
                        GetUserBoardOrderItemName(userBoardOrder, 3),
                        userBoardOrder.Quantity4
                    );
                }

                IStatisticsService.LogOrderBoardAction(
                    StatisticsService.OrderBoardAction.sell,
                    UserData.UserCoin,
                    UserData.UserXp,
                    GetUserBoardOrderItemName(userBoardOrder, 0),
                    userBoardOrder.Quantity1,
                    GetUserBoardOrderItemName(userBoardOrder, 1),
                    userBoardOrder.Quantity2,
                    GetUserBoardOrderItemName(userBoardOrder, 2),
                    userBoardOrder.Quantity3,
                    GetUserBoardOrderItemName(userBoardOrder, 3),
                    userBoardOrder.Quantity4
                );
            });

            // Spending and regeneration share one transaction under the order lock, so the items
            // are removed and the new order is written together.
            lock (userBoardOrder.UpdateLock)
            {
                TryRunInTransaction(() =>
                {
                    //deduct
                    if (userBoardOrder.Item1Id > 0)
                        SpendItem(userBoardOrder.Item1Id, userBoardOrder.Quantity1);
                    if (userBoardOrder.Item2Id > 0)
                        SpendItem(userBoardOrder.Item2Id, userBoardOrder.Quantity2);
                    if (userBoardOrder.Item3Id > 0)
                        SpendItem(userBoardOrder.Item3Id, userBoardOrder.Quantity3);
                    if (userBoardOrder.Item4Id > 0)
                        SpendItem(userBoardOrder.Item4Id, userBoardOrder.Quantity4);

                    //regenerate
                    GenerateUserBoardOrder(index);
                });
            }
        }

        /// <summary>
        /// Dropping never regenerates the order; it starts a recharge, and a new order appears when
        /// the recharge ends in UpdateUserBoardOrderTime or is skipped with RushUserBoardOrder.
        /// </summary>
        public bool DropUserBoardOrder(int index, bool playSfx = true)
        {
            //get
            var userBoardOrder = GetUserBoardOrder(index);

            //a time-limited order cannot be dropped while time remains
            //return true if dropped, return false if not dropped
            if (userBoardOrder.NonRejectable && userBoardOrder.TimeLimitRemainGameTime > 0)
                return false;

            // Names are looked up inside the queued delegate, and an id of zero or less logs an
            // empty name.
            this.InvokeOnMainThread(() =>
            {
                string item1Name = (userBoardOrder.Item1Id <= 0) ? string.Empty : this.GetItem(userBoardOrder.Item1Id).ItemSpriteName;
                string item2Name = (userBoardOrder.Item2Id <= 0) ? string.Empty : this.GetItem(userBoardOrder.Item2Id).ItemSpriteName;
                string item3Name = (userBoardOrder.Item3Id <= 0) ? string.Empty : this.GetItem(userBoardOrder.Item3Id).ItemSpriteName;
                string item4Name = (userBoardOrder.Item4Id <= 0) ? string.Empty : this.GetItem(userBoardOrder.Item4Id).ItemSpriteName;
                IStatisticsService.LogOrderBoardAction(
                    StatisticsService.OrderBoardAction.reject,
                    UserData.UserCoin,
                    UserData.UserXp,
                    item1Name,
                    userBoardOrder.Quantity1,
                    item2Name,
                    userBoardOrder.Quantity2,
                    item3Name,
                    userBoardOrder.Quantity3,
                    item4Name,
                    userBoardOrder.Quantity4
                );
            });

            if (playSfx)
                IMvxSound.Play("RejectBoardOrder");

            // The recharge length and rush price come from the current level's config, so they are
            // fixed when the order is dropped and not when it is rushed.
            lock (userBoardOrder.UpdateLock)
            {
                var levelConfig = GetLevelConfig(UserData.UserLevel);
                userBoardOrder.RemainRechargeGameTime = levelConfig.OrderBoardRechargePeriod;
                userBoardOrder.RushGem = levelConfig.OrderBoardRushGem;
                userBoardOrder.Save();
            }

            // The removed event is raised even if playSfx is false; the sound setting only
            // controls the audio.
            this.RaiseEvent(UserBoardOrderRemoved, new UserBoardOrderRemovedEventArgs { Index = userBoardOrder.Index });
            return true;
        }

        /// <summary>
        /// Rushing charges the gem price stored when the order was dropped, clears the recharge and
        /// regenerates the order, all in one transaction.
        /// </summary>
        public void RushUserBoardOrder(int index)
        {
            var userBoardOrder = GetUserBoardOrder(index);

            lock (userBoardOrder.UpdateLock)
            {
                TryRunInTransaction(() =>
                {
                    //spend gem
                    SpendGem(userBoardOrder.RushGem, "RushBoardOrder");

                    //reset recharge
                    userBoardOrder.RemainRechargeGameTime = 0;

                    //generate order
                    this.GenerateUserBoardOrder(userBoardOrder.Index);
                });
            }
        }

        #endregion

        #region OrderBoard tick update

        /// <summary>
        /// Updates the recharge and time-limit countdowns of the board orders
        /// by the elapsed time. Orders whose time ran out are regenerated and
        /// changes are persisted to database.
        /// </summary>
        /// <param name="signOut">
        /// Last last save time/session start time/exit time.
        /// </param>
        /// <param name="now">
        /// Current UTC time.
        /// </param>
        public void UpdateUserBoardOrderTime(DateTime signOut, DateTime now)
        {
            // The elapsed time is kept as fractional seconds, and each counter truncates after
            // subtracting it; a 300 second recharge after 120.7 seconds becomes (int)179.3 = 179.
            float timeElapsed = (float)(now - signOut).TotalSeconds;

            // Regenerating an existing index reuses its order object, and GenerateUserBoardOrder
            // only appends when no order exists at the index, so the list is not changed during
            // this loop.
            foreach (var userBoardOrder in UserBoardOrderList)
            {
                // A running recharge is handled first; the time-limit branch only runs for orders
                // with no recharge left.
                if (userBoardOrder.RemainRechargeGameTime > 0)
                {
                    lock (userBoardOrder.UpdateLock)
                    {
                        // A large gap such as a long offline period can push the value below zero,
                        // and that is handled as expiry in the else branch.
                        var timeRemaining = (int)(userBoardOrder.RemainRechargeGameTime - timeElapsed);

                        if (timeRemaining > 0)
                        {
                            userBoardOrder.RemainRechargeGameTime = timeRemaining;
                            userBoardOrder.Save();
                        }
                        else
                        {
                            userBoardOrder.RemainRechargeGameTime = 0;
                            // GenerateUserBoardOrder takes the same lock again on this thread in
                            // its callers' paths, and C# locks are re-entrant, so this nested use
                            // does not block.
                            this.GenerateUserBoardOrder(userBoardOrder.Index);
                            // Recharge expiry raises both the generated event from the
                            // regeneration and this recharge event, in that order.
                            this.RaiseEvent(UserBoardOrderRechanged, new UserBoardOrderRechangedEventArgs { Index = userBoardOrder.Index });
                        }
                    }
                }
                else if (userBoardOrder.NonRejectable && userBoardOrder.StartCountdown)
                {
                    // Time-limited orders only count down after UserBoardOrderStartCountDown has
                    // set StartCountdown.
                    var timeRemaining = (int)(userBoardOrder.TimeLimitRemainGameTime - timeElapsed);

                    if (timeRemaining > 0)
                    {
                        userBoardOrder.TimeLimitRemainGameTime = timeRemaining;
                        userBoardOrder.Save();
                    }
                    else
                    {
                        userBoardOrder.TimeLimitRemainGameTime = 0;
                        // An expired time-limited order is replaced directly, and the new order
                        // may or may not be time-limited again.
                        GenerateUserBoardOrder(userBoardOrder.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first sellable order, so the result is false for an empty board.
        /// </summary>
        public bool HasCanSellUserBoardOrder()
        {
            foreach (var userBoardOrder in UserBoardOrderList)
            {
                if (CanSellUserBoardOrder(userBoardOrder.Index))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region LevelRareDropItem


        /// <summary>
        /// Gets the level rare drop item list.
        /// </summary>
        /// <value>
        /// The level rare drop item list.
        /// </value>
        [Preload]
        public IEnumerable<LevelRareDropItem> LevelRareDropItemList
        {
            get
            {
                // The ?? assignment loads the table once on first read, through the parameterless
                // GetLevelRareDropItemList, and returns the cached sequence after that.
                return _levelRareDropItemList ?? (_levelRareDropItemList = GetLevelRareDropItemList());
            }
        }

        /// <summary>
        /// Gets the level rare drop item list.
        /// </summary>
        /// <returns></returns>
        public List<LevelRareDropItem> GetLevelRareDropItemList(int userLevel)
        {
            // Returns a new list of the rows for exactly this level, empty when the level has no
            // rows.
            return LevelRareDropItemList.Where(x => x.UserLevel == userLevel).ToList();
        }

        #endregion

        #region LevelExpansionDropItem


        /// <summary>
        /// Gets the level expansion drop item list.
        /// </summary>
        /// <value>
        /// The level expansion drop item list.
        /// </value>
        [Preload]
        public IEnumerable<LevelExpansionDropItem> LevelExpansionDropItemList
        {
            get
            {
                // Same load-once caching as the rare drop table.
                return _levelExpansionDropItemList ?? (_levelExpansionDropItemList = GetLevelExpansionDropItemList());
            }
        }

        /// <summary>
        /// Gets the level expansion drop item list.
        /// </summary>
        /// <returns></returns>
        public List<LevelExpansionDropItem> GetLevelExpansionDropItemList(int userLevel)
        {
            // Filters by exact level and returns a new list, which is empty when nothing matches.
            return LevelExpansionDropItemList.Where(x => x.UserLevel == userLevel).ToList();
        }

        #endregion

        #region UserRareItemReward

        /// <summary>
        /// Backing cache for rare rewards; it stays null until the property below first reads the
        /// database.
        /// </summary>
        ObservableCollection<UserRareItemReward> _userRareItemRewardList;

        /// <summary>
        /// User rare item reward cache
        /// </summary>
        [Preload]
        public ObservableCollection<UserRareItemReward> UserRareItemRewardList
        {
            get
            {
                // The first read copies the database records into an observable collection, and
                // later adds and removes go through this collection.
                if (_userRareItemRewardList == null)
                {
                    var list = GetUserRareItemRewardList();
                    _userRareItemRewardList = new ObservableCollection<UserRareItemReward>(list);
                }
                return _userRareItemRewardList;
            }
        }

        /// <summary>
        /// Gets the user rare item reward.
        /// </summary>
        /// <returns></returns>
        public UserRareItemReward GetUserRareItemReward(int UserRareItemRewardId)
        {
            // Returns null when no reward has the id; the lookup uses the cached collection only.
            return UserRareItemRewardList.FirstOrDefault(x => x.UserRareItemRewardId == UserRareItemRewardId);
        }

        public UserRareItemReward GetFirstAvailableUserRareItemReward()
        {
            // Returns the oldest entry in collection order that has not been sent yet, or null
            // when every reward has Dropped set to 1.
            return UserRareItemRewardList.Where(x => x.Dropped == 0).FirstOrDefault();
        }

        public void AddUserRareItemReward(int level, int itemId, int xp, int qty)
        {
            // A zero item id or zero quantity is ignored, so no record and no cache entry is made.
            if (itemId == 0 || qty == 0)
                return;

            var userRareReward = new UserRareItemReward
            {
                ItemId = itemId,
                Level = level,
                Xp = xp,
                Quantity = qty,
                Dropped = 0
            };
            //database

            userRareReward.Create();

            // The record is created first and then added to the cache; unlike remove and send, no
            // CommitDatabase call follows here.
            UserRareItemRewardList.Add(userRareReward);
        }
        public void RemoveUserRareItemReward(int userRareItemRewardId)
        {
            var userRareReward = GetUserRareItemReward(userRareItemRewardId);
            if (userRareReward == null)
            {
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot remove userRareItemReward in database id:{0}, record not exist.", userRareItemRewardId);
                return;
            }
            // The reward leaves the cache and the database record is removed before the commit.
            UserRareItemRewardList.Remove(userRareReward);
            userRareReward.Remove();
            CommitDatabase();
        }
        public bool SendUserRareItemReward(int userRareItemRewardId)
        {
            var userRareReward = GetUserRareItemReward(userRareItemRewardId);
            if (userRareReward == null)
            {
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot remove userRareItemReward in database id:{0}, record not exist.", userRareItemRewardId);
                return false;
            }
            // Dropped works as a once-only flag: the first send marks it as 1, saves, commits and
            // returns true, and later calls return false.
            if (userRareReward.Dropped != 1)
            {
                userRareReward.Dropped = 1;
                userRareReward.Save();
                CommitDatabase();
                return true;
            }
            else
                return false;
        }
        #endregion

        #region UserExpansionItemReward

        /// <summary>
        /// Backing cache for expansion rewards, loaded on first access like the rare reward cache.
        /// </summary>
        ObservableCollection<UserExpansionItemReward> _userExpansionItemRewardList;

        /// <summary>
        /// User expansion item reward cache
        /// </summary>
        [Preload]
        public ObservableCollection<UserExpansionItemReward> UserExpansionItemRewardList
        {
            get
            {
                if (_userExpansionItemRewardList == null)
                {
                    // This parameterless GetUserExpansionItemReward is a different overload from
                    // the id lookup below and returns every stored record.
                    var list = GetUserExpansionItemReward();
                    _userExpansionItemRewardList = new ObservableCollection<UserExpansionItemReward>(list);
                }
                return _userExpansionItemRewardList;
            }
        }

        /// <summary>
        /// Gets the user expansion item reward.
        /// </summary>
        /// <returns></returns>
        public UserExpansionItemReward GetUserExpansionItemReward(int UserExpansionItemRewardId)
        {
            return UserExpansionItemRewardList.FirstOrDefault(x => x.UserExpansionItemRewardId == UserExpansionItemRewardId);
        }

        public UserExpansionItemReward GetFirstAvailableUserExpansionItemReward()
        {
            return UserExpansionItemRewardList.Where(x => x.Dropped == 0).FirstOrDefault();
        }

        /// <summary>
        /// Adds the user expension item reward. 
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="itemId">The item identifier.</param>
        /// <param name="xp">The xp.</param>
        /// <param name="qty">The qty.</param>
        public void AddUserExpansionItemReward(int level, int itemId, int xp, int qty)
        {
            // Same guard as for rare rewards: a zero id or zero quantity adds nothing.
            if (itemId == 0 || qty == 0)
                return;

            var userRareReward = new UserExpansionItemReward
            {
                ItemId = itemId,
                Level = level,
                Xp = xp,
                Quantity = qty,
                Dropped = 0
            };
            //database
            userRareReward.Create();

            // Like the rare reward add, this only creates and caches the record, with no commit.
            UserExpansionItemRewardList.Add(userRareReward);
        }
        public void RemoveUserExpansionItemReward(int userExpansionItemRewardId)
        {
            var userRareReward = GetUserExpansionItemReward(userExpansionItemRewardId);
            if (userRareReward == null)
            {
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot remove userExpansionItemReward in database id:{0}, record not exist.", userExpansionItemRewardId);
                return;
            }
            // Removes from the cache, then from the database, then commits.
            UserExpansionItemRewardList.Remove(userRareReward);
            userRareReward.Remove();
            CommitDatabase();
        }
        public bool SendUserExpansionItemReward(int userExpansionItemRewardId)
        {
            var userRareReward = GetUserExpansionItemReward(userExpansionItemRewardId);
            if (userRareReward == null)
            {
                EvdaFenDebugTrace.TaggedError(GetType().Name, "Cannot remove userExpansionItemReward in database id:{0}, record not exist.", userExpansionItemRewardId);
                return false;
            }
            // Marks the reward as sent only once; a second call returns false without a database
            // write.
            if (userRareReward.Dropped != 1)
            {
                userRareReward.Dropped = 1;
                userRareReward.Save();
                CommitDatabase();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Clears the user reward table.
        /// </summary>
        public void ClearUserItemReward()
        {
            // Every record in both caches is removed and saved, null entries are skipped, and both
            // caches are cleared with a single commit at the end.
            foreach (var item in UserExpansionItemRewardList)
            {
                if (item != null)
                {
                    item.Remove();
                    item.Save();
                }
            }
            foreach (var item in UserRareItemRewardList)
            {
                if (item != null)
                {
                    item.Remove();
                    item.Save();
                }
            }
            // The caches are cleared after both loops, because clearing during a foreach over the
            // same collection would break the enumeration.
            UserRareItemRewardList.Clear();
            UserExpansionItemRewardList.Clear();
            CommitDatabase();
        }
        #endregion
    }
}
