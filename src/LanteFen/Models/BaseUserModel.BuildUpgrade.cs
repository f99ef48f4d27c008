/*
 * Checks and carries out the actions a player takes on their own map structures: building,
 * upgrading, moving, rushing, unlocking and collecting. A build starts when PreBuildStructure adds
 * an in-memory placeholder under id -1. BuildUserStructure then swaps that placeholder for a
 * persisted record, charges the cost and starts a timed Build process, which FinishBuildProcess
 * later closes. An upgrade follows the same pattern: UpgradeUserStructure charges the next
 * rating's cost and starts an Upgrade timer, and FinishUpgradeProcess raises the rating. The
 * requirement tables are loaded once and cached in fields. Most state-changing steps run inside
 * TryRunInTransaction followed by CommitDatabase.
 */
#define EVDAFEN_DEBUG_TRACE

namespace LanteFen.Models {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Cirrious.MvvmCross.ViewModels;
    using EvdaFen;
    using EvdaFen.Data;
    using EvdaFen.IO;
    using EvdaFen.Quest;
    using LanteFen.Models.DB;
    using LanteFen.Services;

    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService {
        /// <summary>
        /// Only "factory" structures are considered, judged by their rating-1 unlock level. With
        /// user level 5, a factory whose rating-1 UnlockLevel is 5 is included and one at 6 is not.
        /// Unlike IsStructureUnlocked, quest requirements are not checked here.
        /// </summary>
        public List<int> GetUnlockedStructureIDs(bool empty = true) {
            var idList = new List<int>();
            var structureIDs = StructureList.Where(x=> x.StructureType == "factory");
            foreach (var ss in structureIDs) {
                var srti = GetStructureRating(ss.StructureId,1);
                if (srti.UnlockLevel <= UserData.UserLevel) {
                    idList.Add(ss.StructureId);
                }
            }
            return idList;
        }
        

        #region Move User Structure

        public bool CanMoveUserStructure(int userStructureId) {
            var us = GetUserStructure(userStructureId);
            var s = GetStructure(us.StructureId);
            // Both conditions must hold: the structure type must implement IEditable and must not
            // be flagged NotAllowMove.
            return s is IEditable && !s.NotAllowMove;
        }

        public void MoveUserStructure(int userStructureId, float positionX, float positionZ, int rotation) {
            var us = GetUserStructure(userStructureId);
            // When position and rotation all match the stored values, nothing is saved, no quest
            // is checked and no event is raised.
            if (us.PositionX != positionX || us.PositionZ != positionZ || us.Rotation != rotation) {
                us.PositionX = positionX;
                us.PositionZ = positionZ;
                us.Rotation = rotation;
                us.Save();

                //check user quest
                CheckUserQuestFinishedByMoveStructureId(us.StructureId);

                //raise event
                RaiseEvent(UserStructureMoved, new UserStructureMovedEventArgs() {
                    UserStructureId = userStructureId,
                    PositionX = us.PositionX,
                    PositionZ = us.PositionZ,
                    Rotation = us.Rotation
                });
            }
        }

        #endregion

        #region Structure Build/Upgrade Requirement

        [Preload]
        public IEnumerable<ItemRequirement> ItemRequirementList {
            // The first read loads the list and stores it in the field, and every later read
            // returns that cached sequence. A load happens again only while the field is still
            // null.
            get { return _itemRequirementList ?? (_itemRequirementList = GetItemRequirementList()); }
        }

        public ItemRequirement GetItemRequirement(int itemRequirementId) {
            // First throws InvalidOperationException when no requirement has this id, so the id
            // must exist.
            return ItemRequirementList.First(x => x.ItemRequirementId == itemRequirementId);
        }

        public IEnumerable<ItemRequirement> GetItemRequirementListForStructure(int structureId, int rating) {
            // The rating is the target rating: builds pass 1 and upgrades pass the current rating
            // + 1. The Where is deferred, so filtering happens each time the result is enumerated.
            return ItemRequirementList.Where(x => x.StructureId == structureId && x.Rating == rating);
        }

        #endregion

        #region Structure Quest Requirement

        [Preload]
        public IEnumerable<QuestRequirement> QuestRequirementList {
            // Same lazy load-and-cache pattern as ItemRequirementList.
            get { return _questRequirementList ?? (_questRequirementList = GetQuestRequirementList());}
        }

        public QuestRequirement GetQuestRequirement(int questRequirementId) {
            // Throws when the id is absent, because First is used.
            return QuestRequirementList.First(x => x.QuestRequirementId == questRequirementId);
        }

        public QuestRequirement GetQuestRequirementByStructureId(int structureId) {
            // Returns null when the structure has no quest requirement, and callers treat null as
            // "no requirement". If several rows exist, only the first is used.
            return QuestRequirementList.FirstOrDefault(x => x.StructureId == structureId);
        }

        public IEnumerable<QuestRequirement> GetQuestRequirementByQuestId(int questId) {
            // A quest may gate several structures, so this can yield more than one row.
            return QuestRequirementList.Where(x => x.QuestId == questId);
        }

        /// <summary>
        /// Returns true when there is no requirement. A quest that exists but whose state string is
        /// not "rewarded" counts as unfinished, even if the quest itself is complete.
        /// </summary>
        public bool IsQuestRequirementFinished(int structureId) {
            var qr = QuestRequirementList.FirstOrDefault(x => x.StructureId == structureId);
            if (qr != null) {
                var uq = GetUserQuest(qr.QuestId);
                if (uq ==null || uq.State != (QuestState.rewarded).ToString())
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Unlock Structure

        /// <summary>
        /// Applies two gates, the rating-1 unlock level and the quest requirement. Cost and
        /// build-count limits are not checked here; CanBuildStructure covers those.
        /// </summary>
        public bool IsStructureUnlocked(int structureId) {
            var sr = GetStructureRating(structureId, 1);
            if (UserData.UserLevel < sr.UnlockLevel) {
                return false;
            }

            var qr = GetQuestRequirementByStructureId(structureId);
            if (qr != null) {
                var uq = GetUserQuest(qr.QuestId);
                if (uq == null || uq.State != (QuestState.rewarded).ToString()) {
                    return false;
                }
            }
            return true;
        }

        public IEnumerable<Structure> GetLevelUnlockedStructure() {
            // Matches an exact level rather than "at or below", so it returns only the structures
            // that first unlock at the current level. At user level 5, a structure unlocking at 4
            // is not returned.
            return StructureRatingList.Where(x => x.Rating == 1 && x.UnlockLevel == UserData.UserLevel).Select(x => GetStructure(x.StructureId));
        }

        #endregion

        #region Build Structure

        public bool CanBuildStructure(int structureId) {
            BuildUpgradeFailReason reason;
            // Convenience overload that discards the reason flags.
            return CanBuildStructure(structureId, out reason);
           
        }
        
        /// <summary>
        /// Each failed check ORs a flag into reason instead of returning early, so the caller can
        /// see every reason at once. The result is true only when no flag is set.
        /// </summary>
        public bool CanBuildStructure(int structureId, out BuildUpgradeFailReason reason){
            var sr = GetStructureRating(structureId, 1);
            reason = BuildUpgradeFailReason.None;

            if (UserData.UserLevel < sr.UnlockLevel) {
                reason |= BuildUpgradeFailReason.NotEnoughLevel;
            }

            // A build-cost entry, when present, overrides the rating's coin and gem prices.
            var sbc = GetStructureBuildCost(structureId);
            var coin = sbc == null ? sr.RequireCoin : sbc.RequireCoin;
            var gem = sbc == null ? sr.RequireGem : sbc.RequireGem;
            // Coin takes precedence: gem is checked only when the coin price is 0. A price of 100
            // coin and 5 gem therefore needs only the coins, matching what BuildUserStructure
            // charges.
            if (coin > 0) {
                if (!CanSpendCoin(coin)) {
                    reason |= BuildUpgradeFailReason.NotEnoughCoin;
                }
            } else if (gem > 0) {
                if (!CanSpendGem(gem)) {
                    reason |= BuildUpgradeFailReason.NotEnoughGem;
                }
            }

            // Stops at the first item the user cannot afford, because one flag covers every item
            // shortfall.
            foreach (var ir in GetItemRequirementListForStructure(structureId, 1)) {
                if (!CanSpendItem(ir.ItemId, ir.Quantity)) {
                    reason |= BuildUpgradeFailReason.ItemRequirement;
                    break;
                }
            }

            var qr = GetQuestRequirementByStructureId(structureId);
            if (qr != null) {
                var uq = GetUserQuest(qr.QuestId);
                if (uq == null || uq.State != (QuestState.rewarded).ToString()) {
                    reason |= BuildUpgradeFailReason.QuestRequirement;
                }
            }

            var sm = GetStructureMaxCount(sr.StructureId);
            // Building is blocked once the owned count reaches the limit. With a max of 3 and 3
            // already owned, 3 <= 3 sets MaxBuildCount.
            if (sm != null && sm.Count <= GetUserStructureCount(structureId)) {
                reason |= BuildUpgradeFailReason.MaxBuildCount;
            }

            return reason == BuildUpgradeFailReason.None;
        }

        /// <summary>
        /// Returns an unsaved record at rating 1 on map 1 with no process running. Callers persist
        /// it themselves, either through Create or through BuildUserStructure.
        /// </summary>
        protected virtual UserStructure CreateUserStructure(int structureId, float positionX, float positionZ, int rotation, bool isInvisible = false) {
            var us = new UserStructure() {
                StructureId = structureId,
                Rating = 1,
                MapId = 1,
                PositionX = positionX,
                PositionZ = positionZ,
                Rotation = rotation,
                ProcessProgress = 0,
                ProcessType = StructureProcess.None.ToString(),
                IsInvisible = isInvisible,
            };

            return us;
        }

        /// <summary>
        /// Only one placeholder may exist at a time. If any structure is already flagged
        /// IsConstructing, the call does nothing.
        /// </summary>
        public void PreBuildStructure(int structureId,bool keepFingerGesture = false) {
            var buildingStructure = UserStructureList.Any(q => q.IsConstructing);
            if (!buildingStructure) {
                var us = CreateUserStructure(structureId, 0, 0, 0);

                // Factory placeholders are given rating 2 instead of the default 1.
                if (GetStructure(structureId).StructureType == "factory") {
                    us.Rating = 2;
                }

                // The -1 id is the key that BuildUserStructure removes from
                // UserStructureDictionary before adding the persisted record.
                us.UserStructureId = -1;
                us.IsConstructing = true;
                us.CanSearch = true;
                us.KeepFingerGesture = keepFingerGesture;
                AddUserStructureToDataStructures(us);
                
            }

        }

        /// <summary>
        /// Affordability is not re-checked here, so the spending calls rely on the caller having
        /// run CanBuildStructure first.
        /// </summary>
        public void BuildUserStructure(UserStructure userStructure) {
            TryRunInTransaction(() => {
                // The placeholder key -1 is removed before Create, and the record is then re-added
                // under the id it holds after Create. If the order were reversed, the dictionary
                // would hold the same structure under two keys.
                UserStructureDictionary.Remove(-1);
                EvdaFenDebugTrace.TaggedTrace(GetType().Name, "remove user structure " + userStructure.UserStructureId);
                userStructure.Create();
                UserStructureDictionary.Add(userStructure.UserStructureId,userStructure);
                EvdaFenDebugTrace.TaggedTrace(GetType().Name, "add user structure " + userStructure.UserStructureId);

                var s = GetStructure(userStructure.StructureId);
                var sr = GetStructureRating(userStructure.StructureId, 1);

                // Factory slots need the persisted UserStructureId, so this step must come after
                // Create.
                if (s is Factory)
                    AddUserFactorySlotForStructure(s.StructureId, userStructure.UserStructureId);

                int deductValue = 0;
                var deductType = string.Empty;

                // Uses the same cost precedence as CanBuildStructure, so the amount charged
                // matches the amount that was checked.
                var sbc = GetStructureBuildCost(userStructure.StructureId);
                var coin = sbc == null ? sr.RequireCoin : sbc.RequireCoin;
                var gem = sbc == null ? sr.RequireGem : sbc.RequireGem;

                if (coin > 0) {
                    deductValue = coin;
                    // Statistics calls are marshalled to the main thread, while spending runs
                    // within the transaction.
                    InvokeOnMainThread(() => {
                        IStatisticsService.LogCoinUse(StatisticsService.CoinAction.buildStructure, sr.RequireCoin, sr.StructureSpriteName, sr.Rating);
                        IStatisticsService.LogIapActionSequence("coin", 0, "build_" + sr.StructureSpriteName, deductValue);
                    });
                    SpendCoin(deductValue, "Build");
                    deductType = "coin";
                } else if (gem > 0) {
                    deductValue = gem;
                    InvokeOnMainThread(() => {
                        IStatisticsService.LogIapActionSequence("gem", 0, "build_" + sr.StructureSpriteName, deductValue);
                    });
                    SpendGem(deductValue, "Build");
                    deductType = "gem";
                }

                // Free structures raise no deduction event.
                if (deductValue > 0) {
                    RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs() {
                        UserStructureId = userStructure.UserStructureId,
                        DeductValue = deductValue,
                        DeductType = deductType
                    });
                }

                foreach (var ir in GetItemRequirementListForStructure(s.StructureId, 1)) {
                    SpendItem(ir.ItemId, ir.Quantity);
                }

                // Clearing IsConstructing lets PreBuildStructure create a new placeholder again.
                userStructure.IsConstructing = false;
                StartBuildProcess(userStructure);
            });
            CommitDatabase();
        }

        /// <summary>
        /// The end time is the current game time plus the rating-1 RequirePeriod. For example, now
        /// = 1000 and period = 60 gives ProcessEndGameTime = 1060 with progress reset to 0.
        /// </summary>
        private void StartBuildProcess(UserStructure userStructure) {
            var sr = GetStructureRating(userStructure.StructureId, 1);
            userStructure.ProcessProgress = 0;
            userStructure.ProcessStartGameTime = CurrentGameTime;
            userStructure.ProcessEndGameTime = CurrentGameTime + sr.RequirePeriod;
            userStructure.ProcessType = StructureProcess.Build.ToString();
            userStructure.Save();
            IMvxSound.Play("Construction");
        }

        /// <summary>
        /// Removes the placeholder from the in-memory structures only; it was never persisted with
        /// Create.
        /// </summary>
        public void RemovePreBuildStructure(UserStructure userStructure) {
            RemoveUserStructureFromDataStructures(userStructure);
        }

        public bool CanRushBuildUserStructure(int userStructureId, int currentRushGem) {
            var us = GetUserStructure(userStructureId);
            var sr = GetStructureRating(us.StructureId, 1);

            // Progress is compared against 1, so a rush is allowed only while the Build process is
            // still running and the gem cost is affordable.
            return CanSpendGem(currentRushGem) && us.ProcessType == StructureProcess.Build.ToString() && us.ProcessProgress < 1;
        }

        public void RushBuildUserStructure(int userStructureId, int currentRushGem) {
            TryRunInTransaction(() => {
                var us = GetUserStructure(userStructureId);
                // The build-in-progress condition is re-tested inside the transaction, so a build
                // that has already completed is not charged.
                if (us.ProcessType == StructureProcess.Build.ToString() && us.ProcessProgress < 1) {
                    var sr = GetStructureRating(us.StructureId, 1);
                    var s = GetStructure(us.StructureId);
                    InvokeOnMainThread (() => {
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.rush, currentRushGem, s.StructureName, 1);
                        IStatisticsService.LogIapActionSequence("gem", 0, "rush_build_" + sr.StructureSpriteName, currentRushGem);
                    });
                    SpendGem(currentRushGem, "RushBuild");
                    RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs() {
                        UserStructureId = us.UserStructureId,
                        DeductValue = currentRushGem ,
                        DeductType = "gem"
                    });

                    // Setting the end time to now under ProcessLock keeps the change consistent
                    // with other code that holds the same lock. UpdateUserStructureProcessProgress
                    // then recomputes progress against the shortened timer.
                    lock (us.ProcessLock) {
                        us.ProcessEndGameTime = CurrentGameTime;
                        us.Save();
                    }

                    UpdateUserStructureProcessProgress(us);
                    IMvxSound.Play("Rush");
                }
            });
        }

        /// <summary>
        /// Called once the Build timer has run out. It ends the process and grants what the new
        /// structure provides.
        /// </summary>
        public void FinishBuildProcess(UserStructure userStructure) {
            TryRunInTransaction(() => {
                var s = GetStructure(userStructure.StructureId);
                // Starting the collection clock at completion means income accrues only from this
                // moment, not from when construction began.
                if (s is ICollectable)
                    userStructure.LastUpdateCollectGameTime = CurrentGameTime;

                userStructure.ProcessType = StructureProcess.None.ToString();

                userStructure.Save();

                AddUserStructureSpotsForUserStructure(userStructure);

                CheckAndFinishUserQuestsByStructureId(s.StructureId);

                // Earnings come from the structure's current rating.
                var sr = GetStructureRating(userStructure.StructureId, userStructure.Rating);

                RaiseEvent(UserStructureBuilt, new UserStructureBuiltEventArgs() {
                    UserStructureId = userStructure.UserStructureId,
                    EarnCoin = sr.EarnCoin,
                    EarnXp = sr.EarnXp
                });

                if (s.StructureType == "market")
                    IVoiceOverService.Play("market");
                else
                    IVoiceOverService.Play("finishbuild");
            });
            CommitDatabase();
        }

        #endregion

        #region Upgrade User Structure

        public bool CanUpgradeUserStructure(int userStructureId) {
            BuildUpgradeFailReason reason;
            return CanUpgradeUserStructure(userStructureId, out reason);

        }

        /// <summary>
        /// Reaching the maximum rating returns immediately with only MaxRating set, and none of the
        /// other checks run.
        /// </summary>
        public bool CanUpgradeUserStructure(int userStructureId, out BuildUpgradeFailReason reason) {
            UserStructure us = GetUserStructure(userStructureId);
            reason = BuildUpgradeFailReason.None;
            if (us.Rating >= GetMaxStructureRating(us.StructureId)) {
                reason |= BuildUpgradeFailReason.MaxRating;
                return false;
            }

            Structure s = GetStructure(us.StructureId);
            // All checks use the next rating's data, current rating + 1.
            var nsr = GetStructureRating(us.StructureId, us.Rating + 1);

            // The level gate applies only to Pier structures, and it returns early, so cost and
            // item flags are not added when it fails.
            if (s is Pier) {
                if (UserData.UserLevel < nsr.UnlockLevel) {
                    reason |= BuildUpgradeFailReason.NotEnoughLevel;
                    return false;
                }
            }

            // Coin and gem are tested independently here. A price of 100 coin and 0 gem still
            // calls CanSpendGem(0). UpgradeUserStructure, however, charges only one of the two.
            if (!CanSpendCoin(nsr.RequireCoin)) {
                reason |= BuildUpgradeFailReason.NotEnoughCoin;
            }

            if (!CanSpendGem(nsr.RequireGem)) {
                reason |= BuildUpgradeFailReason.NotEnoughGem;
            }

            foreach (var ir in GetItemRequirementListForStructure(us.StructureId, us.Rating + 1)) {
                if (!CanSpendItem(ir.ItemId, ir.Quantity)) {
                    reason |= BuildUpgradeFailReason.ItemRequirement;
                    break;
                }
            }

            return reason == BuildUpgradeFailReason.None;
        }

        /// <summary>
        /// Affordability is not re-checked; the caller is relied on to have run
        /// CanUpgradeUserStructure.
        /// </summary>
        public void UpgradeUserStructure(int userStructureId) {
            TryRunInTransaction(() => {
                UserStructure us = GetUserStructure(userStructureId);

                // A facility with an ongoing event has that event cancelled before the upgrade
                // proceeds.
                if (us != null && GetStructure(us.StructureId).StructureType == "facility") {
                    UserFacilityEvent currentUserEvent = GetUserFacilityEvent(userStructureId);
                    if (currentUserEvent != null) {
                        UnityEngine.Debug.LogError("Completey ongoing event before rush!!!");
                        CancelFacilityEvent(us, currentUserEvent);
                    }
                }

                var nsr = GetStructureRating(us.StructureId, us.Rating + 1);
                var s = GetStructure(us.StructureId);

                int deductValue = 0;
                var deductType = string.Empty;

                // Charges coin when the next rating has a coin price, and gem only when the coin
                // price is 0.
                if (nsr.RequireCoin > 0) {
                    deductValue = nsr.RequireCoin;
                    deductType = "coin";

                    InvokeOnMainThread(() => {
                        IStatisticsService.LogCoinUse(StatisticsService.CoinAction.upgradeStructure, nsr.RequireCoin, nsr.StructureSpriteName, nsr.Rating);
                        IStatisticsService.LogIapActionSequence("coin", 0, "upgrade_" + nsr.StructureSpriteName + "_" + nsr.Rating, deductValue);
                    });
                    SpendCoin(nsr.RequireCoin, "Upgrade");
                } else if (nsr.RequireGem > 0) {
                    deductValue = nsr.RequireGem;
                    deductType = "gem";

                    InvokeOnMainThread(() => {
                        IStatisticsService.LogIapActionSequence("gem", 0, "upgrade_" + nsr.StructureSpriteName + "_" + nsr.Rating, deductValue);
                    });
                    SpendGem(nsr.RequireGem, "Upgrade");
                }

                if (deductValue > 0) {
                    RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs() {
                        UserStructureId = us.UserStructureId,
                        DeductValue = deductValue,
                        DeductType = deductType
                    });
                }

                foreach (var ir in GetItemRequirementListForStructure(us.StructureId, us.Rating + 1)) {
                    SpendItem(ir.ItemId, ir.Quantity);
                }

                // The rating is not raised yet; it stays at its old value until
                // FinishUpgradeProcess.
                StartUpgradeProcess(us);
            });
            CommitDatabase();
        }

        /// <summary>
        /// The timer uses the next rating's RequirePeriod. Spots numbered 1 to that rating's
        /// StructureSpotCount are freed when occupied. With a StructureSpotCount of 3, spots 1–3
        /// are looked up and any non-null one is freed.
        /// </summary>
        private void StartUpgradeProcess(UserStructure userStructure) {
            var sr = GetStructureRating(userStructure.StructureId, userStructure.Rating + 1);

            for (int i = 1; i <= sr.StructureSpotCount; i++) {
                var uss = GetUserStructureSpot(userStructure.UserStructureId, i);
                if (uss != null) {
                    FreeUserStructureSpot(uss);
                }
            }

            userStructure.ProcessProgress = 0;
            userStructure.ProcessStartGameTime = CurrentGameTime;
            userStructure.ProcessEndGameTime = CurrentGameTime + sr.RequirePeriod;
            userStructure.ProcessType = StructureProcess.Upgrade.ToString();
            userStructure.Save();
            IMvxSound.Play("Construction");
        }

        public bool CanRushUpgradeUserStructure(int userStructureId, int currentRushGem) {
            var us = GetUserStructure(userStructureId);
            var sr = GetStructureRating(us.StructureId, us.Rating + 1);

            // Only gem affordability is checked here; the process-state check happens inside
            // RushUpgradeUserStructure.
            return CanSpendGem(currentRushGem);
        }

        public void RushUpgradeUserStructure(int userStructureId, int currentRushGem) {
            TryRunInTransaction(() => {
                var us = GetUserStructure(userStructureId);
                // The upgrade-in-progress condition is re-tested inside the transaction, so no
                // gems are spent once the upgrade has completed.
                if (us.ProcessType == StructureProcess.Upgrade.ToString() && us.ProcessProgress < 1) {
                    var usr = GetStructureRating(us.StructureId, us.Rating + 1);
                    var s = GetStructure(us.StructureId);
                    InvokeOnMainThread (() => {
                        IStatisticsService.LogGemUse(StatisticsService.GemAction.rush, currentRushGem, s.StructureName, us.Rating + 1);
                        IStatisticsService.LogIapActionSequence("gem", 0, "rush_upgrade_" + usr.StructureSpriteName + "_" + usr.Rating, currentRushGem);
                    });
                    SpendGem(currentRushGem, "RushUpgrade");
                    RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs() {
                        UserStructureId = us.UserStructureId,
                        DeductValue = currentRushGem,
                        DeductType = "gem"
                    });

                    // Uses the same lock-and-shorten step as RushBuildUserStructure, followed by a
                    // progress recompute.
                    lock (us.ProcessLock) {
                        us.ProcessEndGameTime = CurrentGameTime;
                        us.Save();
                    }
                    UpdateUserStructureProcessProgress(us);

                    IMvxSound.Play("Rush");
                }
            });
        }

        /// <summary>
        /// Called once the Upgrade timer has run out. This is where the rating actually increases.
        /// </summary>
        public void FinishUpgradeProcess(UserStructure userStructure) {
            TryRunInTransaction(() => {
                var s = GetStructure(userStructure.StructureId);
                if (s is ICollectable)
                    userStructure.LastUpdateCollectGameTime = CurrentGameTime;
                userStructure.ProcessType = StructureProcess.None.ToString();
                // Incrementing before the rating lookup means the reported earnings and spots are
                // those of the new rating. Upgrading from 2 therefore reports the rating-3
                // EarnCoin and EarnXp.
                userStructure.Rating++;

                userStructure.Save();
                AddUserStructureSpotsForUpgradedUserStructure(userStructure);

                var sr = GetStructureRating(userStructure.StructureId, userStructure.Rating);

                RaiseEvent(UserStructureUpgraded, new UserStructureUpgradedEventArgs() {
                    UserStructureId = userStructure.UserStructureId,
                    Rating = userStructure.Rating,
                    EarnCoin = sr.EarnCoin,
                    EarnXp = sr.EarnXp
                });

                CheckAndFinishUserQuestsByStructureId(s.StructureId);

                // Pier upgrades also unlock unique guests based on the pier's new rating.
                if (s.StructureType == "pier") {
                    UnlockUniqueGuestByPierRating();
                    IVoiceOverService.Play("upgradepier");
                } else if (s.StructureType == "factory") {

                    // The voice line is chosen by exact, case-sensitive structure name. Unmatched
                    // factories use the generic line.
                    if (s.StructureName.Equals("Ukelima's Hut")) {
                        IVoiceOverService.Play("ukelimashut");
                    } else if (s.StructureName.Equals("Workshop")) {
                        IVoiceOverService.Play("workshop");
                    } else if (s.StructureName.Equals("Gift Shop")) {
                        IVoiceOverService.Play("giftshop");
                    } else if (s.StructureName.Equals("Spa")) {
                        IVoiceOverService.Play("spa");
                    } else {
                        IVoiceOverService.Play("finishupgrade");
                    }
                } else {
                    IVoiceOverService.Play("finishupgrade");
                }


            });
            CommitDatabase();
        }

        #endregion

        #region Unlock Structure Process

        /// <summary>
        /// Turns a locked placeholder into a real structure at the same position, rotation and
        /// visibility, starting at rating 1.
        /// </summary>
        private void UnlockUserStructure(LockedUserStructure lockedUserStructure) {
            var us = CreateUserStructure(lockedUserStructure.StructureId, lockedUserStructure.PositionX, lockedUserStructure.PositionZ, lockedUserStructure.Rotation, lockedUserStructure.IsInvisible);
            // Create runs first so the new record has its id before spots, replacement and factory
            // slots refer to it.
            us.Create();

            AddUserStructureSpotsForUserStructure(us);

            ReplaceUserStructureFromDataStructures(lockedUserStructure, us);

            CheckAndFinishUserQuestsByStructureId(us.StructureId);

            var s = GetStructure(us.StructureId);
            if (s is Factory)
                AddUserFactorySlotForStructure(s.StructureId, us.UserStructureId);

            // The event carries both ids so listeners can swap the locked object for the new one.
            RaiseEvent(UserStructureUnlocked, new UserStructureUnlockedEventArgs() {
                LockedUserStructureId = lockedUserStructure.LockedUserStructureId,
                UserStructureId = us.UserStructureId
            });
        }

        #endregion

        #region Collect User Structure

        /// <summary>
        /// Only whole units are collected, and the fractional remainder stays on the structure.
        /// Accumulated coin of 12.7 records 12 and leaves 0.7.
        /// </summary>
        public void CollectUserStructure(int userStructureId) {
            var us = GetUserStructure(userStructureId);

            //add user income
            UpdateUserIncomeRecord("coin", "collect_structure", (int)Math.Floor(us.CurrentCollectCoin));
            UpdateUserIncomeRecord("xp", "collect_structure", (int)Math.Floor(us.CurrentCollectXp));

            var s = GetStructure(us.StructureId);

            if (s is Facility) {
                //check user quest
                CheckUserQuestFinishedByFacilityId(us.StructureId);
            }

            if (s is Facility) {
                // The facility event is looked up by the whole coin amount collected.
                var fe = GetFacilityEvent(s.StructureId, (int)Math.Floor(us.CurrentCollectCoin));
                if (fe != null) {
                    CheckUserQuestFinishedByFacilityEventId(fe.FacilityEventId);
                }
            }

            // Subtracting rather than zeroing keeps the fraction for the next collection. The
            // floor is re-read inside CollectLock, so the value used is the one current while the
            // lock is held.
            lock (us.CollectLock) {
                us.CurrentCollectCoin -= (int)Math.Floor(us.CurrentCollectCoin);
                us.CurrentCollectXp -= (int)Math.Floor(us.CurrentCollectXp);
                us.Save();
            }
        }

        #endregion

        #region Statistics

        [Preload]
        public IEnumerable<ResourceItem> ResourceItemList {
            // Same lazy load-and-cache pattern as the other requirement lists.
            get { return _resourceItemList ?? (_resourceItemList = GetResourceItemList()); }
        }

        public IEnumerable<ResourceItem> GetResourceItemListForStructure(int structureId) {
            // Deferred filter, evaluated again on each enumeration.
            return ResourceItemList.Where(x => x.StructureId == structureId);
        }

        #endregion
    }
}
