/*
 * Quest half of the user model: it loads quest definitions and the user's quest records from the
 * database on first read, caches them, and moves a user quest from started to finished. QuestList
 * keeps only visible quests and attaches their prerequisite ids. UserQuestList keeps only records
 * whose quest is in QuestList, and VisibleUserQuestList is built from it without rewarded ones.
 * AddUserQuest creates a record and its requirement rows, and CanFinishUserQuest checks those
 * requirements in a fixed order. FinishUserQuest then marks the quest finished inside a
 * transaction. Quest states are stored as the string names of QuestState values, and events are
 * raised through lazily created EventObject instances.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;
using LanteFen.Models.DB;
using LanteFen.Services;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// Sets Dropped to 0 on every rare and expansion item reward record and saves each one.
        /// CommitDatabase is called once, after both loops, instead of once per record.
        /// </summary>
        public void HotfixLastSessionDroppedItemReward()
        {
            foreach (UserRareItemReward rare in UserRareItemRewardList)
            {
                rare.Dropped = 0;
                rare.Save();
            }

            foreach (UserExpansionItemReward exp in UserExpansionItemRewardList)
            {
                exp.Dropped = 0;
                exp.Save();
            }

            CommitDatabase();
        }

        /// <summary>
        /// Read from the OrderBoat table only on the first access and then cached, so table changes
        /// made after that first read are not seen here.
        /// </summary>
        [Preload]
        public IEnumerable<OrderBoat> OrderBoatList
        {
            get
            {
                if (_orderBoatList == null)
                {
                    var result = Connection.Table<OrderBoat>();

                    _orderBoatList =
                        result.ToList();

                }

                return
                    _orderBoatList;
            }
        }

        public OrderBoat GetOrderBoatByLevel(int userLevel)
        {
            // Matches UnlockLevel exactly and returns null when no boat has that level. For
            // example, with boats at levels 5 and 10, level 7 gives null rather than the level-5
            // boat.
            return OrderBoatList.FirstOrDefault(x => x.UnlockLevel == userLevel);
        }

        /// <summary>
        /// Each event object is created on first access and the same instance is returned
        /// afterwards, so subscribers and RaiseEvent calls share one object. The other event
        /// properties below follow the same pattern.
        /// </summary>
        public EventObject<UserQuestReadRequirementCompletedEventArgs> UserQuestReadRequirementCompleted
        {
            get
            {
                return
                    _UserQuestReadRequirementCompleted ?? (_UserQuestReadRequirementCompleted = new EventObject<UserQuestReadRequirementCompletedEventArgs>());
            }
        }

        public EventObject<UserQuestCurrencyRequirementCompletedEventArgs> UserQuestCurrencyRequirementCompleted
        {
            get
            {
                return
                    _UserQuestCurrencyRequirementCompleted ?? (_UserQuestCurrencyRequirementCompleted = new EventObject<UserQuestCurrencyRequirementCompletedEventArgs>());
            }
        }

        public EventObject<UserQuestItemRequirementUpdatedEventArgs> UserQuestItemRequirementUpdated
        {
            get
            {
                return
                    _UserQuestItemRequirementUpdated ?? (_UserQuestItemRequirementUpdated = new EventObject<UserQuestItemRequirementUpdatedEventArgs>());
            }
        }

        public EventObject<UserQuestAddedEventArgs> UserQuestAdded
        {
            get
            {
                return
                    _UserQuestAdded ?? (_UserQuestAdded = new EventObject<UserQuestAddedEventArgs>());
            }
        }

        public EventObject<UserQuestProgressedEventArgs> UserQuestProgressed
        {
            get
            {
                return
                    _UserQuestProgressed ?? (_UserQuestProgressed = new EventObject<UserQuestProgressedEventArgs>());
            }
        }

        public EventObject<UserQuestFinishedEventArgs> UserQuestFinished
        {
            get
            {
                return
                    _UserQuestFinished ?? (_UserQuestFinished = new EventObject<UserQuestFinishedEventArgs>());
            }
        }

        public EventObject<UserQuestRewardedEventArgs> UserQuestRewarded
        {
            get
            {
                return
                    _UserQuestRewarded ?? (_UserQuestRewarded = new EventObject<UserQuestRewardedEventArgs>());
            }
        }

        public EventObject<NewQuestReadEventArgs> NewQuestRead
        {
            get
            {
                return
                    _NewQuestRead ?? (_NewQuestRead = new EventObject<NewQuestReadEventArgs>());
            }
        }

        public EventObject<NewQuestImoTriggeredEventArgs> NewQuestImoTriggered
        {
            get
            {
                return
                    _NewQuestImoTriggered ?? (_NewQuestImoTriggered = new EventObject<NewQuestImoTriggeredEventArgs>());
            }
        }

        public EventObject<MapCutsceneGroupFinishedEventArgs> MapCutsceneGroupFinished
        {
            get
            {
                return
                    _mapCutsceneGroupFinished ?? (_mapCutsceneGroupFinished = new EventObject<MapCutsceneGroupFinishedEventArgs>());
            }
        }

        [Preload]
        public IEnumerable<Quest> QuestList
        {
            get
            {
                // Built once. Hidden quests are dropped first, then QuestPrerequisiteList is
                // grouped by QuestId and each group is stored on its quest as an array. For
                // example, rows (5,2) and (5,3) give quest 5 the prerequisites [2,3]. Quests with
                // no rows keep whatever QuestPrerequisites they had, and rows for hidden quests
                // are grouped but never assigned.
                if (_questList == null)
                {
                    _questList =
                        GetQuestList().Where(x => x.IsVisible)
                        .ToList();

                    var d = new Dictionary<int, List<int>>();

                    List<int> l;

                    foreach (QuestPrerequisite p in QuestPrerequisiteList)
                    {
                        // The first row seen for a quest creates its list, and later rows append
                        // to it.
                        if (!d.TryGetValue(p.QuestId, out l))
                        {
                            d[p.QuestId] = l = new List<int>();
                        }

                        l.Add(p.RequiredQuestId);
                    }

                    foreach (Quest q in _questList)
                    {
                        if (d.TryGetValue(q.QuestId, out l))
                        {
                            q.QuestPrerequisites = l.ToArray();
                        }
                    }
                }

                return _questList;
            }
        }

        [Preload]
        public ObservableCollection<UserQuest> UserQuestList
        {
            get
            {
                // Records whose QuestId has no visible quest are left out. Because GetQuest is
                // used here, this first read also triggers the QuestList load. Each GetQuest call
                // is a linear scan of QuestList.
                if (_userQuestList == null)
                {
                    List<UserQuest> l =
                        GetUserQuestList().Where(x => GetQuest(x.QuestId) != null)
                        .ToList();

                    _userQuestList =
                        new ObservableCollection<UserQuest>(l);
                }

                return
                    _userQuestList;
            }
        }

        [Preload]
        public ObservableCollection<UserQuest> VisibleUserQuestList
        {
            get
            {
                // The rewarded filter applies only when the collection is built. Within this file,
                // AddUserQuest adds to both lists, and FinishUserQuest changes a state without
                // touching either collection.
                if (_visibleUserQuestList == null)
                {
                    _visibleUserQuestList =
                    new ObservableCollection<UserQuest>(UserQuestList.Where(x => x.State != QuestState.rewarded.ToString()));
                }

                return
                    _visibleUserQuestList;
            }
        }

        public UserQuest GetLatestVisibleUserQuest()
        {
            // Picks the started or finished quest with the highest QuestId. A newly added quest is
            // started, so it qualifies. Returns null if none match.
            return
                VisibleUserQuestList.OrderByDescending(x => x.QuestId)
                    .FirstOrDefault(x =>
                        x.State == QuestState.started.ToString() ||
                        x.State == QuestState.finished.ToString()
                    );
        }

        public Quest GetQuest(int questId)
        {
            return QuestList.FirstOrDefault(x => x.QuestId == questId);
        }

        public Quest GetQuest(string questTitle)
        {
            return QuestList.FirstOrDefault(x => x.QuestTitle == questTitle);
        }

        public Quest GetQuestByStartDialogGroupId(int dialogGroupId)
        {
            return QuestList.FirstOrDefault(x => x.StartDialogGroupId == dialogGroupId);
        }

        public Quest GetQuestByFinishDialogGroupId(int dialogGroupId)
        {
            return QuestList.FirstOrDefault(x => x.FinishDialogGroupId == dialogGroupId);
        }

        /// <summary>
        /// Walks backwards through the NextDialogGroupId links to the head of the chain, then
        /// matches the head against start dialogs first and finish dialogs second. For example,
        /// with groups 10→11→12, input 12 moves to 11, then to 10, then finds no predecessor, so 10
        /// is looked up. The links must not form a cycle, or the loop never ends.
        /// </summary>
        public Quest GetQuestByDialogGroupId(int dialogGroupId)
        {
            int temp = dialogGroupId;
            DialogGroup prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);

            while (prev != null)
            {
                temp = prev.DialogGroupId;
                prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);
            }

            Quest s =
                   QuestList.FirstOrDefault(x => x.StartDialogGroupId == temp);

            if (s != null)
            {
                return s;
            }

            s =
                QuestList.FirstOrDefault(x => x.FinishDialogGroupId == temp);

            if (s != null)
            {
                return s;
            }

            return null;
        }

        /// <summary>
        /// Uses the same backward walk to the chain head and returns true only if that head is some
        /// quest's start dialog group.
        /// </summary>
        public bool InQuestStartDialogGroup(int dialogGroupId)
        {
            int temp = dialogGroupId;
            DialogGroup prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);

            while (prev != null)
            {
                temp = prev.DialogGroupId;
                prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);
            }

            Quest s =
                QuestList.FirstOrDefault(x => x.StartDialogGroupId == temp);

            if (s != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same backward walk and returns true only if the chain head is some quest's
        /// finish dialog group.
        /// </summary>
        public bool InQuestFinishDialogGroup(int dialogGroupId)
        {
            int temp = dialogGroupId;
            DialogGroup prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);

            while (prev != null)
            {
                temp = prev.DialogGroupId;
                prev = DialogGroupList.FirstOrDefault(x => x.NextDialogGroupId == temp);
            }

            Quest s =
                QuestList.FirstOrDefault(x => x.FinishDialogGroupId == temp);

            if (s != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null for quests the user has no record of, and for quests not present in
        /// QuestList.
        /// </summary>
        public UserQuest GetUserQuest(int questId)
        {
            return UserQuestList.FirstOrDefault(x => x.QuestId == questId);
        }

        public void CheckAndStartUserQuestsByLevel()
        {
            // Passes every quest with UnlockLevel at or below the current level, not just the
            // newly reached one. For example, at level 4, quests unlocking at levels 1 to 4 are
            // all handed to CheckAndStartUserQuests.
            TryRunInTransaction(() =>
                {
                    int[] questIds =
                        QuestList.Where(x => x.UnlockLevel <= UserData.UserLevel).Select(x => x.QuestId)
                        .ToArray();

                    CheckAndStartUserQuests(questIds);
                }
            );
        }

        /// <summary>
        /// Returns the existing record unchanged if there is one, so repeated calls do not
        /// duplicate it. A new record needs questId to be in QuestList, since s is dereferenced
        /// without a check. The end time is the start time plus QuestPeriod; for example, 100 + 30
        /// gives 130.
        /// </summary>
        public UserQuest AddUserQuest(int questId)
        {
            UserQuest q = GetUserQuest(questId);

            if (q == null)
            {
                Quest s = GetQuest(questId);
                float currentGameTime = CurrentGameTime;
                q = new UserQuest
                {
                    QuestId = questId,
                    State = QuestState.started.ToString(),
                    NewQuest = true,
                    TimeLimited = s.TimeLimited,
                    QuestStartGameTime = currentGameTime,
                    QuestEndGameTime = currentGameTime + s.QuestPeriod
                };
                // The per-quest requirement and trigger rows are added before the quest record
                // itself is created.
                AddUserQuestStructureRequirementByQuestId(questId);
                AddUserQuestItemRequirementByQuestId(questId);
                AddUserQuestMoveRequirementByQuestId(questId);
                AddUserQuestRemoveRequirementByQuestId(questId);
                AddUserQuestImoRequirementByQuestId(questId);
                AddUserQuestEventRequirementByQuestId(questId);
                AddUserQuestCurrencyRequirementByQuestId(questId);
                AddUserQuestReadRequirementByQuestId(questId);
                AddImoTriggerByQuestId(questId);
                AddUniqueGuestTriggerByQuestId(questId);

                q.Create();
                // Added to both cached collections so readers see the quest without a reload. This
                // also forces both caches to load from the database first.
                UserQuestList.Add(q);
                VisibleUserQuestList.Add(q);

                // The lambda reads coin, gem and level when it runs on the main thread, not at the
                // moment it is queued.
                InvokeOnMainThread(() =>
                    IStatisticsService.LogQuestStart(questId, s.QuestTitle, UserData.UserCoin, UserData.UserGem, UserData.UserLevel));

                RaiseEvent(UserQuestAdded,
                           new UserQuestAddedEventArgs
                           {
                               QuestId = questId
                           }
                );
            }

            return
                q;
        }

        public bool HasVisibleUserQuest()
        {
            return
                VisibleUserQuestList.Any();
        }

        public bool HasNewUserQuest()
        {
            return
                VisibleUserQuestList.Any(x => x.NewQuest);
        }

        public bool IsUserQuestNew(int questId)
        {
            UserQuest q =
                GetUserQuest(questId);

            return
                q != null && q.NewQuest;
        }

        /// <summary>
        /// The record must exist, because q is dereferenced without a check. Only a started quest
        /// is marked read and saved, and only then is NewQuestRead raised.
        /// </summary>
        public void ReadUserQuest(int questId)
        {
            UserQuest q = GetUserQuest(questId);

            if (q.State == QuestState.started.ToString())
            {
                q.NewQuest = false;
                q.Save();

                RaiseEvent(NewQuestRead,
                 new NewQuestReadEventArgs
                 {
                     QuestId = questId
                 }
                );
            }
        }

        public bool HasProgressUserQuest()
        {
            return
                VisibleUserQuestList.Any(x => x.IsProgressed);
        }

        public UserQuest GetProgressedUserQuest()
        {
            return
                VisibleUserQuestList.FirstOrDefault(x => x.IsProgressed);
        }

        /// <summary>
        /// Clears the flag on the in-memory record only, with no Save. The event is raised with
        /// QuestId 0 rather than the quest's id, and only if the flag was set. The record must
        /// exist.
        /// </summary>
        public void ReadUserQuestProgressed(int questId)
        {
            UserQuest q = GetUserQuest(questId);

            if (q.IsProgressed)
            {
                q.IsProgressed = false;

                RaiseEvent(UserQuestProgressed,
                 new UserQuestProgressedEventArgs
                 {
                     QuestId = 0
                 }
                );
            }
        }

        /// <summary>
        /// Requires a record that is started and already read, so a quest whose NewQuest is still
        /// set cannot progress.
        /// </summary>
        public bool CanProgressUserQuest(int questId)
        {
            UserQuest q =
                GetUserQuest(questId);

            return
                (q != null && q.State == QuestState.started.ToString() && !q.NewQuest);
        }

        /// <summary>
        /// Raises UserQuestProgressed only on the transition to progressed, so repeated calls raise
        /// it once. The record must exist.
        /// </summary>
        public void ProgressUserQuest(int questId)
        {
            UserQuest q =
                GetUserQuest(questId);

            if (!q.IsProgressed)
            {
                q.IsProgressed = true;

                RaiseEvent(UserQuestProgressed,
                 new UserQuestProgressedEventArgs
                 {
                     QuestId = questId
                 }
                );
            }
        }

        public bool HasFinishedUserQuest()
        {
            return
                VisibleUserQuestList.Any(x => x.State == QuestState.finished.ToString());
        }

        /// <summary>
        /// Returns false when the user has no record of the quest.
        /// </summary>
        public bool IsUserQuestFinishedOrRewarded(int questId)
        {
            UserQuest q =
                GetUserQuest(questId);

            if (q == null)
            {
                return
                    false;
            }

            return
                q.State == QuestState.finished.ToString() ||
                q.State == QuestState.rewarded.ToString();
        }

        /// <summary>
        /// Unlike the check above, a rewarded quest returns false here.
        /// </summary>
        public bool IsUserQuestFinished(int questId)
        {
            UserQuest q =
                GetUserQuest(questId);

            if (q == null)
            {
                return
                    false;
            }

            return
                q.State == QuestState.finished.ToString();
        }

        /// <summary>
        /// Only raises the event and changes no state. FinishUserQuest calls it after marking the
        /// quest finished.
        /// </summary>
        public void RaiseUserQuestFinished(int questId)
        {
            RaiseEvent(UserQuestFinished,
                new UserQuestFinishedEventArgs
                {
                    QuestId = questId
                }
            );
        }

        /// <summary>
        /// Checks requirement kinds in a fixed order and returns false at the first unmet one. It
        /// is not read-only: for several kinds, a missing tracking row is created on the spot and
        /// the call returns false. Met structure, item, remove, storage and land requirements are
        /// logged to statistics on every call, so repeated checks log them again.
        /// </summary>
        public bool CanFinishUserQuest(int questId, bool excludeReadQuest = false)
        {
            UserQuest userQuest =
                GetUserQuest(questId);

            if (userQuest == null)
            {
                return false;
            }

            if (userQuest.State != QuestState.started.ToString())
            {
                return false;
            }

            IEnumerable<QuestStructureRequirement> structureRequirements =
                GetQuestStructureRequirementByQuestId(questId);

            foreach (QuestStructureRequirement qsr in structureRequirements)
            {
                // For example, if three structures at the given rating are needed and the user has
                // two, the check fails here.
                if (GetRequireUserStructureCount(qsr.StructureId, qsr.Rating) < qsr.Quantity)
                {
                    return false;
                }

                InvokeOnMainThread(() =>
                    IStatisticsService.LogTaskComplete(
                       StatisticsService.TaskType.structure,
                       qsr.QuestId,
                       GetStructure(qsr.StructureId).StructureName,
                       qsr.Rating,
                       string.Empty
                    )
                );
            }

            IEnumerable<QuestItemRequirement> itemRequirements =
                GetQuestItemRequirementByQuestId(questId);

            foreach (QuestItemRequirement qir in itemRequirements)
            {
                // A consumed item is tracked by a user requirement row and its Complete flag. A
                // non-consumed item is checked against current inventory instead; for example,
                // needing 5 while holding 4 fails.
                if (qir.Consume)
                {
                    UserQuestItemRequirement q =
                        GetUserQuestItemRequirementByQuestItemRequirementId(qir.QuestItemRequirementId);

                    if (q == null)
                    {
                        AddUserQuestItemRequirement(qir);
                        return
                            false;
                    }

                    if (!q.Complete)
                    {
                        return
                            false;
                    }
                }
                else
                {
                    UserItem ui =
                        GetUserItem(qir.ItemId);

                    if (ui == null || ui.Quantity < qir.Quantity)
                    {
                        return
                            false;
                    }
                }

                InvokeOnMainThread(() =>
                    IStatisticsService.LogTaskComplete(
                       StatisticsService.TaskType.item,
                       qir.QuestId,
                       string.Empty,
                       0,
                       GetItem(qir.ItemId).ItemSpriteName
                    )
                );
            }

            IEnumerable<QuestRemoveRequirement> removeRequirements =
                GetQuestRemoveRequirementByQuestId(questId);

            // A remove requirement is met once the tracked removal Quantity reaches the required
            // Quantity.
            foreach (QuestRemoveRequirement qrr in removeRequirements)
            {
                UserQuestRemoveRequirement q =
                    GetUserQuestRemoveRequirementByQuestRemoveRequirementId(qrr.QuestRemoveRequirementId);

                if (q == null)
                {
                    AddUserQuestRemoveRequirement(qrr);
                    return
                        false;
                }

                if (q.Quantity < qrr.Quantity)
                {
                    return
                        false;
                }

                InvokeOnMainThread(() =>
                    IStatisticsService.LogTaskComplete(
                       StatisticsService.TaskType.remove,
                       userQuest.QuestId,
                       GetStructure(qrr.StructureId).StructureName,
                       qrr.Rating,
                       string.Empty
                    )
                );
            }

            IEnumerable<QuestMoveRequirement> moveRequirements = GetQuestMoveRequirementByQuestId(questId);

            foreach (QuestMoveRequirement qmr in moveRequirements)
            {
                UserQuestMoveRequirement q =
                    GetUserQuestMoveRequirementByQuestMoveRequirementId(qmr.QuestMoveRequirementId);

                if (q == null)
                {
                    AddUserQuestMoveRequirement(qmr);
                    return
                        false;
                }

                if (!q.Complete)
                {
                    return
                        false;
                }
            }

            IEnumerable<QuestStorageRequirement> storageRequirements =
                GetQuestStorageRequirementByQuestId(questId);

            // Compares the user's storage count, not a per-quest tracked value, so progress made
            // before the quest started also counts.
            foreach (QuestStorageRequirement qsr in storageRequirements)
            {
                if (UserData.StorageCount < qsr.StorageCount)
                {
                    return
                        false;
                }

                InvokeOnMainThread(() =>
                    IStatisticsService.LogTaskComplete(
                       StatisticsService.TaskType.storage,
                       userQuest.QuestId,
                       string.Empty,
                       0,
                       string.Empty
                    )
                );
            }

            IEnumerable<QuestTileGroupRequirement> tileGroupRequirements =
                GetQuestTileGroupRequirementByQuestId(questId);

            foreach (QuestTileGroupRequirement qsr in tileGroupRequirements)
            {
                // Met as soon as the user owns the tile group.
                if (GetUserTileGroup(qsr.TileGroupId) == null)
                {
                    return
                        false;
                }

                InvokeOnMainThread(() =>
                    IStatisticsService.LogTaskComplete(
                       StatisticsService.TaskType.land,
                       userQuest.QuestId,
                       string.Empty,
                       0,
                       string.Empty
                    )
                );
            }

            IEnumerable<QuestImoRequirement> imoRequirements =
                GetQuestImoRequirementByQuestId(questId);

            foreach (QuestImoRequirement qir in imoRequirements)
            {
                UserQuestImoRequirement q =
                    GetUserQuestImoRequirementByQuestImoRequirementId(qir.QuestImoRequirementId);

                // Unlike the other tracked kinds, a missing row counts as met and no row is
                // created. Only an existing incomplete row blocks.
                if (q != null && !q.Complete)
                {
                    return
                        false;
                }
            }

            IEnumerable<QuestEventRequirement> eventRequirements =
                GetQuestEventRequirementByQuestId(questId);

            // Event requirements use the same pattern: create a missing row and fail, or fail
            // while the row is incomplete.
            foreach (QuestEventRequirement qer in eventRequirements)
            {
                UserQuestEventRequirement q =
                    GetUserQuestEventRequirementByQuestEventRequirementId(qer.QuestEventRequirementId);

                if (q == null)
                {
                    AddUserQuestEventRequirement(qer);
                    return
                        false;
                }

                if (!q.Complete)
                {
                    return
                        false;
                }
            }

            IEnumerable<QuestCurrencyRequirement> moneyRequirements =
                GetQuestCurrencyRequirementByQuestId(questId);

            // Currency requirements create a missing tracking row and fail this call, then pass
            // only once the row is marked Complete.
            foreach (QuestCurrencyRequirement qmr in moneyRequirements)
            {
                UserQuestCurrencyRequirement q =
                    GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(qmr.QuestCurrencyRequirementId);

                if (q == null)
                {
                    AddUserQuestCurrencyRequirement(qmr);
                    return
                        false;
                }

                if (!q.Complete)
                {
                    return
                        false;
                }
            }

            // Passing true skips read requirements, so every other kind can be checked on its own.
            if (!excludeReadQuest)
            {
                IEnumerable<QuestReadRequirement> readRequirements =
                    GetQuestReadRequirementByQuestId(questId);

                foreach (QuestReadRequirement qmr in readRequirements)
                {
                    UserQuestReadRequirement q =
                        GetUserQuestReadRequirementByQuestReadRequirementId(qmr.QuestReadRequirementId);

                    if (q == null)
                    {
                        AddUserQuestReadRequirement(qmr);
                        return
                            false;
                    }

                    if (!q.Complete)
                    {
                        return
                            false;
                    }
                }
            }

            // Reached only when every kind passes. A started quest with no requirements of any
            // kind returns true.
            return true;
        }

        /// <summary>
        /// Does nothing unless the quest is started. It does not call CanFinishUserQuest itself,
        /// and the record must exist.
        /// </summary>
        public void FinishUserQuest(int questId)
        {
            UserQuest userQuest =
                GetUserQuest(questId);

            if (userQuest.State == QuestState.started.ToString())
            {
                TryRunInTransaction(() => { 
                    // Must run before the state changes, because ReadUserQuest acts only on
                    // started quests. It clears NewQuest and raises NewQuestRead.
                    ReadUserQuest(questId);
                    userQuest.State = QuestState.finished.ToString();
                    userQuest.Save();

                    // QuestSystem is resolved from the Mvx container at call time and told about
                    // the finish inside the same transaction.
                    Mvx.Resolve<QuestSystem>()
                        .OnQuestFinished(questId);
                });

                // Raised after the transaction block, outside the lambda passed to
                // TryRunInTransaction.
                RaiseUserQuestFinished(questId);
            }
        }
    }
}
