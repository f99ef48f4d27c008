/*
 * Manages the map's tile groups for a user: where each group sits, which groups are unlocked or
 * visible, what unlocking one needs and what it costs. It also holds the user's XP, level, coin
 * and gem balances, camera zoom state and a few checks that repair stored values. Static data and
 * user records are each loaded on first access into cached fields, and the dictionaries are built
 * from those cached lists. Unlocking goes through CanUnlockUserTileGroup first, then
 * UnlockUserTileGroup. That call runs its writes in one transaction, raises an event with the
 * neighbouring groups and then commits the database.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Diagnostics;
using EvdaFen.Quest;
using EvdaFen.Services;
using LanteFen.Models.DB;
using SQLite;
using UnityEngine;

#endregion

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// Loads all tile groups once and marks some of them Visible. A group becomes visible when
        /// it is unlocked and has at least one adjacency pair, or when it is locked but shares a
        /// pair with an unlocked group. The flags are set only on this first load.
        /// </summary>
        [Preload]
        public IEnumerable<TileGroup> TileGroupList
        {
            get
            {
                if (_tileGroupList == null)
                {
                    // The list must be cached before the loop. GetTileGroup goes through
                    // TileGroupDictionary, which reads this property again, and with an empty
                    // field that read would recurse without end.
                    _tileGroupList = GetTileGroupList();
                    var visibleTileGroupHashSet = new HashSet<Models.DB.TileGroup>();
                    // For each adjacency pair, an unlocked side marks itself and a locked partner
                    // as visible. A pair where both sides are locked adds nothing. The HashSet
                    // drops groups reached through several pairs.
                    foreach (var adjacentTileGroup in AdjacentTileGroupList)
                    {
                        var userTileGroup1 = GetUserTileGroup(adjacentTileGroup.TileGroup1Id);
                        var userTileGroup2 = GetUserTileGroup(adjacentTileGroup.TileGroup2Id);
                        if (userTileGroup1 != null)
                        {
                            visibleTileGroupHashSet.Add(GetTileGroup(userTileGroup1.TileGroupId));
                            if (userTileGroup2 == null)
                                visibleTileGroupHashSet.Add(GetTileGroup(adjacentTileGroup.TileGroup2Id));
                        }
                        if (userTileGroup2 != null)
                        {
                            visibleTileGroupHashSet.Add(GetTileGroup(userTileGroup2.TileGroupId));
                            if (userTileGroup1 == null)
                                visibleTileGroupHashSet.Add(GetTileGroup(adjacentTileGroup.TileGroup1Id));
                        }
                    }

                    foreach (var tileGroup in visibleTileGroupHashSet)
                    {
                        tileGroup.Visible = true;
                    }
                }
                return _tileGroupList;
            }
        }

        /// <summary>
        /// Built from TileGroupList on first use and keyed by TileGroupId. ToDictionary throws if
        /// two groups share an id.
        /// </summary>
        [Preload]
        public Dictionary<int, TileGroup> TileGroupDictionary
        {
            get
            {
                if (_tileGroupDictionary == null)
                {
                    _tileGroupDictionary = TileGroupList.ToDictionary(x => x.TileGroupId);
                }
                return _tileGroupDictionary;
            }
        }

        /// <summary>
        /// Logs the missing id first. The dictionary indexer then throws KeyNotFoundException, so
        /// callers must pass an existing id.
        /// </summary>
        public TileGroup GetTileGroup(int tileGroupId)
        {
            if (!TileGroupDictionary.ContainsKey(tileGroupId))
            {
                UnityEngine.Debug.LogError("About to fuck up:" + tileGroupId);
            }
            return TileGroupDictionary[tileGroupId];
        }

        public TileGroup GetTileGroup(float positionX, float positionZ)
        {
            int tileGroupId = GetTileGroupId(positionX, positionZ);
            return GetTileGroup(tileGroupId);
        }
        
        /// <summary>
        /// Lazily filtered, so each enumeration reflects the unlocked groups at that moment.
        /// </summary>
        public IEnumerable<TileGroup> GetLockedTileGroupList()
        {
            return TileGroupList.Where(x => GetUserTileGroup(x.TileGroupId) == null);
        }

        /// <summary>
        /// Maps each locked user structure id to the tile group under its position. It is computed
        /// once and kept until the field is cleared.
        /// </summary>
        [Preload]
        public IDictionary<int, int> LockedUserStructureTileGroupDictionary
        {
            get
            {
                if (_lockedUserStructureTileGroupDictionary == null)
                {
                    _lockedUserStructureTileGroupDictionary = GetLockedUserStructureTileGroupDictionary();
                }
                return _lockedUserStructureTileGroupDictionary;
            }
        }

        protected IDictionary<int, int> GetLockedUserStructureTileGroupDictionary()
        {
            return LockedUserStructureList.ToDictionary(x => x.LockedUserStructureId, x => GetTileGroupId(x));
        }

        private int GetTileGroupId(IUserStructure userStructure)
        {
            return GetTileGroupId(userStructure.PositionX, userStructure.PositionZ);
        }

        public int CellSizeX
        {
            get { return 1; }
        }

        public int CellSizeZ
        {
            get { return 1; }
        }

        /// <summary>
        /// Integer division drops a partial group at the map edge: a map size of 55 with a group
        /// size of 10 gives 5. Max(1, …) avoids dividing by zero when the group size is 0.
        /// </summary>
        public int TileGroupRows
        {
            get { return MapSizeZ/Mathf.Max(1, TileGroupSizeZ); }
        }

        public int TileGroupColumns
        {
            get { return MapSizeX/Mathf.Max(1, TileGroupSizeX); }
        }

        /// <summary>
        /// Ids are 1-based and row-major. With group size 10 and 5 columns, position (23, 37) gives
        /// row 3 and column 2, so the id is 3*5+2+1 = 18.
        /// </summary>
        private int GetTileGroupId(float positionX, float positionZ)
        {
            int row = (int) (positionZ/TileGroupSizeZ);
            int column = (int) (positionX/TileGroupSizeX);
            return (row*TileGroupColumns) + column + 1;
        }

        /// <summary>
        /// Reverses GetTileGroupId and returns the group's lower corner as {x, z}. Id 18 becomes
        /// 17, so column 17%5 = 2 and row 17/5 = 3, giving {20, 30}. Both divisions are integer, so
        /// CeilToInt leaves the values unchanged.
        /// </summary>
        public int[] GetTileGroupPosition(int groupId)
        {
            groupId--;
            int column = Mathf.CeilToInt((float) (groupId%TileGroupColumns));
            int row = Mathf.CeilToInt((float) (groupId/TileGroupColumns));
            int positionX = column*TileGroupSizeX;
            int positionZ = row*TileGroupSizeZ;
            return new[] {positionX, positionZ};
        }

        /// <summary>
        /// Scans every entry of the cached structure-to-group map and looks up each structure whose
        /// group matches.
        /// </summary>
        public IEnumerable<LockedUserStructure> GetLockedUserStructuresByTileGroupId(int tileGroupId)
        {
            return
                LockedUserStructureTileGroupDictionary.Where(x => x.Value == tileGroupId)
                    .Select(x => GetLockedUserStructure(x.Key));
        }

        /// <summary>
        /// Recomputes every structure's group from its position on each call, so moved structures
        /// are counted under their new group.
        /// </summary>
        public IEnumerable<UserStructure> GetUserStructuresByTileGroupId(int tileGroupId)
        {
            return UserStructureList.Where(x => GetTileGroupId(x) == tileGroupId);
        }

        /// <summary>
        /// Unlocked groups held as an ObservableCollection, so adding to it notifies bound views.
        /// </summary>
        [Preload]
        public ObservableCollection<UserTileGroup> UserTileGroupList
        {
            get
            {
                if (_userTileGroupList == null)
                {
                    var list = GetUserTileGroupList();
                    _userTileGroupList = new ObservableCollection<UserTileGroup>(list);
                }
                return _userTileGroupList;
            }
        }

        /// <summary>
        /// Keyed by TileGroupId, which assumes at most one user record per group; ToDictionary
        /// throws on duplicates.
        /// </summary>
        [Preload]
        public Dictionary<int, UserTileGroup> UserTileGroupDictionary
        {
            get
            {
                if (_userTileGroupDictioanry == null)
                {
                    _userTileGroupDictioanry = UserTileGroupList.ToDictionary(x => x.TileGroupId);
                }
                return _userTileGroupDictioanry;
            }
        }

        /// <summary>
        /// Returns null for a locked group. Across this code, a null result here is the test for
        /// "locked".
        /// </summary>
        public UserTileGroup GetUserTileGroup(int tileGroupId)
        {
            UserTileGroup result;
            return UserTileGroupDictionary.TryGetValue(tileGroupId, out result) ? result : null;
        }

        public UserTileGroup GetUserTileGroup(float positionX, float positionZ)
        {
            int tileGroupId = GetTileGroupId(positionX, positionZ);
            return GetUserTileGroup(tileGroupId);
        }

        /// <summary>
        /// Stores the unlocked group, adds it to the lists and tells listeners, with the groups
        /// beside it.
        /// </summary>
        private UserTileGroup CreateUserTileGroup(int tileGroupId)
        {
            var userTileGroup = new UserTileGroup { TileGroupId = tileGroupId };
            userTileGroup.Create();
            // The list is updated before the dictionary. If the dictionary is not built yet, it is
            // built from the list that already holds the new record, and the next line overwrites
            // the same key without harm.
            UserTileGroupList.Add(userTileGroup);
            UserTileGroupDictionary[tileGroupId] = userTileGroup;

            // For each adjacency pair that contains this group, takes the id on the other side.
            var adjacentTileGroupIdList = GetAdjacentTileGroupByTileGroupId(tileGroupId)
                .Select(x => x.TileGroup1Id == tileGroupId ? x.TileGroup2Id : x.TileGroup1Id).ToArray();
            RaiseEvent(UserTileGroupUnlocked, new UserTileGroupUnlockedEventArgs
            {
                TileGroupId = tileGroupId,
                AdjacentTileGroupIdList = adjacentTileGroupIdList
            });
            return userTileGroup;
        }

        /// <summary>
        /// Tries the unique guests not unlocked yet again once new land is open.
        /// </summary>
        private void UnlockUniqueGuestByTileGroup(TileGroup tileGroup)
        {
            foreach (Guest guest in from x in GuestList where x.IsUnique select x)
            {
                if (GetUserUnlockedUniqueGuestRecordByCharacterId(guest.CharacterId) == null)
                {
                    CheckUniqueGuestUnlocked(guest);
                }
            }
        }
        
        /// <summary>
        /// Convenience overload that discards the reasons.
        /// </summary>
        public bool CanUnlockUserTileGroup(int tileGroupId)
        {
            CannotUnlockTileReason cannotUnlockTileReason;
            return CanUnlockUserTileGroup(tileGroupId, out cannotUnlockTileReason);
        }

        /// <summary>
        /// Reasons are combined with bitwise OR, so every failing condition is reported, not just
        /// the first. Throws through GetTileGroup for an unknown id.
        /// </summary>
        public bool CanUnlockUserTileGroup(int tileGroupId, out CannotUnlockTileReason reason)
        {
            var tileGroup = GetTileGroup(tileGroupId);
            reason = CannotUnlockTileReason.None;
            if (!tileGroup.Available)
                reason |= CannotUnlockTileReason.NotAvailable;

            if (UserData.UserLevel < tileGroup.UnlockLevel)
                reason |= CannotUnlockTileReason.NotEnoughLevel;

            if (!CanSpendCoin(tileGroup.BuyCoin))
                reason |= CannotUnlockTileReason.NotEnoughCoin;

            if (!HasAdjacentTileGroup(tileGroupId))
                reason |= CannotUnlockTileReason.NoAdjacentTileGroup;

            var tileGroupItemRequirements = GetTileGroupItemRequirementByTileGroupId(tileGroupId);
            // One short item sets the flag; checking the rest would not change the result.
            foreach (var tileGroupItemRequirement in tileGroupItemRequirements)
            {
                if (!CanSpendItem(tileGroupItemRequirement.ItemId, tileGroupItemRequirement.Quantity))
                {
                    reason |= CannotUnlockTileReason.ItemRequirement;
                    break;
                }
            }

            // Only checks that a user quest record exists for the quest; its progress is not
            // examined.
            if (tileGroup.AvailableQuestId > 0)
            {
                var userQuest = GetUserQuest(tileGroup.AvailableQuestId);
                if (userQuest == null)
                {
                    reason |= CannotUnlockTileReason.QuestRequirement;
                }
            }

            return reason == CannotUnlockTileReason.None;
        }

        /// <summary>
        /// Does not call CanUnlockUserTileGroup itself, so callers must check first. Coin is
        /// clamped at zero by SpendCoin, and item quantities are subtracted as stored.
        /// </summary>
        public void UnlockUserTileGroup(int tileGroupId)
        {
            Mvx.TaggedTrace(GetType().Name, "UnlockUserTileGroup");

            TryRunInTransaction(() =>
            {
                var tileGroup = GetTileGroup(tileGroupId);
                CreateUserTileGroup(tileGroup.TileGroupId);
                SpendCoin(tileGroup.BuyCoin, "unlock_tile");
                UnlockUniqueGuestByTileGroup(tileGroup);
                var tileGroupItemRequirements = GetTileGroupItemRequirementByTileGroupId(tileGroupId);
                var consumedItemAmountList = new Dictionary<int, int>();
                // XP reward is the group id times three, so unlocking group 18 grants 54 XP.
                EarnXp(tileGroup.TileGroupId * 3);
                foreach (var tileGroupItemRequirement in tileGroupItemRequirements)
                {
                    var userItem = GetUserItem(tileGroupItemRequirement.ItemId);
                    userItem.Quantity -= tileGroupItemRequirement.Quantity;
                    userItem.Save();

                    int value;
                    // Sums quantities per item, so two requirements for the same item produce one
                    // expense log entry.
                    if (!consumedItemAmountList.TryGetValue(tileGroupItemRequirement.ItemId, out value))
                    {
                        consumedItemAmountList.Add(tileGroupItemRequirement.ItemId, 0);
                    }

                    consumedItemAmountList[tileGroupItemRequirement.ItemId] += tileGroupItemRequirement.Quantity;
                }
                foreach (var consumedItemAmount in consumedItemAmountList)
                {
                    // Name lookup and logging failures are swallowed so that statistics cannot
                    // abort the unlock transaction.
                    try
                    {
                        var itemName = GetItem(consumedItemAmount.Key).ItemName;
                        IStatisticsService.LogExpense("tile_group", string.Format("unlock_tile_group_{0}", itemName),
                            "item", consumedItemAmount.Value);
                    }
                    catch (Exception)
                    {
                    }
                }
            });

            Mvx.TaggedTrace(GetType().Name, "UnlockUserTileGroup Finished");
            // Runs after the transaction, so the commit covers every write made above.
            CommitDatabase();
        }

        [Preload]
        public IEnumerable<AdjacentTileGroup> AdjacentTileGroupList
        {
            get
            {
                if (_adjacentTileGroupList == null)
                {
                    var list = GetAdjacentTileGroupList();
                    _adjacentTileGroupList = new List<AdjacentTileGroup>(list);
                }
                return _adjacentTileGroupList;
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no pair has the id.
        /// </summary>
        public AdjacentTileGroup GetAdjacentTileGroup(int adjacentTileGroupId)
        {
            return AdjacentTileGroupList.First(x => x.AdjacentTileGroupId == adjacentTileGroupId);
        }

        public IEnumerable<AdjacentTileGroup> GetAdjacentTileGroupByTileGroupId(int tileGroupId)
        {
            return
                AdjacentTileGroupList.Where(x => x.TileGroup1Id == tileGroupId || x.TileGroup2Id == tileGroupId);
        }

        /// <summary>
        /// Returns the locked sides of the given pairs that are already marked Visible. The HashSet
        /// removes repeats.
        /// </summary>
        private IEnumerable<TileGroup> GetVisibleLockedTileGroupList(IEnumerable<AdjacentTileGroup> adjacentTileGroupList)
        {
            var visibleLockedTileGroupList = new HashSet<TileGroup>();
            foreach (var adjacentTileGroup in adjacentTileGroupList)
            {
                var userTileGroup1 = GetUserTileGroup(adjacentTileGroup.TileGroup1Id);
                var userTileGroup2 = GetUserTileGroup(adjacentTileGroup.TileGroup2Id);
                var tileGroup1 = GetTileGroup(adjacentTileGroup.TileGroup1Id);
                var tileGroup2 = GetTileGroup(adjacentTileGroup.TileGroup2Id);
                if (userTileGroup1 == null && tileGroup1.Visible)
                {
                    visibleLockedTileGroupList.Add(tileGroup1);
                }
                if (userTileGroup2 == null && tileGroup2.Visible)
                {
                    visibleLockedTileGroupList.Add(tileGroup2);
                }
            }
            return visibleLockedTileGroupList;
        }

        /// <summary>
        /// Counterpart of GetVisibleLockedTileGroupList: returns the locked sides that are not yet
        /// marked Visible.
        /// </summary>
        private IEnumerable<TileGroup> GetBecomeVisibleLockedTileGroupList(
            IEnumerable<AdjacentTileGroup> adjacentTileGroupList)
        {
            var becomeCanUnlockLockedTileGroupList = new HashSet<TileGroup>();
            foreach (var adjacentTileGroup in adjacentTileGroupList)
            {
                var userTileGroup1 = GetUserTileGroup(adjacentTileGroup.TileGroup1Id);
                var userTileGroup2 = GetUserTileGroup(adjacentTileGroup.TileGroup2Id);
                var tileGroup1 = GetTileGroup(adjacentTileGroup.TileGroup1Id);
                var tileGroup2 = GetTileGroup(adjacentTileGroup.TileGroup2Id);
                if (userTileGroup1 == null && !tileGroup1.Visible)
                {
                    becomeCanUnlockLockedTileGroupList.Add(tileGroup1);
                }
                if (userTileGroup2 == null && !tileGroup2.Visible)
                {
                    becomeCanUnlockLockedTileGroupList.Add(tileGroup2);
                }
            }
            return becomeCanUnlockLockedTileGroupList;
        }

        /// <summary>
        /// True when any pair links this group to an unlocked group. The scan is linear over all
        /// pairs and stops at the first match.
        /// </summary>
        public bool HasAdjacentTileGroup(int tileGroupId)
        {
            foreach (var adjacentTileGroup in AdjacentTileGroupList)
            {
                if (adjacentTileGroup.TileGroup1Id == tileGroupId && GetUserTileGroup(adjacentTileGroup.TileGroup2Id) != null)
                {
                    return true;
                }
                if (adjacentTileGroup.TileGroup2Id == tileGroupId && GetUserTileGroup(adjacentTileGroup.TileGroup1Id) != null)
                {
                    return true;
                }
            }
            return false;
        }

        [Preload]
        public IEnumerable<TileGroupItemRequirement> TileGroupItemRequirementList
        {
            get
            {
                if (_tileGroupItemRequirementList == null)
                {
                    _tileGroupItemRequirementList = GetTileGroupItemRequirementList();
                }
                return _tileGroupItemRequirementList;
            }
        }

        public TileGroupItemRequirement GetTileGroupItemRequirement(int tileGroupItemRequirementId)
        {
            return TileGroupItemRequirementList.First(x => x.TileGroupItemRequirementId == tileGroupItemRequirementId);
        }

        public IEnumerable<TileGroupItemRequirement> GetTileGroupItemRequirementByTileGroupId(int tileGroupId)
        {
            return TileGroupItemRequirementList.Where(x => x.TileGroupId == tileGroupId);
        }

        /// <summary>
        /// Each event object is created on first access, so handlers attached before any raise are
        /// kept.
        /// </summary>
        public EventObject<UserLevelUpEventArgs> UserLevelUp
        {
            get { return _userLevelUp ?? (_userLevelUp = new EventObject<UserLevelUpEventArgs>()); }
        }

        public EventObject<VehicleSpawnedEventArgs> VehicleSpawned
        {
            get { return _VehicleSpawned ?? (_VehicleSpawned = new EventObject<VehicleSpawnedEventArgs>()); }
        }

        public EventObject<VehicleLeaveEventArgs> VehicleLeave
        {
            get { return _VehicleLeave ?? (_VehicleLeave = new EventObject<VehicleLeaveEventArgs>()); }
        }

        public EventObject<GuestSpawnedEventArgs> GuestSpawned
        {
            get { return _GuestSpawned ?? (_GuestSpawned = new EventObject<GuestSpawnedEventArgs>()); }
        }

        [Preload]
        public UserData UserData
        {
            get
            {
                if (_userData == null)
                {
                    _userData = GetUserData();
                }
                return _userData;
            }
        }

        #region Camera

        /// <summary>
        /// Stores a one-shot zoom value: CanGetCurrentCameraZoomAmount reports it as pending until
        /// GetCurrentCameraZoomAmount reads it.
        /// </summary>
        public void SetCurrentCameraZoomAmount(float zoomAmount)
        {
            _currentCameraZoomAmount = zoomAmount;
            _zoomAmountSet = true;
        }

        public bool CanGetCurrentCameraZoomAmount()
        {
            return _zoomAmountSet;
        }

        public float GetCurrentCameraZoomAmount()
        {
            // Reading clears the pending flag, so a second read returns the same value while
            // CanGet reports false.
            _zoomAmountSet = false;
            return _currentCameraZoomAmount;
        }

        public void SetIsCameraZoomed(bool flag)
        {
            _isCameraZoomed = flag;
        }

        public bool GetIsCameraZoomed()
        {
            return _isCameraZoomed;
        }

        #endregion
        
        #region User Stuffs

        /// <summary>
        /// When the stored fetcher slot count is between 1 and 4, deletes all slots and recreates
        /// them from the fetcher id of the lowest slot, then rebuilds the request item objects.
        /// Zero slots or five or more are left as they are.
        /// </summary>
        public void CheckIncorrectOrderBoat()
        {
            var userslot = new List<UserFetcherSlot>(Connection.Table<UserFetcherSlot>().OrderBy(i => i.Slot).ToList());
            if(userslot.Count<5 && userslot.Count>0){
                UnityEngine.Debug.Log("Fucked!!!");
                UserFetcherSlot i=userslot[0];
                Connection.DeleteAll<UserFetcherSlot>();
                CreateUserFetchSlot(i.UserFetcherId);
                CreateFetcherRequestItemObjectList(55);

            }

        }

        /// <summary>
        /// Caps stored XP at one below the next level's requirement. At the last level the last
        /// level's own config is used. Example: a requirement of 500 and stored XP of 620 becomes
        /// 499.
        /// </summary>
        public void CheckIncorrectUserXp()
        {
            var nextLevel = UserData.UserLevel + 1;
            if (nextLevel > LevelConfigList.ToList().Count)
            {
                nextLevel = LevelConfigList.ToList().Count;
            }
            var nextLevelRequirement = GetLevelConfig(nextLevel);
            if (UserData.UserXp > nextLevelRequirement.RequireXp)
            {
                UserData.UserXp = (nextLevelRequirement.RequireXp - 1);
                UserData.Save();
            }
        }

        /// <summary>
        /// Saves even when nothing was changed.
        /// </summary>
        public void CheckIncorrectCurrency()
        {
            if (UserData.UserCoin < 0)
            {
                UserData.UserCoin = 0;
            }
            if (UserData.UserGem < 0)
            {
                UserData.UserGem = 0;
            }
            UserData.Save();
        }

        public void ResetXp()
        {
            UserData.UserXp = 0;
            UserData.Save();
        }

        /// <summary>
        /// Adds XP and applies as many level-ups as the total covers. Example: level 3 with 80 XP
        /// earns 50, and level 4 requires 100. The total of 130 passes, so level becomes 4 and 30
        /// XP remains. If level 5 requires 200, the loop stops and 30 is saved.
        /// </summary>
        public void EarnXp(int amount)
        {
            var temp = UserData.UserXp + amount;
            var updated = false;
            var gemBonus = false;
            // At the last level, the current level's requirement is used as the threshold instead
            // of a next level.
            var nextLevelRequirement = GetLevelConfig(UserData.UserLevel);
            if (UserData.UserLevel < LevelConfigList.Count())
            {
                nextLevelRequirement = GetLevelConfig(UserData.UserLevel + 1);
            }
            lock (UserData.XpLock)
            {
                TryRunInTransaction(() =>
                {
                    
                    // This addition is overwritten by the final value of temp before saving.
                    UserData.UserXp += amount;
                    while (nextLevelRequirement != null && temp >= nextLevelRequirement.RequireXp && !gemBonus)
                    {
                        //is bonus gem?
                        if (UserData.UserLevel < LevelConfigList.Count())
                        {
                            temp -= nextLevelRequirement.RequireXp;
                            UserData.UserLevel++;
                        }
                        else
                        {
                            // At the last level, XP is pinned at the requirement, and the
                            // gem-bonus flag both ends the loop and is passed in the event.
                            temp = nextLevelRequirement.RequireXp;
                            gemBonus = true;
                        }

                        nextLevelRequirement = GetLevelConfig(UserData.UserLevel);
                        //level up
                        if (UserData.UserLevel < LevelConfigList.Count())
                        {
                            nextLevelRequirement = GetLevelConfig(UserData.UserLevel + 1);
                            CheckAndStartUserQuestsByLevel();
                            UnlockUniqueGuestByLevel();
                            AddUserNewStructureRecordByLevel();
                            SubmitAndResetUserIncomeRecordList();
                            SubmitAndResetUserStorageRecordList();
                            InvokeOnMainThread(() => IStatisticsService.LogStorageAmount());
                        }
                        updated = true;
                    }
                    UserData.UserXp = temp;
                    UserData.Save();
                });
            }
            // The event is raised outside the lock and transaction, once per call, however many
            // levels were gained.
            if (updated)
            {
                this.RaiseEvent(UserLevelUp, new UserLevelUpEventArgs
                {
                    UserLevel = UserData.UserLevel,
                    GemBonus = gemBonus
                });

            }
        }

        /// <summary>
        /// The balance is saved before logging, and logging errors are swallowed, so a statistics
        /// failure never undoes the earned coin.
        /// </summary>
        public void EarnCoin(int amount, string system = "", string orderId = "")
        {
            UserData.UserCoin += amount;
            UserData.Save();
            try
            {
                IStatisticsService.LogEarnCoin(amount, system, orderId);
            }
            catch (Exception)
            {
            }
        }

        public bool CanSpendCoin(int amount)
        {
            return UserData.UserCoin >= amount;
        }

        /// <summary>
        /// Clamps the balance at zero instead of rejecting a spend larger than the balance.
        /// </summary>
        public void SpendCoin(int amount, string system = "")
        {
            UserData.UserCoin -= amount;
            if (UserData.UserCoin < 0)
            {
                UserData.UserCoin = 0;
            }
            UserData.Save();
            try
            {
                IStatisticsService.LogSpendCoin(amount, system);
            }
            catch (Exception)
            {
            }
        }

        public void EarnGem(int amount, string system = "", string orderId = "")
        {
            UnityEngine.Debug.Log("Earning gem!!!!:" + amount);
            // Zero or negative amounts are not applied. They are reported to statistics on the
            // main thread and the method returns.
            if (amount <= 0)
            {
                InvokeOnMainThread(() => IStatisticsService.LogIncorrectGem("earn", amount));
                return;
            }
            UserData.UserGem += amount;
            UserData.Save();
            try
            {
                IStatisticsService.LogEarnGem(amount, system, orderId);
            }
            catch (Exception)
            {
            }
        }

        public bool CanSpendGem(int amount)
        {
            return UserData.UserGem >= amount;
        }

        /// <summary>
        /// Rejects zero or negative amounts the same way EarnGem does. A spend larger than the
        /// balance is clamped at zero.
        /// </summary>
        public void SpendGem(int amount, string system = "")
        {
            if (amount <= 0)
            {
                InvokeOnMainThread(() => IStatisticsService.LogIncorrectGem("spend", amount));
                return;
            }

            UserData.UserGem -= amount;
            if (UserData.UserGem < 0)
            {
                UserData.UserGem = 0;
            }
            UserData.Save();
            try
            {
                IStatisticsService.LogSpendGem(amount, system);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
