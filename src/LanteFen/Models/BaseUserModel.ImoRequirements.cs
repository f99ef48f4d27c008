/*
 * Gives the user model its quest-requirement, dialog and cutscene data. Static rows (move,
 * storage, tile-group and imo requirements, item rewards, dialogs, cutscenes, imo triggers) and
 * per-user progress rows are loaded into cached lists on first access, and lookups by id or
 * foreign key run over those lists. When a structure is moved, storage is upgraded or an imo
 * trigger is clicked, the matching user requirement rows are marked complete. Each started quest
 * they touch is then finished if it can be; if none finished, at most one quest is progressed. Map
 * cutscenes chain by MapCutsceneOrder: starting one adds its imo triggers, and finishing one
 * removes them and then starts the next order or raises MapCutsceneGroupFinished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;

using UnityEngine;

using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.Quest;

using LanteFen.Models.DB;

using Debug = UnityEngine.Debug;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        public IEnumerable<QuestMoveRequirement> GetQuestMoveRequirementByStructureId(int structureId)
        {
            // Where is deferred, so each enumeration of the result filters
            // QuestMoveRequirementList again by StructureId.
            return QuestMoveRequirementList.Where(x => x.StructureId == structureId);
        }
        
        #region User Quest Move Requirement
        
        /// <summary>
        /// On first access, the rows from GetUserQuestMoveRequirementList are wrapped in an
        /// ObservableCollection and cached. Every later Add and Remove goes to this one instance,
        /// so anything bound to it sees the changes.
        /// </summary>
        [Preload]
        public ObservableCollection<UserQuestMoveRequirement> UserQuestMoveRequirementList
        {
            get
            {
                if (_userQuestMoveRequirementList == null)
                {
                    var result = GetUserQuestMoveRequirementList();
                    _userQuestMoveRequirementList = new ObservableCollection<UserQuestMoveRequirement>(result);
                }

                return _userQuestMoveRequirementList;
            }
        }
        
        public UserQuestMoveRequirement GetUserQuestMoveRequirement(int userQuestMoveRequirementId)
        {
            // FirstOrDefault returns null when no row matches. Callers must null-check, unlike the
            // static lookups below, which use First and throw.
            return UserQuestMoveRequirementList.FirstOrDefault(x => x.UserQuestMoveRequirementId == userQuestMoveRequirementId);
        }
        
        public UserQuestMoveRequirement GetUserQuestMoveRequirementByQuestMoveRequirementId(int questMoveRequirementId)
        {
            return UserQuestMoveRequirementList.FirstOrDefault(x => x.QuestMoveRequirementId == questMoveRequirementId);
        }
        
        /// <summary>
        /// Calling this twice for the same requirement creates only one row: an existing user row
        /// is returned as is, and otherwise a new incomplete row is created and appended.
        /// </summary>
        public UserQuestMoveRequirement AddUserQuestMoveRequirement(QuestMoveRequirement questMoveRequirement)
        {
            var userQuestMoveRequirement = GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);
            if (userQuestMoveRequirement == null)
            {
                userQuestMoveRequirement = new UserQuestMoveRequirement()
                {
                    QuestMoveRequirementId = questMoveRequirement.QuestMoveRequirementId,
                    Complete = false
                };
                
                // The row is created through Create before it joins the collection, so the
                // in-memory list only ever holds rows that went through Create.
                userQuestMoveRequirement.Create();
                UserQuestMoveRequirementList.Add(userQuestMoveRequirement);
            }

            return userQuestMoveRequirement;
        }
        
        /// <summary>
        /// Does the same find-or-create step as AddUserQuestMoveRequirement for every move
        /// requirement of the quest; requirements that already have a user row are left as they
        /// are.
        /// </summary>
        public void AddUserQuestMoveRequirementByQuestId(int questId)
        {
            var questMoveRequirements = GetQuestMoveRequirementByQuestId(questId);
            foreach (var questMoveRequirement in questMoveRequirements)
            {
                var userQuestMoveRequirement = GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);
                if (userQuestMoveRequirement == null)
                {
                    userQuestMoveRequirement = new UserQuestMoveRequirement()
                    {
                        QuestMoveRequirementId = questMoveRequirement.QuestMoveRequirementId,
                        Complete = false
                    };
                    
                    userQuestMoveRequirement.Create();
                    UserQuestMoveRequirementList.Add(userQuestMoveRequirement);
                }
            }
        }
        
        public void RemoveUserQuestMoveRequirementByQuestId(int questId)
        {
            var questMoveRequirements = GetQuestMoveRequirementByQuestId(questId);
            foreach (var questMoveRequirement in questMoveRequirements)
            {
                // Looks up the user row for each of the quest's move requirements and removes it
                // from the cached collection.
                var userQuestMoveRequirement = GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);
                UserQuestMoveRequirementList.Remove(userQuestMoveRequirement);
            }
        }

        public void CheckUserQuestFinishedByMoveStructureId(int structureId)
        {
            // only run if tutorial has ended
            if (!IsTutorialEnded()) return;

            // This deferred query is enumerated three times below (mark, collect and progress),
            // and each pass filters by structureId again.
            var questMoveRequirements = GetQuestMoveRequirementByStructureId(structureId);
            foreach (var questMoveRequirement in questMoveRequirements)
            {
                var userQuestMoveRequirement = GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);                
                
                // Requirements with no user row yet are skipped when marking. The progress branch
                // below may create such a row, but it starts with Complete false.
                if (userQuestMoveRequirement != null)
                {
                    // The row is marked and saved whatever state its quest is in; the state check
                    // only happens when choosing quests to finish.
                    userQuestMoveRequirement.Complete = true;
                    userQuestMoveRequirement.Save();
                }
            }

            // progress quest
            {
                // Collects every started quest with a move requirement on this structure. A quest
                // with two such requirements is listed twice and checked twice.
                var userQuestIdList = new List<int>();
                foreach (var questMoveRequirement in questMoveRequirements)
                {
                    var userQuest = GetUserQuest(questMoveRequirement.QuestId);
                    if (userQuest != null && userQuest.State == QuestState.started.ToString())
                    {
                        userQuestIdList.Add(userQuest.QuestId);
                    }
                }

                var isCanFinished = false; 
                foreach (var userQuestId in userQuestIdList)
                {
                    // Finishing is tried for each listed quest, so one move can finish several
                    // quests.
                    if (CanFinishUserQuest(userQuestId))
                    {
                        FinishUserQuest(userQuestId);
                        isCanFinished = true;
                    }
                }
                
                // Progress is only attempted when no quest finished in this call.
                if (isCanFinished == false)
                {
                    foreach (var questMoveRequirement in questMoveRequirements)
                    {
                        if (CanProgressUserQuest(questMoveRequirement.QuestId))
                        {
                            var userQuestMoveRequirement = GetUserQuestMoveRequirementByQuestMoveRequirementId(questMoveRequirement.QuestMoveRequirementId);
                            if (userQuestMoveRequirement == null)
                            {
                                // A row created here has Complete false, so the check just below
                                // does not progress its quest in this call.
                                userQuestMoveRequirement = AddUserQuestMoveRequirement(questMoveRequirement);
                            }
                            if (userQuestMoveRequirement.Complete == true)
                            {
                                ProgressUserQuest(questMoveRequirement.QuestId);
                                // The break means at most one quest is progressed per move, namely
                                // the first in list order whose row is complete.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a storage upgrade: every started quest whose required StorageCount has been
        /// reached is a candidate for finishing.
        /// </summary>
        public void CheckUserQuestFinishedByUpgradeStorage()
        {
            // only run if tutorial has ended
            if (!IsTutorialEnded()) return;

            var isCanFinished = false;

            var userQuestList = new List<int>();
            foreach (var questStorageRequirement in QuestStorageRequirementList)
            {
                var userQuest = GetUserQuest(questStorageRequirement.QuestId);
                // For example, with UserData.StorageCount 3, a requirement of 3 qualifies and a
                // requirement of 4 does not.
                if (userQuest != null
                    && userQuest.State == QuestState.started.ToString()
                    && UserData.StorageCount >= questStorageRequirement.StorageCount)
                {
                    userQuestList.Add(userQuest.QuestId);
                }
            }

            foreach (var userQuestId in userQuestList)
            {
                if (CanFinishUserQuest(userQuestId))
                {
                    FinishUserQuest(userQuestId);
                    isCanFinished = true;
                }
            }

            // The progress pass does not re-check StorageCount or quest state; it relies on
            // CanProgressUserQuest to reject quests that don't apply.
            if (isCanFinished == false)
            {
                // progress quest
                foreach (var questStorageRequirement in QuestStorageRequirementList)
                {
                    if (CanProgressUserQuest(questStorageRequirement.QuestId))
                    {
                        // Only the first quest CanProgressUserQuest accepts is progressed, then
                        // the loop stops.
                        ProgressUserQuest(questStorageRequirement.QuestId);
                        break;
                    }
                }
            }
        }

        #endregion
        
        #region Quest Tile Requirement
        
        /// <summary>
        /// Static rows are cached as returned by GetQuestTileGroupRequirementList, with no
        /// observable wrapper, since nothing here adds to or removes from them.
        /// </summary>
        [Preload]
        public IEnumerable<QuestTileGroupRequirement> QuestTileGroupRequirementList
        {
            get
            {
                if (_questTileGroupRequirementList == null)
                {
                    _questTileGroupRequirementList = GetQuestTileGroupRequirementList();
                }

                return _questTileGroupRequirementList;
            }
        }

        public QuestTileGroupRequirement GetQuestTileGroupRequirement(int questTileGroupRequirementId)
        {
            // First throws InvalidOperationException when no row has this id, so callers must pass
            // an existing id. The same holds for the other single-row static lookups in this file.
            return QuestTileGroupRequirementList.First(x => x.QuestTileGroupRequirementId == questTileGroupRequirementId);
        }

        public IEnumerable<QuestTileGroupRequirement> GetQuestTileGroupRequirementByQuestId(int questId)
        {
            return QuestTileGroupRequirementList.Where(x => x.QuestId == questId);
        }

        public IEnumerable<QuestTileGroupRequirement> GetQuestTileGroupRequirementByTileGroupId(int tileGroupId)
        {
            return QuestTileGroupRequirementList.Where(x => x.TileGroupId == tileGroupId);
        }

        #endregion
        
        #region Quest Imo Requirement
        
        [Preload]
        public IEnumerable<QuestImoRequirement> QuestImoRequirementList
        {
            get
            {
                if (_questImoRequirementList == null)
                {
                    _questImoRequirementList = GetQuestImoRequirementList();
                }

                return _questImoRequirementList;
            }
        }

        public QuestImoRequirement GetQuestImoRequirement(int questImoRequirementId)
        {
            return QuestImoRequirementList.First(x => x.QuestImoRequirementId == questImoRequirementId);
        }

        public IEnumerable<QuestImoRequirement> GetQuestImoRequirementByQuestId(int questId)
        {
            return QuestImoRequirementList.Where(x => x.QuestId == questId);
        }
        
        public IEnumerable<QuestImoRequirement> GetQuestImoRequirementByImoTriggerId(int imoTriggerId)
        {
            return QuestImoRequirementList.Where(x => x.ImoTriggerId == imoTriggerId);
        }
        
        #endregion
        
        #region User Quest Imo Requirement
        
        /// <summary>
        /// Built and cached lazily in the same way as UserQuestMoveRequirementList; the add and
        /// remove methods below change this instance.
        /// </summary>
        [Preload]
        public ObservableCollection<UserQuestImoRequirement> UserQuestImoRequirementList
        {
            get
            {
                if (_userQuestImoRequirementList == null)
                {
                    var result = GetUserQuestImoRequirementList();
                    _userQuestImoRequirementList = new ObservableCollection<UserQuestImoRequirement>(result);
                }
                return _userQuestImoRequirementList;
            }
        }
        
        public UserQuestImoRequirement GetUserQuestImoRequirement(int userQuestImoRequirementId)
        {
            return UserQuestImoRequirementList.FirstOrDefault(x => x.UserQuestImoRequirementId == userQuestImoRequirementId);
        }
        
        public UserQuestImoRequirement GetUserQuestImoRequirementByQuestImoRequirementId(int questImoRequirementId)
        {
            return UserQuestImoRequirementList.FirstOrDefault(x => x.QuestImoRequirementId == questImoRequirementId);
        }

        /// <summary>
        /// Find-or-create for each imo requirement of the quest, so repeated calls add no duplicate
        /// user rows.
        /// </summary>
        public void AddUserQuestImoRequirementByQuestId(int questId)
        {
            var questImoRequirements = GetQuestImoRequirementByQuestId(questId);
            foreach (var questImoRequirement in questImoRequirements)
            {
                var userQuestImoRequirement = GetUserQuestImoRequirementByQuestImoRequirementId(questImoRequirement.QuestImoRequirementId);
                if (userQuestImoRequirement == null)
                {
                    userQuestImoRequirement = new UserQuestImoRequirement()
                    {
                        QuestImoRequirementId = questImoRequirement.QuestImoRequirementId,
                        Complete = false
                    };
                    
                    userQuestImoRequirement.Create();
                    UserQuestImoRequirementList.Add(userQuestImoRequirement);
                }
            }
        }
        
        public void RemoveUserQuestImoRequirementByQuestId(int questId)
        {
            var questImoRequirements = GetQuestImoRequirementByQuestId(questId);
            foreach (var questImoRequirement in questImoRequirements)
            {
                var userQuestImoRequirement = GetUserQuestImoRequirementByQuestImoRequirementId(questImoRequirement.QuestImoRequirementId);
                // Only requirements that have a user row are removed from the collection.
                if (userQuestImoRequirement != null)
                {
                    UserQuestImoRequirementList.Remove(userQuestImoRequirement);
                }
            }
        }
        
        /// <summary>
        /// Handles a click on an imo trigger. It marks the incomplete user rows of every
        /// requirement tied to that trigger, then finishes or progresses the affected quests in the
        /// same way as the move handler, with extra per-trigger completion rules.
        /// </summary>
        public void UpdateUserQuestImoRequirement(int imoTriggerId)
        {
            var questImoRequirements = GetQuestImoRequirementByImoTriggerId(imoTriggerId);
            var isUpdated = false;
            
            foreach (var questImoRequirement in questImoRequirements)
            {
                var userQuestImoRequirement =
                    GetUserQuestImoRequirementByQuestImoRequirementId(
                        questImoRequirement.QuestImoRequirementId);
                
                // Rows that are already complete are skipped, so clicking the same trigger again
                // changes nothing and does not set isUpdated.
                if (userQuestImoRequirement != null && !userQuestImoRequirement.Complete)
                {
                    var userQuest = GetUserQuest(questImoRequirement.QuestId);
                    // For a quest flagged NewQuest, nothing is marked. NewQuestImoTriggered is
                    // raised with its id and the loop stops, so the remaining requirements for
                    // this trigger are untouched in this call.
                    if (userQuest.NewQuest == false)
                    {
                        userQuestImoRequirement.Complete = true;
                        userQuestImoRequirement.Save();
                        isUpdated = true;
                        
                        // Once a requirement is met, a trigger with DisappearOnClick is removed at
                        // once.
                        var imoTrigger = GetImoTrigger(questImoRequirement.ImoTriggerId);
                        if (imoTrigger.DisappearOnClick)
                        {
                            RemoveImoTrigger(imoTrigger);
                        }
                    }
                    else
                    {
                        this.RaiseEvent(NewQuestImoTriggered, new NewQuestImoTriggeredEventArgs() { QuestId = userQuest.QuestId });
                        break;
                    }
                }
            }

            // The finish and progress steps run only if at least one row was newly marked complete
            // in this call.
            if (isUpdated)
            {
                var userQuestIdList = new List<int>();
                foreach (var questImoRequirement in questImoRequirements)
                {
                    var userQuest = GetUserQuest(questImoRequirement.QuestId);
                    // As in the move handler, only started quests are candidates, and a quest with
                    // several requirements on this trigger appears more than once.
                    if (userQuest != null && userQuest.State == QuestState.started.ToString())
                    {
                        userQuestIdList.Add(userQuest.QuestId);
                    }
                }

                var isCanFinished = false;
                foreach (var userQuestId in userQuestIdList)
                {
                    if (CanFinishUserQuest(userQuestId))
                    {
                        FinishUserQuest(userQuestId);
                        isCanFinished = true;
                    }
                }

                if (isCanFinished == false)
                {
                    foreach (var questImoRequirement in questImoRequirements)
                    {
                        // Only visible requirements with a positive Quantity can drive progress;
                        // the rest are ignored here even when complete.
                        if (questImoRequirement.Quantity > 0 && questImoRequirement.Visible)
                        {
                            var imoTrigger = GetImoTrigger(questImoRequirement.ImoTriggerId);
                            var imoTriggerComplete = false;

                            // Structure triggers need a count. For example, with Quantity 3 and
                            // only two completed rows on that structure in the quest, 2 >= 3 is
                            // false and the requirement is skipped.
                            if (imoTrigger.StructureId > 0)
                            {
                                // if structure trigger, check only for quantity of same structure
                                imoTriggerComplete = GetQuestImoRequirementCompleteCountForStructure(questImoRequirement.QuestId,imoTrigger.StructureId) >= questImoRequirement.Quantity;
                            }
                            else if (imoTrigger.CharacterId > 0)
                            {
                                // if character trigger, just check if character has been clicked
                                var userQuestImoRequirement = GetUserQuestImoRequirementByQuestImoRequirementId(questImoRequirement.QuestImoRequirementId);
                                // A character trigger counts as done as soon as its own user row
                                // is complete; Quantity is not compared.
                                imoTriggerComplete = userQuestImoRequirement != null && userQuestImoRequirement.Complete;
                            }

                            // A trigger with neither a positive StructureId nor a positive
                            // CharacterId keeps imoTriggerComplete false, so it never drives
                            // progress.
                            if (!imoTriggerComplete)
                            {
                                continue;
                            }
                            
                            if (CanProgressUserQuest(questImoRequirement.QuestId))
                            {
                                ProgressUserQuest(questImoRequirement.QuestId);
                                // At most one quest is progressed per click.
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Get User Quest Imo Requirement complete count, for structures triggers
        /// </summary>
        /// <returns>The quest imo requirement complete count for structure.</returns>
        /// <param name="questId">Quest identifier.</param>
        /// <param name="structureId">Structure identifier.</param>
        public int GetQuestImoRequirementCompleteCountForStructure(int questId, int structureId)
        {
            // Walks every imo requirement of the quest, keeps those whose trigger targets
            // structureId, and counts the ones whose user row exists and is complete.
            var result = GetQuestImoRequirementByQuestId(questId);
            var count = 0;

            foreach (var customerQuestImoRequirement in result)
            {
                // GetImoTrigger uses First, so a requirement that names a trigger id missing from
                // ImoTriggerList makes this method throw.
                var imoTrigger = GetImoTrigger(customerQuestImoRequirement.ImoTriggerId);
                if (imoTrigger.StructureId == structureId)
                {
                    var userQuestImoRequirement = GetUserQuestImoRequirementByQuestImoRequirementId(customerQuestImoRequirement.QuestImoRequirementId);
                    if (userQuestImoRequirement != null && userQuestImoRequirement.Complete == true)
                    {
                        count++;
                    }
                }
            }
            
            return count;
        }
        
        public bool IsImoTriggerDisappearQuestFinished(int imoTriggerId)
        {
            // Returns true only when the trigger's DisappearQuestId quest has a user quest in the
            // finished state. A missing user quest gives false, and an unknown trigger id throws.
            var imoTrigger = GetImoTrigger(imoTriggerId);
            var userQuest = GetUserQuest(imoTrigger.DisappearQuestId);
            if (userQuest != null && userQuest.State == QuestState.finished.ToString())
            {
                return true;
            }
            
            return false;
        }

        #endregion
        
        #region Quest Item Reward
        
        [Preload]
        public IEnumerable<QuestItemReward> QuestItemRewardList
        {
            get
            {
                if (_questItemRewardList == null)
                {
                    _questItemRewardList = GetQuestItemRewardList();
                }
                return _questItemRewardList;
            }
        }

        public QuestItemReward GetQuestItemReward(int questItemRewardId)
        {
            return QuestItemRewardList.First(x => x.QuestItemRewardId == questItemRewardId);
        }
        
        /// <summary>
        /// Returns the first reward for the item, whatever its quest, and throws if no reward has
        /// that item.
        /// </summary>
        public QuestItemReward GetQuestItemRewardByItemId(int itemId)
        {
            return QuestItemRewardList.First(x => x.ItemId == (itemId));
        }

        public IEnumerable<QuestItemReward> GetQuestItemRewardByQuestId(int questId)
        {
            return QuestItemRewardList.Where(x => x.QuestId == questId);
        }

        #endregion
        
        #region Dialog Group
        
        [Preload]
        public IEnumerable<DialogGroup> DialogGroupList
        {
            get
            {
                if (_dialogGroupList == null)
                {
                    _dialogGroupList = GetDialogGroupList();
                }
                
                return _dialogGroupList;
            }
        }

        public DialogGroup GetDialogGroup(int dialogGroupId)
        {
            return DialogGroupList.First(x => x.DialogGroupId == dialogGroupId);
        }

        #endregion
        
        #region Dialog
        
        [Preload]
        public IEnumerable<Dialog> DialogList
        {
            get
            {
                if (_dialogList == null)
                {
                    _dialogList = GetDialogList();
                }
                
                return _dialogList;
            }
        }

        public Dialog GetDialog(int dialogId)
        {
            return DialogList.First(x => x.DialogId == dialogId);
        }

        public IEnumerable<Dialog> GetDialogByDialogGroupId(int dialogGroupId)
        {
            // Sorted by DialogOrder ascending. OrderBy is stable, so rows with equal order keep
            // their source order.
            return DialogList.Where(x => x.DialogGroupId == dialogGroupId).OrderBy(x => x.DialogOrder);
        }

        public string GetCustomFormattedText(string text)
        {
            // replacing special highlighting characters with their UI highlight color format TEXT
            // e.g., change, "<<HIGHLIGHTED TEXT>>" to "[COLOR]HIGHLIGHTED TEXT[-]"
            return text.Replace("<<", "["+ CustomFormat.HighlightColor +"]").Replace(">>", "[-]");
        }

        #endregion

        #region Map Cutscene
        
        [Preload]
        public IEnumerable<MapCutscene> MapCutsceneList
        {
            get
            {
                if (_mapCutsceneList == null)
                {
                    _mapCutsceneList = GetMapCutsceneList();
                }
                
                return _mapCutsceneList;
            }
        }

        public MapCutscene GetMapCutscene(int mapCutsceneId)
        {
            return MapCutsceneList.First(x => x.MapCutsceneId == mapCutsceneId);
        }
        
        public MapCutscene GetMapCutscene(string mapCutsceneName)
        {
            // Uses plain string equality on the name and throws if no cutscene has it.
            return MapCutsceneList.First(x => x.MapCutsceneName == mapCutsceneName);
        }
        
        public IEnumerable<MapCutscene> GetMapCutsceneByDialogGroupId(int dialogGroupId)
        {
            return MapCutsceneList.Where(x => x.DialogGroupId == dialogGroupId);
        }

        public void StartMapCutsceneByDialogGroupId(int dialogGroupId)
        {
			Debug.LogError("start Map Cutscene");
            var mapCutsceneList = GetMapCutsceneByDialogGroupId(dialogGroupId);
            // Count() enumerates the whole filtered set. If a group has cutscenes but none with
            // order 1, the First call below throws.
            if(mapCutsceneList.Count() > 0)
            {
                StartMapCutscene(mapCutsceneList.First(x => x.MapCutsceneOrder == 1).MapCutsceneName);
            }
        }

        public void StartMapCutscene(string mapCutsceneName)
        {
            Debug.LogError("Starting map cut scene:" + mapCutsceneName);
            
            // Setting the flag and adding the name's imo triggers both happen inside a single
            // TryRunInTransaction call.
            TryRunInTransaction(() => {

                UserData.IsMapCutsceneStarted = true;    
                
                // add quest to be triggered by previous hand clicked                
                AddImoTriggerByMapCutsceneName(mapCutsceneName);
            
            });
        }

        public void FinishMapCutscene(string mapCutsceneName)
        {
            Debug.LogError("Finish Map Cutscene:" + mapCutsceneName);
            
            // Removing this cutscene's triggers and moving on to the next step are grouped in one
            // TryRunInTransaction call. When another cutscene follows, StartMapCutscene opens its
            // own TryRunInTransaction inside this one.
            TryRunInTransaction(() => {
            
                // to get the next arrow by the next clicked quest, should avoid that some structs trigger the structure                
                RemoveImoTriggerByMapCutsceneName(mapCutsceneName);
                
                var mapCutscene = GetMapCutscene(mapCutsceneName);
                var mapCutsceneList = GetMapCutsceneByDialogGroupId(mapCutscene.DialogGroupId);
                // This relies on orders numbered 1..n with no gaps. For a group with orders 1, 2
                // and 3, finishing 1 gives 1 < 3 and starts 2, while finishing 3 gives 3 < 3,
                // which is false, so the group ends.
                if (mapCutscene.MapCutsceneOrder < mapCutsceneList.Count())
                {
                    StartMapCutscene(mapCutsceneList.First(x => x.MapCutsceneOrder == mapCutscene.MapCutsceneOrder + 1).MapCutsceneName);
                }
                else
                {
                    // Once the last cutscene of the group finishes, the started flag is cleared
                    // and MapCutsceneGroupFinished is raised with the group id.
                    UserData.IsMapCutsceneStarted = false;
                    this.RaiseEvent(MapCutsceneGroupFinished, new MapCutsceneGroupFinishedEventArgs() { DialogGroupId = mapCutscene.DialogGroupId });    
                }
            });                            
        }
        
        #endregion
        
        #region Imo Trigger

        /// <summary>
        /// Cached on first access like the other static lists. GetImoTrigger and the filters below
        /// all read from this cached sequence.
        /// </summary>
        [Preload]
        public IEnumerable<ImoTrigger> ImoTriggerList
        {
            get
            {
                if (_imoTriggerList == null)
                {
                    _imoTriggerList = GetImoTriggerList();
                }
                
                return _imoTriggerList;
            }
        }

        public ImoTrigger GetImoTrigger(int imoTriggerId)
        {
            return ImoTriggerList.First(x => x.ImoTriggerId == imoTriggerId);
        }

        public IEnumerable<ImoTrigger> GetImoTriggerByAppearQuestId(int appearQuestId)
        {
            return ImoTriggerList.Where(x => x.AppearQuestId == appearQuestId);
        }
        
        public IEnumerable<ImoTrigger> GetImoTriggerByDisappearQuestId(int disappearQuestId)
        {
            return ImoTriggerList.Where(x => x.DisappearQuestId == disappearQuestId);
        }
        
        public IEnumerable<ImoTrigger> GetImoTriggerByAppearTileGroupId(int appearTileGroupId)
        {
            return ImoTriggerList.Where(x => x.AppearTileGroupId == appearTileGroupId);
        }

        public IEnumerable<ImoTrigger> GetImoTriggerByAppearMapCutsceneName(string appearMapCutsceneName)
        {
            // string.Equals does an ordinal, case-sensitive comparison against each trigger's
            // AppearMapCutsceneName.
            return ImoTriggerList.Where(x => x.AppearMapCutsceneName.Equals(appearMapCutsceneName));
        }

        public IEnumerable<ImoTrigger> GetImoTriggerByDisappearMapCutsceneName(string disappearMapCutsceneName)
        {
            // Same ordinal match, on DisappearMapCutsceneName, for finding the triggers to remove
            // when a cutscene finishes.
            return ImoTriggerList.Where(x => x.DisappearMapCutsceneName.Equals(disappearMapCutsceneName));
        }

        #endregion
    }
}
