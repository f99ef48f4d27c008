/*
 * Lazily loads and caches the game's structure, slot machine, boost and rating tables, plus the
 * player's structure sessions, each in a backing field on first read. Slot machine payouts,
 * buy-ins and multipliers are split into cached "left", "center" and "right" sublists, and
 * string-keyed getters route a spin type to one of them. Session methods share
 * UserStructureSessionList: a lookup falls back to an update, the update either creates a session
 * or advances its config id, and each mutating path ends with CommitDatabase. Structure lookups
 * use a dictionary that is built in the same step as StructureList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using LanteFen.Models.DB;
using UnityEngine;
using Cirrious.CrossCore.Platform;

namespace LanteFen.Models {
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, EvdaFen.Quest.IQuestService {
        #region UserStructureSession
        [Preload]
        public ObservableCollection<UserStructureSession> UserStructureSessionList {
            // The table is read once into an observable collection. Sessions made by
            // CreateUserStructureSession are added here, so later lookups in this file see them
            // without another read.
            get { return _userStructureSessionList ?? (_userStructureSessionList = new ObservableCollection<UserStructureSession>(Connection.Table<UserStructureSession>().ToList())); }
        }

        /// <summary>
        /// An existing session comes back unchanged. Only when none exists does this call the
        /// update method, which then creates one, so a plain lookup never advances an existing
        /// session's config id.
        /// </summary>
        public UserStructureSession GetUserStructureSessionByStructureId(int structureId) {
            var session = UserStructureSessionList.FirstOrDefault(x=>x.StructureId == structureId);

            return session ?? UpdateUserStructureSessionByStructureId(structureId);
        }

        /// <summary>
        /// Moves an existing session on to its next config and restamps its start time, or creates
        /// a session at config 1 if none exists.
        /// </summary>
        public UserStructureSession UpdateUserStructureSessionByStructureId(int structureId) {
            var session = UserStructureSessionList.FirstOrDefault(x=>x.StructureId == structureId);

            // create a new one
            if ( session == null ) {
                session = CreateUserStructureSession(structureId);
            } else {
                session.SessionConfigId += 1;
                // Config ids wrap back to 1 once they pass the number of configs, so an id equal
                // to the config count is kept. With 4 configs the ids run 1, 2, 3, 4, 1.
                if ( session.SessionConfigId > SessionConfigList.Count() ) {
                    session.SessionConfigId = 1;
                }
                // CurrentGameTime is cast to int, so any fractional part is dropped.
                session.LastStartTime = (int)CurrentGameTime;
                session.Save();
            }

            // This runs for both branches, after Create on a new session or after Save on an
            // existing one.
            CommitDatabase();

            return session;
        }
        /// <summary>
        /// Unlike the update method, this sets the config id back to 1 and leaves LastStartTime as
        /// it was.
        /// </summary>
        public UserStructureSession ResetUserStructureSessionByStructureId(int structureId) {
            var session = UserStructureSessionList.FirstOrDefault(x=>x.StructureId == structureId);

            // create a new one
            if ( session == null ) {
                session = CreateUserStructureSession(structureId);
            } else {
                session.SessionConfigId = 1;
                session.Save();
            }

            CommitDatabase();

            return session;
        }

        /// <summary>
        /// Does not look for an existing session. A second call for the same id adds a second
        /// entry, and the lookups here return the first match. Callers in this file call
        /// CommitDatabase afterwards, and this method does not.
        /// </summary>
        public UserStructureSession CreateUserStructureSession(int structureId) {
            var session = new UserStructureSession();
            session.SessionConfigId = 1;
            session.StructureId = structureId;
            session.LastStartTime = (int)CurrentGameTime;
            session.Create();
            // Adding to the cached list keeps the in-memory view in step with the new row without
            // reloading the table.
            UserStructureSessionList.Add(session);

            return session;
        }
        #endregion
        #region SlotMachineReward
        [Preload]
        public List<SlotMachinePayout> SlotMachinePayoutList {
            // Uses the parameterless GetSlotMachinePayoutList overload and materializes the result
            // as a List, so the filtering below runs over memory.
            get { return _slotMachinePayoutList ?? (_slotMachinePayoutList = GetSlotMachinePayoutList().ToList()); }
        }

        public List<SlotMachinePayout> LeftSlotMachinePayoutList {
            // Each side list filters the full list once, on first access, and is then cached.
            // Items added to the full list later will not appear here.
            get { return _leftSlotMachinePayoutList ?? ( _leftSlotMachinePayoutList = SlotMachinePayoutList.Where(x=>x.SpinType == "left").ToList() );} 
        }

        public List<SlotMachinePayout> CenterSlotMachinePayoutList {
            get{ return _centerSlotMachinePayoutList ?? (_centerSlotMachinePayoutList = SlotMachinePayoutList.Where(x=>x.SpinType == "center").ToList() );} 
        }
        
        public List<SlotMachinePayout> RightSlotMachinePayoutList {
            get{ return _rightSlotMachinePayoutList ?? (_rightSlotMachinePayoutList = SlotMachinePayoutList.Where(x=>x.SpinType == "right").ToList() ); }
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other value, including null, throws
        /// NullReferenceException with the message below.
        /// </summary>
        public List<SlotMachinePayout> GetSlotMachinePayoutList(string _type) {
            if ( _type == "left") {
                return LeftSlotMachinePayoutList;
            } else if ( _type == "center" ) {
                return CenterSlotMachinePayoutList;
            } else if ( _type == "right" ) {
                return RightSlotMachinePayoutList;
            } else   
                throw new NullReferenceException( "SlotMachine Get Payout fail." );
        }

        public SlotMachinePayout GetSlotMachinePayout(int payoutId) {
			// First throws InvalidOperationException when no payout has this id.
			return SlotMachinePayoutList.First(x=>x.SlotMachinePayoutId == payoutId); 
        }

        public SlotMachinePayout GetRandomSlotMachinePayout(string _type) {
            // Gives each entry a random sort key and takes the first one, so every payout of the
            // spin type is about equally likely. An empty list returns null.
            return GetSlotMachinePayoutList(_type).OrderBy( x => _random.Next() ).FirstOrDefault();
        }
        #endregion
        #region SlotMachineBuyin
        [Preload]
        public List<SlotMachineBuyin> SlotMachineBuyinList {
            get { return _slotMachineBuyinList ?? (_slotMachineBuyinList = Connection.Table<SlotMachineBuyin>().ToList()); }
        }

        public List<SlotMachineBuyin> LeftSlotBuyinList {
            get { return _leftSlotBuyinList ?? ( _leftSlotBuyinList = SlotMachineBuyinList.Where(x=>x.SpinType == "left").ToList() );} 
        }

        public List<SlotMachineBuyin> CenterSlotBuyinList {
            get{ return _centerSlotBuyinList ?? (_centerSlotBuyinList = SlotMachineBuyinList.Where(x=>x.SpinType == "center").ToList() );} 
        }
        
        public List<SlotMachineBuyin> RightSlotBuyinList {
            get{ return _rightSlotBuyinList ?? (_rightSlotBuyinList = SlotMachineBuyinList.Where(x=>x.SpinType == "right").ToList() ); }
        }

        public List<SlotMachineBuyin> GetSlotBuyinList(string _type) {
            if ( _type == "left") {
                return LeftSlotBuyinList;
            } else if ( _type == "center" ) {
                return CenterSlotBuyinList;
            } else if ( _type == "right" ) {
                return RightSlotBuyinList;
            } else   
                throw new NullReferenceException( "SlotMachine Get Buyin fail." );
        }

        /// <summary>
        /// Returns the buy-in with the highest UserLevel that does not exceed the given level. With
        /// tiers at levels 1, 5 and 10, level 7 gives tier 5. A level below every tier gives null.
        /// </summary>
        public SlotMachineBuyin GetSlotBuyinByLevel(string _type, int level) {
            return GetSlotBuyinList(_type).Where(x=>x.UserLevel <= level).OrderByDescending (x=>x.UserLevel).FirstOrDefault();
        }

        #endregion
        #region SlotMachineMultiplier
        [Preload]
        public List<SlotMachineMultiplier> SlotMachineMultiplierList {
            get { return _slotMachineMultiplierList ?? (_slotMachineMultiplierList = Connection.Table<SlotMachineMultiplier>().ToList()); }
        }
        public List<SlotMachineMultiplier> LeftSlotMultiplierList {
            get { return _leftSlotMultiplierList ?? (_leftSlotMultiplierList = SlotMachineMultiplierList.Where(x=>x.SpinType =="left").ToList()); }
        }

        public List<SlotMachineMultiplier> CenterSlotMultiplierList {
            get{ return _centerSlotMultiplierList ?? (_centerSlotMultiplierList = SlotMachineMultiplierList.Where(x=>x.SpinType == "center").ToList() ); }
        }

        public List<SlotMachineMultiplier> RightSlotMultiplierList {
            get{ return _rightSlotMultiplierList ?? (_rightSlotMultiplierList = SlotMachineMultiplierList.Where(x=>x.SpinType == "right").ToList() ); }
        }

        public List<SlotMachineMultiplier> GetSlotMachineMultiplierList(string _type ) {
            if ( _type == "left") {
                return LeftSlotMultiplierList;
            } else if ( _type == "center" ) {
                return CenterSlotMultiplierList;
            } else if ( _type == "right" ) {
                return RightSlotMultiplierList;
            } else
                throw new NullReferenceException("SlotMachine Get Multiplier fail.");
        }

        /// <summary>
        /// Weighted pick, where each record's MultiplierChance is its weight and the weights do not
        /// need to add up to any fixed sum.
        /// </summary>
        public SlotMachineMultiplier GetSlotMachineMultiplierRandomRecord( string _type ) {
            var multiplierList = GetSlotMachineMultiplierList(_type);
            float totalChance = 0f;

            for (int i = 0; i < multiplierList.Count; i++) {
                totalChance += multiplierList[i].MultiplierChance;
            }

            // Unity's float Random.Range includes both ends, so the draw can equal totalChance.
            var randomMultiple = UnityEngine.Random.Range(0f,totalChance);

            // Subtracts weights until the remainder fits. With chances 2, 3 and 5 the total is 10,
            // and a draw of 4.5 drops to 2.5 after the first record. Since 2.5 is not above 3, the
            // second record is returned. A remainder exactly equal to a chance selects that
            // record.
            for (int i = 0; i < multiplierList.Count; i++) {
                if ( randomMultiple > multiplierList[i].MultiplierChance ) {
                    randomMultiple -= multiplierList[i].MultiplierChance;
                } else {
                    return multiplierList[i];
                }
            }

            // Unexcepted error
            EvdaFenDebugTrace.TaggedWarning( GetType().Name, "Can not found multiplier result in random. {0}/{1}", randomMultiple, totalChance);
            // An empty list gives a total of 0 and no loop passes, so it ends here. It also ends
            // here if the subtractions leave a remainder above the last record's chance. Callers
            // receive null.
            return null;
        }
        #endregion
        #region Notify
        #region UserStructureBuilt
        /// <summary>
        /// Each event object is created on first access and then reused, so code that subscribes
        /// and code that raises share one instance. The properties below follow the same pattern.
        /// </summary>
        public EventObject<UserStructureBuiltEventArgs> UserStructureBuilt { get { return _UserStructureBuilt ?? (_UserStructureBuilt = new EventObject<UserStructureBuiltEventArgs>()); } }
        #endregion
        #region UserStructureUpgraded
        public EventObject<UserStructureUpgradedEventArgs> UserStructureUpgraded { get { return _UserStructureUpgraded ?? ( _UserStructureUpgraded = new EventObject<UserStructureUpgradedEventArgs>()); } }
        #endregion
        #region UserStructureCollectCoinChanged
        public EventObject<UserStructureCollectCoinChangedEventArgs> UserStructureCollectCoinChanged { get { return _UserStructureCollectCoinChanged ?? ( _UserStructureCollectCoinChanged = new EventObject<UserStructureCollectCoinChangedEventArgs>()); } }
        #endregion
        #region UserStructureSearched
        public EventObject<UserStructureSearchedEventArgs> UserStructureSearched { get { return _UserStructureSearched ?? ( _UserStructureSearched = new EventObject<UserStructureSearchedEventArgs>()); } }
        #endregion
        #region UserStructureResourceDeducted
        public EventObject<UserStructureResourceDeductedEventArgs> UserStructureResourceDeducted { get { return _UserStructureResourceDeducted ?? ( _UserStructureResourceDeducted = new EventObject<UserStructureResourceDeductedEventArgs>()); } }
        #endregion
        #region UserStructureMoved
        public EventObject<UserStructureMovedEventArgs> UserStructureMoved { get { return _UserStructureMoved ?? ( _UserStructureMoved = new EventObject<UserStructureMovedEventArgs>()); } }
        #endregion
        #region UserStructureRemoved
        public EventObject<UserStructureRemovedEventArgs> UserStructureRemoved { get { return _UserStructureRemoved ?? ( _UserStructureRemoved = new EventObject<UserStructureRemovedEventArgs>()); } }
        #endregion
        #region UserStructureUnlocked
        public EventObject<UserStructureUnlockedEventArgs> UserStructureUnlocked { get { return _UserStructureUnlocked ?? ( _UserStructureUnlocked = new EventObject<UserStructureUnlockedEventArgs>()); } }
        #endregion
        #region UserStructureSpotUpdated
        public EventObject<UserStructureSpotUpdatedEventArgs> UserStructureSpotUpdated { get { return _UserStructureSpotUpdated ?? ( _UserStructureSpotUpdated = new EventObject<UserStructureSpotUpdatedEventArgs>()); } }
        #endregion
        #region UserNewStructureRecordRemoved
        public EventObject<UserNewStructureRecordRemovedEventArgs> UserNewStructureRecordRemoved { get { return _UserNewStructureRecordRemoved ?? ( _UserNewStructureRecordRemoved = new EventObject<UserNewStructureRecordRemovedEventArgs>()); } }
        #endregion
        #endregion








        #region StructureConfig
        [Preload]
        public StructureConfig StructureConfig {
            // A null result is not cached, so GetStructureConfig runs again on the next access.
            get { return _structureConfig ?? (_structureConfig = GetStructureConfig() ); }
        }
        #endregion

        #region Structure
        /// <summary>
        /// Stays null until StructureList is first read, and is then filled in the same step.
        /// </summary>
        IDictionary<int, Structure> StructureDictionary { get; set; }
        [Preload]
        public IEnumerable<Structure> StructureList {
            get {
                if (_structureList == null)
                {
                    _structureList = GetStructureList();
                    // ToDictionary throws ArgumentException if two structures share a StructureId,
                    // which leaves the dictionary unset.
                    StructureDictionary = _structureList.ToDictionary(x => x.StructureId);
                }

                return _structureList;
            }
        }
        #endregion

        #region StructureBoost
        [Preload]
        public IEnumerable<StructureBoost> StructureBoostList {
            get { return _structureBoostList ?? (_structureBoostList = GetStructureBoostList()); }
        }
        [Preload]
        public ObservableCollection<UserStructureBoost> UserStructureBoostList {
            get { return _userStructureBoostList ?? (_userStructureBoostList = new ObservableCollection<UserStructureBoost>(GetUserStructureBoostList())); }
        }
        [Preload]
        public IEnumerable<StructureBoostItem> StructureBoostItemList {
            get { return _structureBoostItemList ?? (_structureBoostItemList = GetStructureBoostItemList() ); }
        }

        /// <summary>
        /// Returns the user's BoostRating times the boost definition's BoostMultiplier. For
        /// example, a rating of 2 and a multiplier of 0.5 give 1.0.
        /// </summary>
        public float GetUserStructureBoostMultiplier(int structureId, string structureBoostType) {
            var result = 0.0f; //When can't find boost data, return 0.

            var userBoost = UserStructureBoostList.Where(x=>x.BoostType == structureBoostType && x.StructureId == structureId).FirstOrDefault();

            // With no user boost of this type, the result stays 0 and no error is logged.
            if ( userBoost != null ) {
                var boost = StructureBoostList.Where( x => x.StructureId == structureId && x.StructureBoostType == structureBoostType ).FirstOrDefault();
                if ( boost != null ) {
                    result = userBoost.BoostRating * boost.BoostMultiplier;
                } else {
                    // A user boost without a matching definition is logged, and the method still
                    // returns 0.
                    UnityEngine.Debug.LogError ("Structure boost error!!!");
                }
            }

            return result;
        }
        #endregion


        #region Structure
        public Structure GetStructure(int structureId) {
            // If the dictionary is not built yet or lacks the id, this falls back to
            // StructureList. Reading StructureList builds the dictionary, and First then throws
            // InvalidOperationException if no structure has that id.
            return StructureDictionary == null || !StructureDictionary.ContainsKey(structureId) ? StructureList.First(x=>x.StructureId == structureId) : StructureDictionary[structureId];
        }

        public Structure GetStructure(string structureName) {
            // Name lookup scans the list and returns the first match, or null if none.
            return StructureList.FirstOrDefault(x=>x.StructureName == structureName);
        }

        #endregion





        #region StructureRating
        [Preload]
        public IEnumerable<StructureRating> StructureRatingList {
            get { return _structureRatingList ?? ( _structureRatingList = GetStructureRatingList() ); }
        }
        public StructureRating GetStructureRating(int structureRatingId) {
            // Both overloads use First, so a missing rating throws InvalidOperationException
            // instead of returning null.
            return StructureRatingList.First(x=>x.StructureRatingId == structureRatingId);
        }

        public StructureRating GetStructureRating(int structureId, int rating){
            return StructureRatingList.First(x => x.StructureId == structureId && x.Rating == rating);
        }

        /// <summary>
        /// Returns the largest Rating for the structure. It returns 0 when the structure has no
        /// rating rows, or when every rating is 0 or below.
        /// </summary>
        public int GetMaxStructureRating(int structureId){
            var structures = StructureRatingList.Where(x => x.StructureId == structureId);

            int max = 0;
            foreach (var item in structures) {
                if(item.Rating > max){
                    max = item.Rating;
                }
            }

            return max;
        }

        public StructureRating GetDesireStructureRating(int tier, string structureType) {
            // Qualifying user structures must be of the requested type, have finished quest
            // requirements and not be under construction. GetStructure throws if a user
            // structure's id has no structure record.
            var myStructures = UserStructureList.Where(x=>GetStructure(x.StructureId).StructureType == structureType && IsQuestRequirementFinished(x.StructureId) && x.IsConstructing == false).ToList();

            // Keeps the ratings already unlocked at the player's level for this structure type,
            // then shuffles them with random sort keys.
            var workStructureRatings = StructureRatingList.Where(
                    structureRating => structureRating.UnlockLevel <= UserData.UserLevel )
                    .Where(structureRating => GetStructure(structureRating.StructureId).StructureType == structureType )
                    .OrderBy( x => _random.Next() ).ToList();

            // Returns the first shuffled rating that belongs to a structure the user owns and that
            // passed the filter above. Any unlocked rating of such a structure can be chosen, and
            // null means none qualified.
            foreach (var structureRating in workStructureRatings) {
                if ( myStructures.Any( x => x.StructureId == structureRating.StructureId )) {
                    return structureRating;
                }
            }

            return null;
        } 
        #endregion

        #region UserStructure
        [Preload]
        public ObservableCollection<IUserStructure> IUserStructureList {
            // Combines the user and locked structure lists into one collection, built once. Union
            // drops items that are equal under default equality. Later changes to either source
            // list do not reach this collection unless they are added to it directly.
            get { return _iUserStructureList ?? (_iUserStructureList = new ObservableCollection<IUserStructure>( UserStructureList.Cast<IUserStructure>().Union(LockedUserStructureList.Cast<IUserStructure>()))); }
        }
        #endregion
    }
}
