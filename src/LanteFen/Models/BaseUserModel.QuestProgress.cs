/*
 * Drives quest progress for the user model: it caches the static quest requirement tables and the
 * per-user tracking records on first access, and checks them when game events happen. The event
 * handlers (structure built, item gained, tile group, structure removed) collect started quests
 * linked to the event and try to finish them through CheckAndFinishUserQuests. Only when none
 * finished do they mark a requirement complete or call ProgressUserQuest. Rewarding a finished
 * quest grants items, sets its state to rewarded, clears its tracking records and starts quests
 * that list it as a prerequisite, which are then checked for immediate finishing. Quest state is
 * compared as the string form of QuestState values.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using UnityEngine;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, INotifyPropertyChanged, IQuestService
    {
        #region User Quest
        /// <summary>
        /// Acts only on a quest whose state string equals finished; any other state leaves
        /// everything unchanged. Because the first call sets the state to rewarded, a second call
        /// for the same quest grants nothing.
        /// </summary>
        public void RewardUserQuest(int questId)
        {
            var userQuest = GetUserQuest(questId);
            if (userQuest.State == QuestState.finished.ToString())
            {
                // The item grants, the state change, the clearing of tracking records and the
                // follow-up quest starts are grouped in one TryRunInTransaction call. The event,
                // the character additions and the statistics log run after it.
                TryRunInTransaction(() =>
                {
                    var questItemRewardList = GetQuestItemRewardByQuestId(questId);

                    // Each reward row is granted through EarnItem with that row's item id and
                    // quantity; the third argument is false for every row.
                    foreach (var questItemReward in questItemRewardList)
                        EarnItem(questItemReward.ItemId, questItemReward.Quantity, false);

                    // The state is written and saved before the quest system is notified and
                    // before dependent quests are started below.
                    userQuest.State = QuestState.rewarded.ToString();
                    userQuest.Save();

                    Mvx.Resolve<QuestSystem>().OnQuestRewarded(questId);

                    // Clears each per-requirement tracking record kind tied to this quest from the
                    // cached collections once the quest is rewarded.
                    RemoveImoTriggerByQuestId(questId);
                    RemoveUserQuestStructureRequirementByQuestId(questId);
                    RemoveUserQuestItemRequirementByQuestId(questId);
                    RemoveUserQuestRemoveRequirementByQuestId(questId);
                    RemoveUserQuestMoveRequirementByQuestId(questId);
                    RemoveUserQuestImoRequirementByQuestId(questId);
                    RemoveUniqueGuestTriggerByQuestId(questId);
                    RemoveUserQuestEventRequirementByQuestId(questId);
                    RemoveUserQuestCurrencyRequirementByQuestId(questId);
                    RemoveUserQuestReadRequirementByQuestId(questId);

                    // The rewarded quest leaves the visible list, so CheckCanFinishVisibleQuests
                    // no longer visits it.
                    VisibleUserQuestList.Remove(userQuest);

                    // Starts quests that name this quest as a prerequisite, inside the same
                    // transaction call. Any of them that can already finish are finished at once
                    // by CheckAndStartUserQuests.
                    CheckAndStartUserQuestsByQuestPrerequisite(questId);
                    UnlockUniqueGuestByQuestId(questId);
                    AddUserNewStructureRecordByQuestRequirement(questId);
                    CheckTargetSelbeTiaQuestFinishedByQuestId(questId);
                });

                // Raised only after the transaction call has returned, so handlers run after the
                // rewarded state has been saved.
                this.RaiseEvent(UserQuestRewarded, new UserQuestRewardedEventArgs {
					QuestId = questId
				  });
					
                // For a few fixed quest ids, a matching character id is added once, with the idle
                // action and a fixed X/Z position. The null check on GetUserCharacterByCharacterId
                // keeps a second copy from being made. For example, rewarding quest 36 while
                // character 3 is absent creates character 3 at X 19, Z 3. Only one branch can run
                // per call.
                var quest = GetQuest(questId);
                if (quest.QuestId == 36 && GetUserCharacterByCharacterId(3) == null)
                {
                    var userCharacter = AddUserCharacter(3);
                    userCharacter.ActionType = "idle";
                    userCharacter.PositionX = 19f;
                    userCharacter.PositionZ = 3f;
                    userCharacter.Create();
                    UserCharacterList.Add(userCharacter);
                }
                else if (quest.QuestId == 123 && GetUserCharacterByCharacterId(4) == null)
                {
                    var userCharacter = AddUserCharacter(4);
                    userCharacter.ActionType = "idle";
                    userCharacter.PositionX = 18f;
                    userCharacter.PositionZ = 2f;
                    userCharacter.Create();
                    UserCharacterList.Add(userCharacter);
                }
                else if (quest.QuestId == 408 && GetUserCharacterByCharacterId(5) == null)
                {
                    var userCharacter = AddUserCharacter(5);
                    userCharacter.ActionType = "idle";
                    userCharacter.PositionX = 19f;
                    userCharacter.PositionZ = 2f;
                    userCharacter.Create();
                    UserCharacterList.Add(userCharacter);
                }
                else if (quest.QuestId == 409 && GetUserCharacterByCharacterId(6) == null)
                {
                    var userCharacter = AddUserCharacter(6);
                    userCharacter.ActionType = "idle";
                    userCharacter.PositionX = 19f;
                    userCharacter.PositionZ = 3f;
                    userCharacter.Create();
                    UserCharacterList.Add(userCharacter);
                }
                else if (quest.QuestId == 410 && GetUserCharacterByCharacterId(7) == null)
                {
                    var userCharacter = AddUserCharacter(7);
                    userCharacter.ActionType = "idle";
                    userCharacter.PositionX = 18f;
                    userCharacter.PositionZ = 3f;
                    userCharacter.Create();
                    UserCharacterList.Add(userCharacter);
                }

                // Statistics logging is marshalled to the main thread. The coin, gem and level
                // values are read from UserData when the delegate runs, not when it is queued.
                InvokeOnMainThread(() =>
                {
					IStatisticsService.LogQuestComplete(questId, quest.QuestTitle, UserData.UserCoin, UserData.UserGem, UserData.UserLevel);
                });
            }
        }

        /// <summary>
        /// Tries each id in order and finishes every quest that CanFinishUserQuest accepts. Returns
        /// true if at least one finished, and false for empty input or when none could finish. The
        /// event handlers below use a false result to fall back to recording progress instead.
        /// </summary>
        public bool CheckAndFinishUserQuests(params int[] questIdList)
        {
            var isAnyQuestFinished = false;
            foreach (var questId in questIdList)
			{
                if (CanFinishUserQuest(questId, false))
                {
                    FinishUserQuest(questId);
                    isAnyQuestFinished = true;
                }
            }

            return isAnyQuestFinished;
        }

        /// <summary>
        /// Walks the visible quests and finishes every one that CanFinishUserQuest accepts.
        /// </summary>
        public void CheckCanFinishVisibleQuests()
        {
            foreach (var userQuest in VisibleUserQuestList)
            {
                if (CanFinishUserQuest(userQuest.QuestId, false))
                {
                    FinishUserQuest(userQuest.QuestId);
                }
            }
        }
        #endregion
        #region User Quest > Structure
        /// <summary>
        /// Handles a structure event in two passes: first it tries to finish started quests, then,
        /// only if none finished, it advances at most one structure requirement.
        /// </summary>
        public void CheckAndFinishUserQuestsByStructureId(int structureId)
        {
            // ToList fixes the matching requirement rows, so both passes below see the same set.
            var questStructureRequirementList = GetQuestStructureRequirementByStructureId(structureId).ToList();
            var questIdList = new List<int>();
            // Only quests in the started state are offered for finishing; quests with no user
            // record, or in any other state, are skipped.
            foreach (var questStructureRequirement in questStructureRequirementList)
            {
                var userQuest = GetUserQuest(questStructureRequirement.QuestId);
                if (userQuest != null && userQuest.State == QuestState.started.ToString())
                {
                    questIdList.Add(userQuest.QuestId);
                }
            }
            var isAnyQuestFinished = CheckAndFinishUserQuests(questIdList.ToArray());
            // Progress is recorded only when no quest finished outright.
            if (!isAnyQuestFinished)
            {
                foreach (var questStructureRequirement in questStructureRequirementList)
                {
                    if (CanProgressUserQuest(questStructureRequirement.QuestId))
                    {
                        var userQuestStructureRequirement = GetUserQuestStructureRequirementByQuestStructureRequirementId(questStructureRequirement.QuestStructureRequirementId);
                        // A missing tracking record is created here with Complete false, so the
                        // check below always has a record to read.
                        if (userQuestStructureRequirement == null)
                        {
                            userQuestStructureRequirement = AddUserQuestStructureRequirement(questStructureRequirement);
                        }
                        // Example: a requirement with StructureId 7, Rating 2 and Quantity 3 is
                        // met once the count reaches 3 or more while Complete is still false. The
                        // record is then marked and saved, and the quest progresses. The Complete
                        // flag stops a met requirement from progressing the quest again on later
                        // calls.
                        if (GetRequireUserStructureCount(questStructureRequirement.StructureId, questStructureRequirement.Rating) >= questStructureRequirement.Quantity
                            && !userQuestStructureRequirement.Complete)
                        {
                            userQuestStructureRequirement.Complete = true;
                            userQuestStructureRequirement.Save();
                            ProgressUserQuest(questStructureRequirement.QuestId);
                            // Stops after the first requirement that newly completes, so one event
                            // advances at most one structure requirement.
                            break;
                        }
                    }
                }
            }
        }
        #endregion
        #region User Quest > Item
        /// <summary>
        /// Item requirements flagged Consume are ignored here, both for finishing and for progress.
        /// </summary>
        public void CheckAndFinishUserQuestsByItemId(int itemId)
        {
            var questItemRequirementList = GetQuestItemRequirementByItemId(itemId);
            var questIdList = new List<int>();
            foreach (var questItemRequirement in questItemRequirementList)
            {
                if (!questItemRequirement.Consume)
                {
                    var userQuest = GetUserQuest(questItemRequirement.QuestId);
                    if (userQuest != null && userQuest.State == QuestState.started.ToString())
                    {
                        questIdList.Add(userQuest.QuestId);
                    }
                }
            }

            var isAnyQuestFinished = CheckAndFinishUserQuests(questIdList.ToArray());
            if (!isAnyQuestFinished)
            {
                // Unlike the structure handler, this pass has no tracking record and no break.
                // Every qualifying quest whose item count has reached the required quantity gets
                // ProgressUserQuest; for example, holding 5 of an item meets requirements of 5 and
                // of 3 in the same call.
                foreach (var questItemRequirement in questItemRequirementList)
                {
                    if (CanProgressUserQuest(questItemRequirement.QuestId) && !questItemRequirement.Consume)
                    {
                        var userItem = GetUserItem(questItemRequirement.ItemId);
                        if (userItem != null && userItem.Quantity >= questItemRequirement.Quantity)
                        {
                            ProgressUserQuest(questItemRequirement.QuestId);
                        }
                    }
                }
            }
        }
        #endregion
        #region User Quest > Tile Group
        /// <summary>
        /// Same two-pass shape as the structure handler. Progress needs only that the user owns the
        /// tile group, and there is no completion flag or break.
        /// </summary>
        public void CheckAndFinishUserQuestsByTileGroupId(int tileGroupId)
        {
            var questTileGroupRequirementList = GetQuestTileGroupRequirementByTileGroupId(tileGroupId);
            var questIdList = new List<int>();

            foreach (var questTileGroupRequirement in questTileGroupRequirementList)
            {
                var userQuest = GetUserQuest(questTileGroupRequirement.QuestId);
                if (userQuest != null && userQuest.State == QuestState.started.ToString())
                {
                    questIdList.Add(userQuest.QuestId);
                }
            }

            var isAnyQuestFinished = CheckAndFinishUserQuests(questIdList.ToArray());
            if (!isAnyQuestFinished)
            {
                foreach (var questTileGroupRequirement in questTileGroupRequirementList)
                {
                    if (GetUserTileGroup(questTileGroupRequirement.TileGroupId) != null
                        && CanProgressUserQuest(questTileGroupRequirement.QuestId))
                    {
                        ProgressUserQuest(questTileGroupRequirement.QuestId);
                    }
                }
            }
        }
        #endregion
        #region Start Quest
        /// <summary>
        /// Finds the quests whose prerequisite rows point at questId and hands their ids to
        /// CheckAndStartUserQuests; an empty result starts nothing.
        /// </summary>
        public void CheckAndStartUserQuestsByQuestPrerequisite(int questId)
        {
            var questIdList = QuestPrerequisiteList
                .Where(x => x.RequiredQuestId == questId)
                .Select(x => x.QuestId).ToArray();
            CheckAndStartUserQuests(questIdList);
        }

        /// <summary>
        /// Returns true if any quest was started.
        /// </summary>
        public bool CheckAndStartUserQuests(params int[] questIdList)
        {
            var isAnyQuestStarted = false;
            var questStartedList = new List<int>();
            foreach (var questId in questIdList)
            {
                var dbQuest = GetQuest(questId);
                // Level gate: with UnlockLevel 5 and UserLevel 4 the quest is skipped; at level 5
                // it goes on.
                if (dbQuest.UnlockLevel > UserData.UserLevel) 
                    continue;
                var questPrerequisiteList = GetQuestPrerequisiteByQuestId(questId);
                foreach (var questPrerequisite in questPrerequisiteList)
                {
                    var userQuest = GetUserQuest(questPrerequisite.RequiredQuestId);
                    if (userQuest == null || userQuest.State != QuestState.rewarded.ToString()) 
                        continue;
                }
                // Whether the quest starts is decided by QuestSystem.IsReadyToStart. On success
                // the user quest is added, the quest system is told of the start, and the id is
                // remembered for the finish check below.
                if (Mvx.Resolve<QuestSystem>().IsReadyToStart(questId))
                {
                    AddUserQuest(questId);
                    Mvx.Resolve<QuestSystem>().OnQuestStarted(questId);
                    questStartedList.Add(questId);
                    isAnyQuestStarted = true;
                }
            }
            // Quests just started are checked at once, so a quest whose requirements are already
            // met finishes within the same call.
            CheckAndFinishUserQuests(questStartedList.ToArray());

            return isAnyQuestStarted;
        }
        #endregion
        #region DbQuestPrerequisite
        /// <summary>
        /// The static prerequisite rows are fetched once, on first access, and kept in
        /// _questPrerequisiteList; later reads reuse the same enumerable.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<QuestPrerequisite> QuestPrerequisiteList
        {
            get
            {
                if (_questPrerequisiteList == null)
                {
                    _questPrerequisiteList = GetQuestPrerequisiteList();
                }
                return _questPrerequisiteList;
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no row has the id. The user-record getters
        /// below use FirstOrDefault and return null instead.
        /// </summary>
        public QuestPrerequisite GetQuestPrerequisite(int questPrerequisiteId)
        {
            var questPrerequisite = QuestPrerequisiteList.First(x => x.QuestPrerequisiteId == questPrerequisiteId);
            return questPrerequisite;
        }

        /// <summary>
        /// Returns a deferred Where query, re-evaluated over the cached rows each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<QuestPrerequisite> GetQuestPrerequisiteByQuestId(int questId)
        {
            var questPrerequisiteList = QuestPrerequisiteList.Where(x => x.QuestId == questId);
            return questPrerequisiteList;
        }
        #endregion
        #region DbQuestStructureRequirement
        /// <summary>
        /// Fetched once on first access and cached, like QuestPrerequisiteList.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<QuestStructureRequirement> QuestStructureRequirementList
        {
            get
            {
                if (_questStructureRequirementList == null)
                {
                    _questStructureRequirementList = GetQuestStructureRequirementList();
                }
                return _questStructureRequirementList;
            }
        }

        /// <summary>
        /// Throws when no row has the id.
        /// </summary>
        public QuestStructureRequirement GetQuestStructureRequirement(int questStructureRequirementId)
        {
            var questStructureRequirement = QuestStructureRequirementList.First(x => x.QuestStructureRequirementId == questStructureRequirementId);
            return questStructureRequirement;
        }

        public IEnumerable<QuestStructureRequirement> GetQuestStructureRequirementByQuestId(int questId)
        {
            var questStructureRequirementList = QuestStructureRequirementList.Where(x => x.QuestId == questId);
            return questStructureRequirementList;
        }

        /// <summary>
        /// Used by CheckAndFinishUserQuestsByStructureId to find every requirement tied to a built
        /// structure.
        /// </summary>
        public IEnumerable<QuestStructureRequirement> GetQuestStructureRequirementByStructureId(int structureId)
        {
            var questStructureRequirementList = QuestStructureRequirementList.Where(x => x.StructureId == structureId);
            return questStructureRequirementList;
        }
        #endregion
        #region DbUserQuestStructureRequirement
        /// <summary>
        /// The user tracking records are wrapped in an ObservableCollection once, so Add and Remove
        /// on it raise CollectionChanged for anything bound to it.
        /// </summary>
        [PreloadAttribute]
        public ObservableCollection<UserQuestStructureRequirement> UserQuestStructureRequirementList
        {
            get
            {
                if (_userQuestStructureRequirementList == null)
                {
                    var userQuestStructureRequirementList = GetUserQuestStructureRequirementList();
                    _userQuestStructureRequirementList = new ObservableCollection<UserQuestStructureRequirement>(userQuestStructureRequirementList);
                }
                return _userQuestStructureRequirementList;
            }
        }

        /// <summary>
        /// Looks up by the record's own id, not by the requirement id.
        /// </summary>
        public UserQuestStructureRequirement GetUserQuestStructureRequirement(int userQuestStructureRequirementId)
        {
            return UserQuestStructureRequirementList.FirstOrDefault(x => x.UserQuestStructureRequirementId == userQuestStructureRequirementId);
        }

        /// <summary>
        /// Returns null when the user has no tracking record for that requirement yet.
        /// </summary>
        public UserQuestStructureRequirement GetUserQuestStructureRequirementByQuestStructureRequirementId(int questStructureRequirementId)
        {
            return UserQuestStructureRequirementList.FirstOrDefault(x => x.QuestStructureRequirementId == questStructureRequirementId);
        }

        /// <summary>
        /// Returns the existing record if there is one. Otherwise it creates a record with Complete
        /// false, calls Create on it and adds it to the cached collection, so later lookups find
        /// it.
        /// </summary>
        public UserQuestStructureRequirement AddUserQuestStructureRequirement(QuestStructureRequirement questStructureRequirement)
        {
            var userQuestStructureRequirement = GetUserQuestStructureRequirementByQuestStructureRequirementId(questStructureRequirement.QuestStructureRequirementId);
            if (userQuestStructureRequirement == null)
            {
                userQuestStructureRequirement = new UserQuestStructureRequirement {
                    QuestStructureRequirementId = questStructureRequirement.QuestStructureRequirementId,
                    Complete = false
                 };
                userQuestStructureRequirement.Create();
                UserQuestStructureRequirementList.Add(userQuestStructureRequirement);
            }
            return userQuestStructureRequirement;
        }

        /// <summary>
        /// Creates a missing tracking record for each structure requirement of the quest and skips
        /// those already present; a second call adds nothing.
        /// </summary>
        public void AddUserQuestStructureRequirementByQuestId(int questId)
        {
            var questStructureRequirementList = GetQuestStructureRequirementByQuestId(questId);
            foreach (var questStructureRequirement in questStructureRequirementList)
            {
                var userQuestStructureRequirement = GetUserQuestStructureRequirementByQuestStructureRequirementId(questStructureRequirement.QuestStructureRequirementId);
                if (userQuestStructureRequirement == null)
                {
                    userQuestStructureRequirement = new UserQuestStructureRequirement {
                        QuestStructureRequirementId = questStructureRequirement.QuestStructureRequirementId,
                        Complete = false
                    };
                    userQuestStructureRequirement.Create();
                    UserQuestStructureRequirementList.Add(userQuestStructureRequirement);
                }
            }
        }

        /// <summary>
        /// Removes the quest's records from the in-memory collection only; no method is called on
        /// the records themselves here. A requirement without a record looks up null, and Remove of
        /// null returns false without changing the collection.
        /// </summary>
        public void RemoveUserQuestStructureRequirementByQuestId(int questId)
        {
            var questStructureRequirementList = GetQuestStructureRequirementByQuestId(questId);
            foreach (var questStructureRequirement in questStructureRequirementList)
            {
                var userQuestStructureRequirement = GetUserQuestStructureRequirementByQuestStructureRequirementId(questStructureRequirement.QuestStructureRequirementId);
                UserQuestStructureRequirementList.Remove(userQuestStructureRequirement);
            }
        }
        #endregion
        #region QuestRemoveRequirement
        /// <summary>
        /// Fetched once on first access and cached.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<QuestRemoveRequirement> QuestRemoveRequirementList
        {
            get
            {
                if (_questRemoveRequirementList == null)
                {
                    _questRemoveRequirementList = GetQuestRemoveRequirementList();
                }
                return _questRemoveRequirementList;
            }
        }

        /// <summary>
        /// Throws when no row has the id.
        /// </summary>
        public QuestRemoveRequirement GetQuestRemoveRequirement(int questRemoveRequirementId)
        {
            var questRemoveRequirement = QuestRemoveRequirementList.First(x => x.QuestRemoveRequirementId == questRemoveRequirementId);
            return questRemoveRequirement;
        }

        public IEnumerable<QuestRemoveRequirement> GetQuestRemoveRequirementByQuestId(int questId)
        {
            var questRemoveRequirementList = QuestRemoveRequirementList.Where(x => x.QuestId == questId);
            return questRemoveRequirementList;
        }

        /// <summary>
        /// Removal requirements are matched on the id of the structure being removed.
        /// </summary>
        public IEnumerable<QuestRemoveRequirement> GetQuestRemoveRequirementByStructureId(int structureId)
        {
            var questRemoveRequirementList = QuestRemoveRequirementList.Where(x => x.StructureId == structureId);
            return questRemoveRequirementList;
        }
        #endregion
        #region UserQuestRemoveRequirement
        /// <summary>
        /// Wrapped once in an ObservableCollection, like the structure tracking records.
        /// </summary>
        [PreloadAttribute]
        public ObservableCollection<UserQuestRemoveRequirement> UserQuestRemoveRequirementList
        {
            get
            {
                if (_userQuestRemoveRequirementList == null)
                {
                    var userQuestRemoveRequirementList = GetUserQuestRemoveRequirementList();
                    _userQuestRemoveRequirementList = new ObservableCollection<UserQuestRemoveRequirement>(userQuestRemoveRequirementList);
                }
                return _userQuestRemoveRequirementList;
            }
        }

        public UserQuestRemoveRequirement GetUserQuestRemoveRequirement(int userQuestRemoveRequirementId)
        {
            return UserQuestRemoveRequirementList.FirstOrDefault(x => x.UserQuestRemoveRequirementId == userQuestRemoveRequirementId);
        }

        /// <summary>
        /// Returns null when no tracking record exists for that requirement.
        /// </summary>
        public UserQuestRemoveRequirement GetUserQuestRemoveRequirementByQuestRemoveRequirementId(int questRemoveRequirementId)
        {
            return UserQuestRemoveRequirementList.FirstOrDefault(x => x.QuestRemoveRequirementId == questRemoveRequirementId);
        }

        /// <summary>
        /// New removal records start at Quantity 0 with Complete false; an existing record is
        /// returned unchanged.
        /// </summary>
        public UserQuestRemoveRequirement AddUserQuestRemoveRequirement(QuestRemoveRequirement questRemoveRequirement)
        {
            var userQuestRemoveRequirement = GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
            if (userQuestRemoveRequirement == null)
            {
                userQuestRemoveRequirement = new UserQuestRemoveRequirement {
                    QuestRemoveRequirementId = questRemoveRequirement.QuestRemoveRequirementId,
                    Quantity = 0,
                    Complete = false
                };
                userQuestRemoveRequirement.Create();
                UserQuestRemoveRequirementList.Add(userQuestRemoveRequirement);
            }
            return userQuestRemoveRequirement;
        }

        /// <summary>
        /// Creates the missing removal records for the quest at Quantity 0 and skips those already
        /// present.
        /// </summary>
        public void AddUserQuestRemoveRequirementByQuestId(int questId)
        {
            var questRemoveRequirementList = GetQuestRemoveRequirementByQuestId(questId);
            foreach (var questRemoveRequirement in questRemoveRequirementList)
            {
                var userQuestRemoveRequirement = GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
                if (userQuestRemoveRequirement == null)
                {
                    userQuestRemoveRequirement = new UserQuestRemoveRequirement {
                        QuestRemoveRequirementId = questRemoveRequirement.QuestRemoveRequirementId,
                        Quantity = 0,
                        Complete = false
                    };
                    userQuestRemoveRequirement.Create();
                    UserQuestRemoveRequirementList.Add(userQuestRemoveRequirement);
                }
            }
        }

        /// <summary>
        /// Removes the records from the in-memory collection only; a null lookup leaves the
        /// collection unchanged.
        /// </summary>
        public void RemoveUserQuestRemoveRequirementByQuestId(int questId)
        {
            var questRemoveRequirementList = GetQuestRemoveRequirementByQuestId(questId);
            foreach (var questRemoveRequirement in questRemoveRequirementList)
            {
                var userQuestRemoveRequirement = GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
                UserQuestRemoveRequirementList.Remove(userQuestRemoveRequirement);
            }
        }

        /// <summary>
        /// Counts a structure removal toward removal requirements, then finishes or progresses
        /// quests, in that order. It does nothing until IsTutorialEnded returns true.
        /// </summary>
        public void CheckUserQuestFinishedByRemoveStructureId(int structureId)
        {
            if (!IsTutorialEnded()) return;

            var questRemoveRequirementList = GetQuestRemoveRequirementByStructureId(structureId);

            // Each matching record below its target rises by one per call, capped at the
            // requirement's Quantity: with a target of 2 it goes 0, 1, 2 and then stays.
            // Requirements without a record are not counted here.
            foreach (var questRemoveRequirement in questRemoveRequirementList)
            {
                var userQuestRemoveRequirement = GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
                if (userQuestRemoveRequirement != null
                    && userQuestRemoveRequirement.Quantity < questRemoveRequirement.Quantity)
                {
                    userQuestRemoveRequirement.Quantity += 1;
                    userQuestRemoveRequirement.Save();
                }
            }

            {
                // Same finish-first logic as CheckAndFinishUserQuests, written inline: only
                // started quests are offered, and any that finish set isAnyQuestFinished.
                var questIdList = new List<int>();
                foreach (var questRemoveRequirement in questRemoveRequirementList)
                {
                    var userQuest = GetUserQuest(questRemoveRequirement.QuestId);
                    if (userQuest != null && userQuest.State == QuestState.started.ToString())
                    {
                        questIdList.Add(userQuest.QuestId);
                    }
                }

                var isAnyQuestFinished = false;
                foreach (int questId in questIdList)
                {
                    if (CanFinishUserQuest(questId, false))
                    {
                        FinishUserQuest(questId);
                        isAnyQuestFinished = true;
                    }
                }

                if (!isAnyQuestFinished)
                {
                    // Reached only when nothing finished. Marks the first requirement whose count
                    // has reached its target and is not yet complete, progresses that quest, and
                    // stops.
                    foreach (var questRemoveRequirement in questRemoveRequirementList)
                    {
                        if (CanProgressUserQuest(questRemoveRequirement.QuestId))
                        {
                            var userQuestRemoveRequirement = GetUserQuestRemoveRequirementByQuestRemoveRequirementId(questRemoveRequirement.QuestRemoveRequirementId);
                            // A record created here starts at Quantity 0, so it meets a positive
                            // target only after later removals are counted.
                            if (userQuestRemoveRequirement == null)
                            {
                                userQuestRemoveRequirement = AddUserQuestRemoveRequirement(questRemoveRequirement);
                            }
                            if (userQuestRemoveRequirement.Quantity >= questRemoveRequirement.Quantity && !userQuestRemoveRequirement.Complete)
                            {
                                userQuestRemoveRequirement.Complete = true;
                                userQuestRemoveRequirement.Save();
                                ProgressUserQuest(questRemoveRequirement.QuestId);
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region DbQuestReadRequirement
        /// <summary>
        /// Fetched once on first access and cached.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<QuestReadRequirement> QuestReadRequirementList
        {
            get
            {
                if (_questReadRequirementList == null)
                {
                    _questReadRequirementList = GetQuestReadRequirementList();
                }
                return _questReadRequirementList;
            }
        }

        /// <summary>
        /// Throws when no row has the id.
        /// </summary>
        public QuestReadRequirement GetQuestReadRequirement(int questReadRequirementId)
        {
            var questReadRequirement = QuestReadRequirementList.First(x => x.QuestReadRequirementId == questReadRequirementId);
            return questReadRequirement;
        }

        /// <summary>
        /// Returns a deferred query over the cached read-requirement rows for one quest.
        /// </summary>
        public IEnumerable<QuestReadRequirement> GetQuestReadRequirementByQuestId(int questId)
        {
            var questReadRequirementList = QuestReadRequirementList.Where(x => x.QuestId == questId);
            return questReadRequirementList;
        }
        #endregion
        #region DbUserQuestReadRequirement
        /// <summary>
        /// Wrapped once in an ObservableCollection, like the other user tracking records.
        /// </summary>
        [PreloadAttribute]
        public ObservableCollection<UserQuestReadRequirement> UserQuestReadRequirementList
        {
            get
            {
                if (_userQuestReadRequirementList == null)
                {
                    var userQuestReadRequirementList = GetUserQuestReadRequirementList();
                    _userQuestReadRequirementList = new ObservableCollection<UserQuestReadRequirement>(userQuestReadRequirementList);
                }
                return _userQuestReadRequirementList;
            }
        }

        public UserQuestReadRequirement GetUserQuestReadRequirement(int userQuestReadRequirementId)
        {
            return UserQuestReadRequirementList.FirstOrDefault(x => x.UserQuestReadRequirementId == userQuestReadRequirementId);
        }

        /// <summary>
        /// Returns null when the user has no read record for that requirement.
        /// </summary>
        public UserQuestReadRequirement GetUserQuestReadRequirementByQuestReadRequirementId(int questReadRequirementId)
        {
            return UserQuestReadRequirementList.FirstOrDefault(x => x.QuestReadRequirementId == questReadRequirementId);
        }

        /// <summary>
        /// Returns the existing record if there is one. Otherwise it creates a record with Complete
        /// false, calls Create on it and adds it to the cached collection.
        /// </summary>
        public UserQuestReadRequirement AddUserQuestReadRequirement(QuestReadRequirement questReadRequirement)
        {
            var userQuestReadRequirement = GetUserQuestReadRequirementByQuestReadRequirementId(questReadRequirement.QuestReadRequirementId);
            if (userQuestReadRequirement == null)
            {
                userQuestReadRequirement = new UserQuestReadRequirement {
                    QuestReadRequirementId = questReadRequirement.QuestReadRequirementId,
                    Complete = false
                 };
                userQuestReadRequirement.Create();
                UserQuestReadRequirementList.Add(userQuestReadRequirement);
            }
            return userQuestReadRequirement;
        }
        #endregion
    }
}
