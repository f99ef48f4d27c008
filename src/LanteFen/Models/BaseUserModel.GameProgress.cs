/*
 * Holds the per-user game-progress part of the model: storage and purchase counters, cached static
 * tables, UI flags, daily bonus rollover, vehicle rushing, database transaction handling,
 * reflective preloading, main-thread event raising and the periodic game-progress tick. The lazily
 * cached lists marked with the Preload attribute are filled either on first access or all at once
 * through PreloadAsync, which finds them by reflection. UpdateGameProgress is the central tick: it
 * opens a database transaction, and at most about once per second of game time it walks copies of
 * the user's quests, structures, spots, factory slots, facility events and board orders, advancing
 * timers and completing finished work. Writes that must be grouped go through TryRunInTransaction,
 * while CommitDatabase closes the outermost transaction. Shared state such as CurrentGameTime,
 * dbLock and gameProgressLock ties these paths together.
 */
#define EVDAFEN_DEBUG_TRACE

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.ResourceLoader;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Quest;
using EvdaFen.Data;
using EvdaFen.IO;
using LanteFen.Models.DB;
using LanteFen.Services;
using SQLite;
using UnityEngine;

using System.Windows;
using LanteFen.Interactivity;
using System.Linq;
namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, IQuestService
    {

        /// <summary>
        /// Picks a storage record bucket from how full storage is, creating and registering the
        /// record on first use, then increments its Count under the record's own lock and saves it.
        /// </summary>
        public UserStorageRecord UpdateUserStorageRecord()
        {
            int maxCount = UserData.StorageCount;
            int currentCount = GetStorageUserItemCount();

            // Any fill level other than exactly one or two below the maximum falls through to
            // "full"; e.g. with StorageCount 20, a count of 19 gives "remain_1", 18 gives
            // "remain_2", and 17 or 20 gives "full".
            string userStorageRecordType = "full";
            if (currentCount == maxCount - 1)
            {
                userStorageRecordType = "remain_1";
            }
            else if (currentCount == maxCount - 2)
            {
                userStorageRecordType = "remain_2";
            }

            UserStorageRecord userStorageRecord = GetUserStorageRecord(userStorageRecordType);
            // A missing record is created in storage and added to UserStorageRecordList, so the
            // next lookup for the same type finds it instead of creating a duplicate.
            if (userStorageRecord == null)
            {
                userStorageRecord = new UserStorageRecord
                {
                    Type = userStorageRecordType,
                };
                userStorageRecord.Create();
                UserStorageRecordList.Add(userStorageRecord);
            }

            // Increment and save happen together under the lock so concurrent callers cannot both
            // read the same Count.
            lock (userStorageRecord.UpdateLock)
            {
                ++userStorageRecord.Count;
                userStorageRecord.Save();
            }

            return userStorageRecord;
        }

        /// <summary>
        /// A purchase of a given currency bumps its purchase sequence and restarts its action
        /// sequence at zero; any other type string changes nothing but UserData is still saved.
        /// </summary>
        public void UpdateIapPurchaseSequence(string type)
        {
            if (type == "coin")
            {
                UserData.CoinPurchaseSequence += 1;
                UserData.CoinActionSequence = 0;
            }
            else if (type == "gem")
            {
                UserData.GemPurchaseSequence += 1;
                UserData.GemActionSequence = 0;
            }
            UserData.Save();
        }

        /// <summary>
        /// Counts actions since the last purchase of that currency; UpdateIapPurchaseSequence
        /// resets this counter to zero.
        /// </summary>
        public void UpdateIapActionSequence(string type)
        {
            if (type == "coin")
            {
                UserData.CoinActionSequence += 1;
            }
            else if (type == "gem")
            {
                UserData.GemActionSequence += 1;
            }
            UserData.Save();
        }

        [Preload]
        public IEnumerable<LevelBundleMapping> LevelBundleMappingList
        {
            get
            {
                // Loaded once and cached; later reads return the same sequence without reloading.
                if (_levelBundleMappingList == null)
                {
                    _levelBundleMappingList = GetLevelBundleMappingList();
                }

                return _levelBundleMappingList;
            }
        }

        public LevelBundleMapping GetLevelBundleMapping(int userLevel)
        {
            // Returns null when no mapping exists for that level.
            return LevelBundleMappingList.FirstOrDefault(x => x.UserLevel == userLevel);
        }

        public IEnumerable<LevelBundleMapping> GetLevelBundleMappingListByNotifyLevel(int notifyLevel)
        {
            // The filter is deferred, so it is evaluated each time the result is enumerated; it
            // yields every mapping whose NotifyLevel is at or below the given level.
            return LevelBundleMappingList.Where(x => x.NotifyLevel <= notifyLevel);
        }

        /// <summary>
        /// Only remembers where the build panel was left; nothing is saved here.
        /// </summary>
        public void UpdateLastBuildPanelInfo(string structureType, float offset)
        {
            LastBuildPanelStructureType = structureType;
            LastBuildPanelDragPanelOffset = offset;
        }

        public void UpdateLastStorageItemType(string itemType)
        {
            LastStorageItemType = itemType;
        }

        public Dictionary<int, int> LastSelectedItemDictionary
        {
            get
            {
                if (_lastSelectedItemDictionary == null)
                {
                    // Created on first access and kept only in memory on this model instance.
                    _lastSelectedItemDictionary = new Dictionary<int, int>();
                }

                return _lastSelectedItemDictionary;
            }
        }

        /// <summary>
        /// Inserts a new entry or overwrites the existing one, so each user structure keeps just
        /// its most recent selection.
        /// </summary>
        public void UpdateLastSelectedItem(int userStructureId, int itemId)
        {
            if (LastSelectedItemDictionary.ContainsKey(userStructureId))
            {
                LastSelectedItemDictionary[userStructureId] = itemId;
            }
            else
            {
                LastSelectedItemDictionary.Add(userStructureId, itemId);
            }
        }

        /// <summary>
        /// Returns 0 for a structure with no remembered selection, so callers must treat 0 as none.
        /// </summary>
        public int GetLastSelectedItem(int userStructureId)
        {
            if (LastSelectedItemDictionary.ContainsKey(userStructureId) == true)
            {
                return LastSelectedItemDictionary[userStructureId];

            }
            else
            {
                return 0;
            }
        }

        [Preload]
        public IEnumerable<LevelDailyBonus> LevelDailyBonusList
        {
            get
            {
                if (_levelDailyBonusList == null)
                {
                    _levelDailyBonusList = GetDailyBonusList();
                }

                return _levelDailyBonusList;
            }
        }
        /// <summary>
        /// Counts the daily bonus entries for the user's current level from UserData, which sets
        /// how many days the bonus cycle has before it wraps.
        /// </summary>
        public int GetLevelDailyBonusRange(int userLevel)
        {
            return this.GetLevelDailyBonusByLevel().Count();
        }

        /// <summary>
        /// 獲取本等級的 Daily Bonus
        /// </summary>
        public IEnumerable<LevelDailyBonus> GetLevelDailyBonusByLevel()
        {
            return LevelDailyBonusList.Where(x => x.UserLevel == UserData.UserLevel);
        }

        /// <summary>
        /// Returns null when the level and day pair has no entry.
        /// </summary>
        public LevelDailyBonus GetLevelDailyBonus(int userLevel, int day)
        {
            return LevelDailyBonusList.Where(x => x.UserLevel == userLevel && x.DayRef == day).FirstOrDefault();
        }

        /// <summary>
        /// Advances the daily bonus day when the real clock has passed the end of the day the bonus
        /// was last taken; returns false if still within that day, true once the day counter and
        /// taken time are updated.
        /// </summary>
        public bool UpdateDailyBonus(DateTime now)
        {
            DateTime dateTime1 = this.UserData.LastDailyBonusTakenTime;
            // The cutoff is 23:59:59 on the calendar day of the last claim, so any time on a later
            // day counts as a new day.
            DateTime dateTime2 = new DateTime(dateTime1.Year, dateTime1.Month, dateTime1.Day, 23, 59, 59);
            TimeSpan timeSpan1 = dateTime2 - dateTime1;
            DateTime dateTime3 = DateTime.Now;
            TimeSpan timeOfDay = dateTime3.TimeOfDay;
            // Measured from DateTime.Now; e.g. last taken on the 10th at 08:00 gives a cutoff of
            // the 10th 23:59:59, so a call on the 11th at 09:00 gives about 9 hours and continues
            // the streak, while the 12th at 09:00 gives about 33 hours.
            TimeSpan timeSpan2 = dateTime3 - dateTime2;
            if (timeSpan2.TotalSeconds <= 0.0)
                return false;
            // A gap of a full day or more past the cutoff means a whole calendar day was skipped,
            // so the streak restarts at day 1.
            if (timeSpan2.TotalDays >= 1.0)
            {
                this.UserData.LastDailyBonusTakenDay = 1;
            }
            else
            {
                ++this.UserData.LastDailyBonusTakenDay;
                // Wraps back to day 1 after the last bonus day of the current level, e.g. with 7
                // entries day 8 becomes day 1.
                if (this.UserData.LastDailyBonusTakenDay > this.GetLevelDailyBonusRange(this.UserData.UserLevel))
                    this.UserData.LastDailyBonusTakenDay = 1;
            }

            // Year 1 is DateTime's default value, meaning no bonus was ever taken, so the day is
            // forced to 1 regardless of the computation above.
            if (dateTime1.Year == 1)
            {
                this.UserData.LastDailyBonusTakenDay = 1;
                this.UserData.LastDailyBonusTakenTime = dateTime3;
                return true;
            }
            else
            {
                UserData.LastDailyBonusTakenTime = dateTime3;
                return true;
            }
        }


        /// <summary>
        /// Assignment happens only under UIPanelOpenedLock and only when the value actually
        /// differs.
        /// </summary>
        public void UpdateUIPanelOpened(bool flag)
        {
            lock (UserData.UIPanelOpenedLock)
            {
                if (UserData.IsUIPanelOpened != flag)
                {
                    UserData.IsUIPanelOpened = flag;
                }
            }
        }

        public void UpdateEditMode(bool flag)
        {
            UserData.IsEditMode = flag;
        }

        public void UpdateMapCutsceneStarted(bool flag)
        {
            UserData.IsMapCutsceneStarted = flag;
        }

        public void UpdatePanelHideMainMenu(bool flag)
        {
            UserData.IsPanelHideMainMenu = flag;
        }

        public void UpdateFactoryPanelOpened(bool flag)
        {
            UserData.IsFactoryPanelOpened = flag;
        }

        public void UpdateHasAskedForReview(bool flag)
        {
            UserData.HasAskedForReview = flag;
        }

        [Preload]
        public IEnumerable<Vehicle> VehicleList
        {
            get
            {
                if (_vehicleList == null)
                {
                    _vehicleList = GetVehicleList();
                }

                return _vehicleList;
            }
        }

        /// <summary>
        /// Uses First, so an unknown vehicle and tier pair throws InvalidOperationException instead
        /// of returning null.
        /// </summary>
        public Vehicle GetVehicle(int vehicleId, int tier)
        {
            return VehicleList.First(x => x.VehicleId == vehicleId && x.Tier == tier);
        }

        public Vehicle GetVehicle(string vehicleName, int tier)
        {
            return VehicleList.First(x => x.VehicleName == vehicleName && x.Tier == tier);
        }

        /// <summary>
        /// Spends gems to finish a vehicle's wait at once: if the gems can be spent, it logs,
        /// charges, rewinds the spawn timers, notifies listeners and runs the guest spawn, all
        /// inside one transaction; otherwise it does nothing.
        /// </summary>
        public void SpeedUpVehicle(string vehicleName, int tier)
        {
            Vehicle vehicle = GetVehicle(vehicleName, tier);

            if (this.CanSpendGem(vehicle.RushGem) == true)
            {
                this.TryRunInTransaction(() =>
                {
                    InvokeOnMainThread(() =>
                    {
                        // Statistics logging is pushed to the main thread while the rest of the
                        // transaction continues on the calling thread.
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.rushBoat, vehicle.RushGem, string.Empty, 0, string.Empty, string.Empty);
                        IStatisticsService.LogIapActionSequence("gem", 0, "rush_boat", vehicle.RushGem, string.Empty);
                    });

                    this.SpendGem(vehicle.RushGem, "RushVehicle");

                    // Backdating the last spawn by a full SpawnPeriod makes the next spawn due
                    // immediately; e.g. at game time 1000 with SpawnPeriod 300 and TweenInPeriod
                    // 20 the boat time becomes 700 and the guest time 720.
                    UserData.BoatLastSpawnGameTime = CurrentGameTime - vehicle.SpawnPeriod;
                    UserData.GuestLastSpawnGameTime = CurrentGameTime - vehicle.SpawnPeriod + vehicle.TweenInPeriod;

                    // The deduction event is attached to the level 1 user structure of the first
                    // Pier; First throws if no Pier structure exists.
                    Structure structure = StructureList.First(x => x is Pier);
                    UserStructure userStructure = this.GetUserStructure(structure.StructureId, 1, string.Empty, 0);

                    this.RaiseEvent(this.UserStructureResourceDeducted,
                        new UserStructureResourceDeductedEventArgs
                        {
                            UserStructureId = userStructure.UserStructureId,
                            DeductValue = vehicle.RushGem,
                            DeductType = "gem"
                        });

                    // Called after the timers are rewound so the spawn process sees the vehicle as
                    // due in this same transaction.
                    SpawnGuestProcess();
                });
            }
        }

        #region Database

        /// <summary>
        /// Gets the unit of work service.
        /// </summary>
        protected IUnitOfWork UnitOfWork
        {
            get
            {
                // Resolved from the Mvx container on first use and cached for the model's
                // lifetime; the same pattern is used by the properties below.
                if (_unitOfWork == null)
                {
                    _unitOfWork = Mvx.Resolve<IUnitOfWork>();
                }

                return _unitOfWork;
            }
        }

        protected ISQLiteConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    // The connection is taken from the registered Database object, not resolved
                    // directly as a service.
                    _connection = Mvx.Resolve<Database>().Connection;
                }

                return _connection;
            }
        }

        public IStatisticsService IStatisticsService
        {
            get
            {
                if (_iStatisticsService == null)
                {
                    _iStatisticsService = Mvx.Resolve<IStatisticsService>();
                }

                return _iStatisticsService;
            }
        }

        public IVoiceOverService IVoiceOverService
        {
            get
            {
                if (_iVoiceOverService == null)
                {
                    _iVoiceOverService = Mvx.Resolve<IVoiceOverService>();
                }

                return _iVoiceOverService;
            }
        }

        public IMvxSound IMvxSound
        {
            get
            {
                if (_iMvxSound == null)
                {
                    _iMvxSound = Mvx.Resolve<IMvxSound>();
                }

                return _iMvxSound;
            }
        }

        /// <summary>
        /// Opens a transaction only if transactions are enabled and none is active, so repeated
        /// calls during a tick do not nest a second BEGIN.
        /// </summary>
        private void TryBeginDatabaseTransaction()
        {
            if (FeatureSwitch.CurrentSettings.DisableTransaction)
            {
                return;
            }


            lock (dbLock)
            {
                if (Connection != null && Connection.IsInTransaction == false)
                {
                    Connection.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// Commit the transaction.
        /// </summary>
        public void CommitDatabase()
        {
            // The unit of work is committed even when database transactions are disabled by the
            // feature switch.
            if (FeatureSwitch.CurrentSettings.UseUnitOfWork)
            {
                UnitOfWork.Commit();
            }

            if (FeatureSwitch.CurrentSettings.DisableTransaction)
            {
                return;
            }


            lock (dbLock)
            {
                try
                {
                    // Commits only when the transaction depth is 1, so a commit requested from
                    // inside a nested level leaves the outer transaction open.
                    if (Connection != null && Connection.IsInTransaction == true && Connection.TransactionDepth == 1)
                    {
                        Connection.Commit();
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and a rollback is attempted; a failing rollback is logged
                    // too, and nothing is rethrown to the caller.
                    Mvx.Trace("DB exception: " + e.Message);
                    try
                    {
                        Connection.Rollback();
                    }
                    catch (Exception e2)
                    {
                        Mvx.Trace("DB exception: " + e2.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Runs an action with database writes in one of three modes chosen by feature switches:
        /// directly with no transaction or lock, inside an open transaction left for CommitDatabase
        /// to finish, or inside a transaction that is committed by the unit of work or by the
        /// connection's RunInTransaction.
        /// </summary>
        public void TryRunInTransaction(System.Action action)
        {
            if (FeatureSwitch.CurrentSettings.DisableTransaction)
            {
                // With transactions disabled the action runs without taking dbLock.
                action();
                return;
            }


            if (FeatureSwitch.CurrentSettings.DisableTransactionPoint)
            {
                // The action runs while dbLock is held; C# locks are reentrant, so an action that
                // calls back into this method on the same thread does not deadlock.
                lock (dbLock)
                {
                    if (Connection != null && Connection.IsInTransaction == false)
                    {
                        Connection.BeginTransaction();
                    }

                    // No commit happens in this mode; the transaction stays open until
                    // CommitDatabase ends it.
                    action();
                }
            }
            else
            {
                lock (dbLock)
                {
                    if (Connection != null && Connection.IsInTransaction == false)
                    {
                        Connection.BeginTransaction();
                    }

                    if (FeatureSwitch.CurrentSettings.UseUnitOfWork)
                    {
                        action();
                        UnitOfWork.Commit();
                    }
                    else
                    {
                        // Without the unit of work, the connection's RunInTransaction wraps and
                        // finishes the action itself.
                        Connection.RunInTransaction(action);
                    }
                }
            }
        }

        #endregion

        #region Preload

        public List<PropertyInfo> PreloadPropertyList
        {
            get
            {
                if (_preloadPropertyList == null)
                {
                    // Gathers public and non-public instance properties carrying PreloadAttribute,
                    // including inherited attributes, sorted by name so the preload order is
                    // stable; the list is cached after the first call.
                    _preloadPropertyList = GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                                      .OrderBy(x => x.Name)
                                      .Where(x => x.GetCustomAttributes(true).Any(attribute => attribute is PreloadAttribute))
                                      .ToList();
                }

                return _preloadPropertyList;
            }
        }

        /// <summary>
        /// Iterator that fills each preload property by invoking its getter, yielding a progress
        /// fraction after each one so callers such as a coroutine can spread the work across
        /// frames.
        /// </summary>
        public IEnumerable PreloadAsync()
        {
            int i = 0;
            int total = PreloadPropertyList.Count;

            while (i < total)
            {
                var property = PreloadPropertyList[i];

                // cannot use reflection to preload if not public
                var getMethod = property.GetGetMethod();

                if (getMethod == null)
                {
                    // Non-public getters are logged as errors and skipped, but still count toward
                    // the progress total.
                    Mvx.Error("Cannot preload {0}: not public?", property.Name);
                }
                else
                {
                    Mvx.TaggedTrace(GetType().Name, "Preload " + property.Name);

                    // invoke the getter method
                    getMethod.Invoke(this, null);

                    Mvx.TaggedTrace(GetType().Name, "Preload " + property.Name + " completed");
                }

                // Progress is yielded before incrementing, so with 4 properties the values are 0,
                // 0.25, 0.5, 0.75 and then 1.0; with none the loop is skipped and only 1.0 is
                // yielded, avoiding a division by zero.
                yield return (float)i / total;

                i++;
            }

            yield return 1.0f;
        }

        /// <summary>
        /// Drains the iterator on the calling thread, loading every preload property before
        /// returning.
        /// </summary>
        public void Preload()
        {
            var enumerator = PreloadAsync().GetEnumerator();

            while (enumerator.MoveNext()) ;
        }

        #endregion

        #region Event Raising

        /// <summary>
        /// A handler with no subscribers is skipped; otherwise raising is marshalled to the main
        /// thread so listeners can touch UI objects.
        /// </summary>
        protected void RaiseEvent<T>(EventHandler<MvxValueEventArgs<T>> eventHandler, T value)
        {
            if (eventHandler == null)
            {
                return;
            }

            InvokeOnMainThread(() => eventHandler.Raise(this, value));
        }

        /// <summary>
        /// Same main-thread dispatch for EventObject-based events.
        /// </summary>
        protected void RaiseEvent<TEventArgs>(EventObject<TEventArgs> eventObject, TEventArgs value) where TEventArgs : EventArgs
        {
            InvokeOnMainThread(() => eventObject.Raise(this, value));
        }

        /// <summary>
        /// Interaction requests are also raised on the main thread.
        /// </summary>
        protected void RaiseRequest<T>(InteractionRequest<T> request, T context)
        {
            InvokeOnMainThread(() => request.Raise(context));
        }

        #endregion

        #region Game Progress (Evaluation)

        /// <summary>
        /// Set only by UpdateGameProgress and read by all the timer computations below, so they all
        /// measure against the time of the latest tick.
        /// </summary>
        public float CurrentGameTime { get; private set; }

        // Main thread normally calls this method through Unity.Update(). However, if the app
        // is resumed from being suspended, this method will be called by the resuming thread
        // first before the main thread resumes. At that time, this method may first evaluate
        // the outdated data if the main thread has not resumed yet.
        public void UpdateGameProgress(float currentGameTime)
        {
            // TryEnter does not block: if another thread is already evaluating, this call returns
            // without doing anything.
            if (System.Threading.Monitor.TryEnter(gameProgressLock))
            {
                try
                {
                    // The transaction opened here is not committed in this method; it stays open
                    // until CommitDatabase closes it.
                    TryBeginDatabaseTransaction();
                    // Zero marks the first tick, so the last evaluated time is seeded from
                    // GameTime.PreviousGameTime instead of measuring from game time 0.
                    if (_gameProgressLastEvaluatedGameTime == 0)
                        _gameProgressLastEvaluatedGameTime = GameTime.PreviousGameTime;

                    CurrentGameTime = currentGameTime;


                    // DiffTime is the whole gap since the last full evaluation, not since the
                    // previous call, and it is what UpdateFetcherTime receives.
                    DiffTime = CurrentGameTime - _gameProgressLastEvaluatedGameTime;
                    if (DiffTime > 2.0f)
                    {
                        // Occurs when phone takes too long to process a scene.
                        UnityEngine.Debug.Log ("Now:" + DateTime.Now + ":" + GameTime.PreviousGameTime + ":" + GameTime.CurrentGameTime + ":" + DiffTime);
                    }

                    // Full evaluation runs only once more than one second has passed; e.g. with
                    // the marker at 10.0, a tick at 10.6 does nothing and a tick at 11.2 evaluates
                    // and moves the marker to 11.2.
                    if (CurrentGameTime - _gameProgressLastEvaluatedGameTime > 1f)
                    {
                        _gameProgressLastEvaluatedGameTime = CurrentGameTime;

                        // Make sure tutorial part one ends before spawning guest, since no bank is available on map.
                        if (IsTutorialEnded() == true)
                        {
                            SpawnGuestProcess();
                        }


                        // Each loop walks a copy of its list so the updates it triggers can add or
                        // remove entries without breaking the enumeration.
                        foreach (var item in new List<UserDynamicQuest>(UserDynamicQuestList))
                        {
                            CheckUserDynamicQuestBecomeVisible(item.UserDynamicQuestId);
                        }

                        foreach (var userStructure in new List<UserStructure>(UserStructureList))
                        {
                            // Structures still under construction are left out of every
                            // per-structure update.
                            if (userStructure.IsConstructing == true)
                            {
                                continue;
                            }

                            Structure structure = GetStructure(userStructure.StructureId);

                            if (userStructure.ProcessType != "none")
                            {
                                this.UpdateUserStructureProcessProgress(userStructure);
                            }

                            // ProcessType is read again after the progress update, so a structure
                            // whose process type is "none" at this point is also considered for
                            // collect and search in the same tick.
                            if (userStructure.ProcessType == "none")
                            {
                                if (this.IsTutorialEnded() == true && structure is ICollectable)
                                {
                                    this.UpdateUserStructureCollectable(userStructure);
                                }

                                // Only structures not yet searchable are checked, and forcedTrue
                                // is false, so they become searchable only when their cooldown has
                                // run out.
                                if (userStructure.CanSearch == false && structure is ISearchable)
                                {
                                    this.UpdateUserStructureSearchable(userStructure, false);
                                }
                            }
                        }

                        foreach (var userStructureSpot in new List<UserStructureSpot>(UserStructureSpotList))
                        {
                            // Spots already servable are skipped; only spots waiting on their
                            // cooldown are checked.
                            if (userStructureSpot.CanServe == false)
                            {
                                UpdateUserStructureSpotServable(userStructureSpot);
                            }
                        }

                        this.UpdateAllCharactersRemainingTime();

                        foreach (var userFactorySlot in new List<UserFactorySlot>(UserFactorySlotList))
                        {
                            if (userFactorySlot.Status == "started")
                            {
                                UpdateUserFactorySlotCraftProgress(userFactorySlot);
                            }
                        }

                        foreach (var userFacilityEvent in new List<UserFacilityEvent>(UserFacilityEventList))
                        {
                            if (userFacilityEvent.Status == "started")
                            {
                                UpdateUserFacilityEventProgress(userFacilityEvent);
                            }
                        }

                        foreach (var userBoardOrder in new List<UserBoardOrder>(UserBoardOrderList))
                        {
                            UpdateUserBoardOrderStatus(userBoardOrder);
                        }

                        UpdateMarketHotItem();

                        UpdateGuestInteractionCountDown();

                        UpdateFetcherTime(DiffTime);
                    }


                }
                finally
                {
                    // Released in finally so an exception in any update does not leave later ticks
                    // locked out.
                    System.Threading.Monitor.Exit(gameProgressLock);
                }
            }
        }

        /// <summary>
        /// Computes the fraction of the structure's timed process that has elapsed, clamped to 1,
        /// and finishes search or remove processes once it reaches 1.
        /// </summary>
        private void UpdateUserStructureProcessProgress(UserStructure userStructure)
        {
            // A zero or negative duration, or a current time before the start, counts as complete;
            // otherwise e.g. start 100, end 160 and current 130 gives 0.5.
            if ((userStructure.ProcessEndGameTime - userStructure.ProcessStartGameTime) > 0
                && (CurrentGameTime - userStructure.ProcessStartGameTime) >= 0)
            {
                userStructure.ProcessProgress = ((float)Math.Min(((CurrentGameTime - userStructure.ProcessStartGameTime)
                                                            / (userStructure.ProcessEndGameTime - userStructure.ProcessStartGameTime)), 1.0f));
            }
            else
            {
                userStructure.ProcessProgress = ((float)1.0f);
            }

            // Completion is checked under ProcessLock so the finish handlers do not run
            // concurrently for the same structure.
            lock (userStructure.ProcessLock)
            {
                // The exact comparison works because the value is either the clamped Math.Min
                // result or the literal 1.0f; process types other than search and remove are left
                // as they are.
                if (userStructure.ProcessProgress == 1.0f)
                {
                    switch (userStructure.ProcessType)
                    {
                        case "search":
                            FinishSearchProcess(userStructure);
                            break;
                        case "remove":
                            FinishRemoveProcess(userStructure.UserStructureId);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the search cooldown for a searchable structure that is not searchable yet and
        /// not being built, marking it searchable when the cooldown is over or when forcedTrue is
        /// set.
        /// </summary>
        public void UpdateUserStructureSearchable(UserStructure userStructure, bool forcedTrue)
        {
            Structure structure = GetStructure(userStructure.StructureId);
            if (structure is ISearchable && userStructure.CanSearch == false &&
                userStructure.ProcessType != "build")
            {
                lock (userStructure.SearchLock)
                {
                    int cooldownPeriod = (structure as Resource).CooldownPeriod;

                    // Remaining time is the cooldown minus whole seconds since the last search;
                    // e.g. cooldown 60 and last search at 100 gives 30 at time 130 and -10 at time
                    // 170.
                    userStructure.RemainTimeToSearch = cooldownPeriod - (int)(CurrentGameTime - userStructure.LastSearchGameTime);
                    // A remainder larger than the cooldown means the last search time lies after
                    // the current game time, which is also treated as finished.
                    if (userStructure.RemainTimeToSearch <= 0 || userStructure.RemainTimeToSearch > cooldownPeriod || forcedTrue == true)
                    {
                        userStructure.CanSearch = true;

                        // Backdating the last search by exactly one cooldown keeps later
                        // remaining-time calculations at zero instead of carrying an old or future
                        // timestamp.
                        userStructure.LastSearchGameTime = CurrentGameTime - cooldownPeriod;
                    }

                    // Saved even when the structure stays unsearchable, so the updated
                    // RemainTimeToSearch is stored.
                    userStructure.Save();
                }
            }
        }

        /// <summary>
        /// Marks a structure spot servable once the factory spot cooldown has passed; spots on
        /// structures whose type is not "factory" become servable at once.
        /// </summary>
        public void UpdateUserStructureSpotServable(UserStructureSpot userStructureSpot)
        {
            long duration = (long)(CurrentGameTime - userStructureSpot.LastServeGameTime);
            // A negative duration, meaning the last serve lies after the current game time, is
            // treated as a full cooldown so the spot is released.
            if (duration < 0)
            {
                duration = StructureConfig.FactorySpotCooldownPeriod;
            }

            UserStructure userStructure = GetUserStructure(userStructureSpot.UserStructureId);
            Structure structure = GetStructure(userStructure.StructureId);
            if (duration >= StructureConfig.FactorySpotCooldownPeriod || structure.StructureType != "factory")
            {
                lock (userStructureSpot.UpdateLock)
                {
                    userStructureSpot.CanServe = true;

                    // Backdated by one cooldown so the next check sees a spot whose cooldown has
                    // just ended.
                    userStructureSpot.LastServeGameTime = CurrentGameTime - StructureConfig.FactorySpotCooldownPeriod;
                    userStructureSpot.Save();
                }
            }
        }

        /// <summary>
        /// Accrues coins and XP linearly over time up to the rating's maximums, both spread over
        /// the rating's coin period.
        /// </summary>
        private void UpdateUserStructureCollectable(UserStructure userStructure)
        {
            StructureRating structureRating = GetStructureRating(userStructure.StructureId, userStructure.Rating);
            int collectCoinMax = structureRating.CollectCoinMax;
            int collectXpMax = structureRating.CollectXpMax;
            float collectCoinPeriod = structureRating.CollectCoinMaxPeriod;

            lock (userStructure.CollectLock)
            {
                // Elapsed time is truncated to whole seconds; under one second nothing accrues and
                // the timestamp is left unchanged.
                long delta = (long)(CurrentGameTime - userStructure.LastUpdateCollectGameTime);
                if (delta >= 1)
                {
                    // Rate is max per period; e.g. CollectCoinMax 120, period 60 and delta 2 adds
                    // 4 coins, capped at 120.
                    float collectAmount = (float)(collectCoinMax * delta) / collectCoinPeriod;
                    if (userStructure.CurrentCollectCoin + collectAmount >= collectCoinMax)
                    {
                        userStructure.CurrentCollectCoin = collectCoinMax;
                    }
                    else
                    {
                        userStructure.CurrentCollectCoin += collectAmount;
                    }

                    // XP accrues over the same coin period, not a separate XP period.
                    collectAmount = (float)(collectXpMax * delta) / collectCoinPeriod;
                    if (userStructure.CurrentCollectXp + collectAmount >= collectXpMax)
                    {
                        userStructure.CurrentCollectXp = collectXpMax;
                    }
                    else
                    {
                        userStructure.CurrentCollectXp += collectAmount;
                    }

                    userStructure.LastUpdateCollectGameTime = CurrentGameTime;

                    userStructure.Save();
                }
                else if (delta < 0)
                {
                    userStructure.LastUpdateCollectGameTime = CurrentGameTime;
                }
            }
        }

        /// <summary>
        /// Advances a started facility event's progress from its start and end game times and
        /// completes the event through its user structure once the progress reaches 1.
        /// </summary>
        private void UpdateUserFacilityEventProgress(UserFacilityEvent userFacilityEvent)
        {
            if (userFacilityEvent.Status == "started")
            {
                userFacilityEvent.ProcessProgress = ((float)Math.Min(((CurrentGameTime - userFacilityEvent.StartGameTime)
                                                                / (userFacilityEvent.EndGameTime - userFacilityEvent.StartGameTime)), 1.0f));

                // A negative fraction, from a current time before the start, is treated as
                // finished.
                if (userFacilityEvent.ProcessProgress < 0.0f)
                {
                    userFacilityEvent.ProcessProgress = 1;
                }

                if (userFacilityEvent.ProcessProgress == 1.0f)
                {
                    CompleteUserFacilityEvent(userFacilityEvent.UserStructureId);
                }
            }
        }

        /// <summary>
        /// Advances a started factory slot's crafting progress; when it reaches 1 the slot is
        /// collected and the next waiting slot of the same structure is started.
        /// </summary>
        private void UpdateUserFactorySlotCraftProgress(UserFactorySlot userFactorySlot)
        {
            if (userFactorySlot.Status == "started")
            {
                userFactorySlot.ProcessProgress = ((float)Math.Min(((CurrentGameTime - userFactorySlot.StartGameTime)
                                                                    / (userFactorySlot.EndGameTime - userFactorySlot.StartGameTime)), 1.0f));

                // A current time before the slot's start makes the fraction negative, and that is
                // treated as finished as well.
                if (userFactorySlot.ProcessProgress < 0.0f)
                {
                    userFactorySlot.ProcessProgress = 1;
                }

                if (userFactorySlot.ProcessProgress == 1.0f)
                {
                    CollectUserFactorySlot(userFactorySlot.UserFactorySlotId);

                    // Runs after collection and passes the finished slot's EndGameTime along with
                    // its structure id.
                    StartNextWaitingUserFactorySlot(userFactorySlot.UserStructureId, userFactorySlot.EndGameTime);
                }
            }
        }
        #endregion
    }
}
