/*
 * Manages quest requirements of six kinds: read, currency, item, event, storage and move. Each
 * kind has a list of static definitions, loaded once into a field and then served from it. Read,
 * currency, item and event requirements also have per-user progress records, held in
 * ObservableCollections that are filled on first access. The AddUser...ByQuestId methods create
 * these records for a quest, and the check and update methods skip any requirement that has no
 * record, so the add step must come first. After a check or update marks a record complete, it
 * calls CanFinishUserQuest and FinishUserQuest, and some paths also call CanProgressUserQuest and
 * ProgressUserQuest.
 */
namespace LanteFen.Models
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Cirrious.MvvmCross.ViewModels;
    using Cirrious.MvvmCross.Plugins.Messenger;

    using EvdaFen;
    using EvdaFen.Quest;
    using EvdaFen.Data;
    using EvdaFen.IO;

    using LanteFen.Models.DB;

    #endregion

    /// <summary>
    /// All user model that handle user configuration will inherit from BaseUserModel.
    /// BaseUserModel give them a commonly use method to get/set some user configuration like
    /// item, clothing, house plan, user house etc.
    /// It also contains all public api like store items. Which something common outfit creator need
    /// to use. They can call the method inside BaseUserModel. This will saves the need of deriving
    /// from UserModel.
    /// </summary>
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// For each read requirement of the quest, a record with Complete false is made only when
        /// the user has none for that requirement id, so calling this twice for one quest adds no
        /// duplicates. Both Create and the Add into UserQuestReadRequirementList are needed: the
        /// lookups search that collection, so a record missing from it reads as null and
        /// CheckUserQuestFinishedByQuestReadRequirement skips it.
        /// </summary>
        public void AddUserQuestReadRequirementByQuestId(int questId)
        {
            IEnumerable<QuestReadRequirement> questReadRequirementList = GetQuestReadRequirementByQuestId(questId);

            foreach (QuestReadRequirement questReadRequirement in questReadRequirementList)
            {
                UserQuestReadRequirement userQuestReadRequirement =
                    GetUserQuestReadRequirementByQuestReadRequirementId(questReadRequirement.QuestReadRequirementId);
                if (userQuestReadRequirement == null)
                {
                    userQuestReadRequirement = new UserQuestReadRequirement
                    {
                        QuestReadRequirementId = questReadRequirement.QuestReadRequirementId,
                        Complete = false
                    };
                    userQuestReadRequirement.Create();
                    UserQuestReadRequirementList.Add(userQuestReadRequirement);
                }
            }
        }

        /// <summary>
        /// Removes each of the quest's user read records from the in-memory collection; no Save or
        /// other call is made on the records here. When the user has no record, the lookup returns
        /// null and Remove finds nothing to take out.
        /// </summary>
        public void RemoveUserQuestReadRequirementByQuestId(int questId)
        {
            IEnumerable<QuestReadRequirement> questReadRequirementList = GetQuestReadRequirementByQuestId(questId);

            foreach (QuestReadRequirement questReadRequirement in questReadRequirementList)
            {
                UserQuestReadRequirement userQuestReadRequirement =
                    GetUserQuestReadRequirementByQuestReadRequirementId(questReadRequirement.QuestReadRequirementId);
                UserQuestReadRequirementList.Remove(userQuestReadRequirement);
            }
        }

        /// <summary>
        /// Marks the user's record for this read requirement complete at most once. The finish
        /// check after it runs whether or not anything changed, so a repeated call can still finish
        /// the quest. Unlike the currency and item paths, this path never calls ProgressUserQuest.
        /// </summary>
        public void CheckUserQuestFinishedByQuestReadRequirement(int questReadRequirementId)
        {
            QuestReadRequirement questReadRequirement = GetQuestReadRequirement(questReadRequirementId);
            UserQuestReadRequirement userQuestReadRequirement =
                GetUserQuestReadRequirementByQuestReadRequirementId(
                    questReadRequirement.QuestReadRequirementId);

            // A null record, meaning the requirement was never added for this user, skips straight
            // to the finish check. An already complete record skips the save and the event, so
            // UserQuestReadRequirementCompleted is raised once per record.
            if (userQuestReadRequirement != null && !userQuestReadRequirement.Complete)
            {
                // The flag change, the Save and the completion event run together in the lambda
                // given to TryRunInTransaction, and the event is raised after the Save.
                TryRunInTransaction(() =>
                {
                    userQuestReadRequirement.Complete = true;
                    userQuestReadRequirement.Save();
                    RaiseEvent(UserQuestReadRequirementCompleted,
                        new UserQuestReadRequirementCompletedEventArgs
                        {
                            QuestReadRequirementId = questReadRequirementId
                        });
                });
            }

            // Takes the quest id from the static definition, not the user record, so the finish
            // check still works when the user record was null.
            if (CanFinishUserQuest(questReadRequirement.QuestId))
            {
                FinishUserQuest(questReadRequirement.QuestId);
            }
        }
        #region QuestCurrencyRequirement

        /// <summary>
        /// Cached static currency definitions; stays null until the property is first read.
        /// </summary>
        private IEnumerable<QuestCurrencyRequirement> _questCurrencyRequirementList;

        [Preload]
        public IEnumerable<QuestCurrencyRequirement> QuestCurrencyRequirementList
        {
            // The null-coalescing assignment calls GetQuestCurrencyRequirementList once and
            // returns the same reference on every later read.
            get { return _questCurrencyRequirementList ?? (_questCurrencyRequirementList = GetQuestCurrencyRequirementList()); }
        }

        public QuestCurrencyRequirement GetQuestCurrencyRequirement(int questCurrencyRequirementId)
        {
            // First throws InvalidOperationException when no definition has this id, so callers
            // must pass an existing id. The user-side lookups use FirstOrDefault and return null
            // instead.
            return QuestCurrencyRequirementList.First(x => x.QuestCurrencyRequirementId == questCurrencyRequirementId);
        }

        public IEnumerable<QuestCurrencyRequirement> GetQuestCurrencyRequirementByQuestId(int questId)
        {
            // Where is deferred, so the filter runs over the cached list each time the result is
            // enumerated.
            return QuestCurrencyRequirementList.Where(x => x.QuestId == questId);
        }

        #endregion QuestCurrencyRequirement

        #region UserQuestCurrencyRequirement

        /// <summary>
        /// The user's currency records. They are held in an ObservableCollection, so each Add and
        /// Remove raises a change notification.
        /// </summary>
        private ObservableCollection<UserQuestCurrencyRequirement> _userQuestCurrencyRequirementList;

        [Preload]
        public ObservableCollection<UserQuestCurrencyRequirement> UserQuestCurrencyRequirementList
        {
            get
            {
                // On first access, the records from GetUserQuestCurrencyRequirementList are copied
                // into a new ObservableCollection. All later Add and Remove calls in this class
                // act on that collection.
                if (_userQuestCurrencyRequirementList == null)
                {
                    IEnumerable<UserQuestCurrencyRequirement> userQuestCurrencyRequirementList =
                        GetUserQuestCurrencyRequirementList();
                    _userQuestCurrencyRequirementList =
                        new ObservableCollection<UserQuestCurrencyRequirement>(userQuestCurrencyRequirementList);
                }
                return _userQuestCurrencyRequirementList;
            }
        }

        /// <summary>
        /// Returns null when the user has no record with this id.
        /// </summary>
        public UserQuestCurrencyRequirement GetUserQuestCurrencyRequirement(int userQuestCurrencyRequirementId)
        {
            return
                UserQuestCurrencyRequirementList.FirstOrDefault(x => x.UserQuestCurrencyRequirementId == userQuestCurrencyRequirementId);
        }

        /// <summary>
        /// Every add path in this class checks this lookup before creating a record, which keeps
        /// one record per definition id. Returns null when the user has none.
        /// </summary>
        public UserQuestCurrencyRequirement GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(
            int questCurrencyRequirementId)
        {
            return
                UserQuestCurrencyRequirementList.FirstOrDefault(
                    x => x.QuestCurrencyRequirementId == questCurrencyRequirementId);
        }

        /// <summary>
        /// Returns the existing record for the definition, or creates one with Complete false and
        /// adds it to the collection. Unlike the ByQuestId variant, it hands back the record so the
        /// caller can use it at once.
        /// </summary>
        public UserQuestCurrencyRequirement AddUserQuestCurrencyRequirement(QuestCurrencyRequirement questCurrencyRequirement)
        {
            UserQuestCurrencyRequirement userQuestCurrencyRequirement =
                GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(
                    questCurrencyRequirement.QuestCurrencyRequirementId);
            if (userQuestCurrencyRequirement == null)
            {
                userQuestCurrencyRequirement = new UserQuestCurrencyRequirement
                {
                    QuestCurrencyRequirementId = questCurrencyRequirement.QuestCurrencyRequirementId,
                    Complete = false
                };
                userQuestCurrencyRequirement.Create();
                UserQuestCurrencyRequirementList.Add(userQuestCurrencyRequirement);
            }
            return userQuestCurrencyRequirement;
        }

        /// <summary>
        /// Bulk form of AddUserQuestCurrencyRequirement for every currency definition of the quest.
        /// Requirements that already have a record are left unchanged.
        /// </summary>
        public void AddUserQuestCurrencyRequirementByQuestId(int questId)
        {
            IEnumerable<QuestCurrencyRequirement> questCurrencyRequirementList =
                GetQuestCurrencyRequirementByQuestId(questId);

            foreach (QuestCurrencyRequirement questCurrencyRequirement in questCurrencyRequirementList)
            {
                UserQuestCurrencyRequirement userQuestCurrencyRequirement =
                    GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(
                        questCurrencyRequirement.QuestCurrencyRequirementId);
                if (userQuestCurrencyRequirement == null)
                {
                    userQuestCurrencyRequirement = new UserQuestCurrencyRequirement
                    {
                        QuestCurrencyRequirementId = questCurrencyRequirement.QuestCurrencyRequirementId,
                        Complete = false
                    };
                    userQuestCurrencyRequirement.Create();
                    UserQuestCurrencyRequirementList.Add(userQuestCurrencyRequirement);
                }
            }
        }

        /// <summary>
        /// Removes the quest's user currency records from the in-memory collection only. A
        /// requirement without a record gives null, and Remove finds nothing for it.
        /// </summary>
        public void RemoveUserQuestCurrencyRequirementByQuestId(int questId)
        {
            IEnumerable<QuestCurrencyRequirement> questCurrencyRequirementList =
                GetQuestCurrencyRequirementByQuestId(questId);

            foreach (QuestCurrencyRequirement questCurrencyRequirement in questCurrencyRequirementList)
            {
                UserQuestCurrencyRequirement userQuestCurrencyRequirement =
                    GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(
                        questCurrencyRequirement.QuestCurrencyRequirementId);
                UserQuestCurrencyRequirementList.Remove(userQuestCurrencyRequirement);
            }
        }

        /// <summary>
        /// Pays a currency requirement and then checks the quest. Example: with RequireCoin 100 and
        /// RequireGem 0, the lambda calls SpendCoin(100, "Quest") and SpendGem(0, "Quest"), sets
        /// Complete and saves. Whether the balance is enough is left to SpendCoin and SpendGem. The
        /// quest checks afterwards run even when nothing was paid.
        /// </summary>
        public void CheckUserQuestFinishedByQuestCurrencyRequirement(int questCurrencyRequirementId)
        {
            QuestCurrencyRequirement questCurrencyRequirement = GetQuestCurrencyRequirement(questCurrencyRequirementId);
            UserQuestCurrencyRequirement userQuestCurrencyRequirement =
                GetUserQuestCurrencyRequirementByQuestCurrencyRequirementId(
                    questCurrencyRequirement.QuestCurrencyRequirementId);

            // This guard keeps payment to once per record: an already complete record skips the
            // whole transaction, so calling again does not charge twice.
            if (userQuestCurrencyRequirement != null && !userQuestCurrencyRequirement.Complete)
            {
                // Spending comes before the flag is set, and both run inside one
                // TryRunInTransaction lambda together with the Save and the completion event.
                TryRunInTransaction(() =>
                {
                    // 先減去玩家的 Coin Gem
                    SpendCoin(questCurrencyRequirement.RequireCoin, "Quest");
                    SpendGem(questCurrencyRequirement.RequireGem, "Quest");

                    // 標記為已完成
                    userQuestCurrencyRequirement.Complete = true;
                    userQuestCurrencyRequirement.Save();
                    RaiseEvent(UserQuestCurrencyRequirementCompleted,
                        new UserQuestCurrencyRequirementCompletedEventArgs
                        {
                            QuestCurrencyRequirementId = questCurrencyRequirementId
                        });
                });
            }

            // check weather user quest finish
            if (CanFinishUserQuest(questCurrencyRequirement.QuestId))
            {
                // Finishing is tried first. ProgressUserQuest below runs only when the quest
                // cannot finish, so each call does one of the two or neither.
                FinishUserQuest(questCurrencyRequirement.QuestId);
            }else if (CanProgressUserQuest(questCurrencyRequirement.QuestId)) {
                ProgressUserQuest(questCurrencyRequirement.QuestId);
            }
        }
        #endregion UserQuestCurrencyRequirement

        #region QuestItemRequirement
        /// <summary>
        /// Cached static item definitions, loaded on first read of QuestItemRequirementList.
        /// </summary>
        private IEnumerable<QuestItemRequirement> _questItemRequirementList;

        [Preload]
        public IEnumerable<QuestItemRequirement> QuestItemRequirementList
        {
            // Loads the list once with GetQuestItemRequirementList, then returns the cached
            // reference.
            get { return _questItemRequirementList ?? (_questItemRequirementList = GetQuestItemRequirementList()); }
        }

        public QuestItemRequirement GetQuestItemRequirement(int questItemRequirementId)
        {
            // Throws through First when the id matches no definition.
            // UpdateUserQuestItemRequirement depends on this lookup.
            return QuestItemRequirementList.First(x => x.QuestItemRequirementId == questItemRequirementId);
        }

        public IEnumerable<QuestItemRequirement> GetQuestItemRequirementByQuestId(int questId)
        {
            return QuestItemRequirementList.Where(x => x.QuestId == questId);
        }

        /// <summary>
        /// Several definitions, possibly from different quests, can name the same item; all of them
        /// are returned.
        /// </summary>
        public IEnumerable<QuestItemRequirement> GetQuestItemRequirementByItemId(int itemId)
        {
            return QuestItemRequirementList.Where(x => x.ItemId == itemId);
        }
        #endregion QuestItemRequirement

        #region UserQuestItemRequirement

        /// <summary>
        /// The user's item records. Quantity counts how many items have been handed in so far
        /// toward the definition's Quantity.
        /// </summary>
        private ObservableCollection<UserQuestItemRequirement> _userQuestItemRequirementList;

        [Preload]
        public ObservableCollection<UserQuestItemRequirement> UserQuestItemRequirementList
        {
            get
            {
                if (_userQuestItemRequirementList == null)
                {
                    IEnumerable<UserQuestItemRequirement> userQuestItemRequirementList =
                        GetUserQuestItemRequirementList();
                    _userQuestItemRequirementList =
                        new ObservableCollection<UserQuestItemRequirement>(userQuestItemRequirementList);
                }
                return _userQuestItemRequirementList;
            }
        }

        public UserQuestItemRequirement GetUserQuestItemRequirement(int userQuestItemRequirementId)
        {
            return
                UserQuestItemRequirementList.FirstOrDefault(x => x.UserQuestItemRequirementId == userQuestItemRequirementId);
        }

        public UserQuestItemRequirement GetUserQuestItemRequirementByQuestItemRequirementId(
            int questItemRequirementId)
        {
            return
                UserQuestItemRequirementList.FirstOrDefault(
                    x => x.QuestItemRequirementId == questItemRequirementId);
        }

        /// <summary>
        /// Get-or-create for a single definition. The new record starts with Quantity 0 and
        /// Complete false. The Consume flag is not consulted here, unlike in the bulk method below.
        /// </summary>
        public UserQuestItemRequirement AddUserQuestItemRequirement(QuestItemRequirement questItemRequirement)
        {
            UserQuestItemRequirement userQuestItemRequirement =
                GetUserQuestItemRequirementByQuestItemRequirementId(
                    questItemRequirement.QuestItemRequirementId);
            if (userQuestItemRequirement == null)
            {
                userQuestItemRequirement = new UserQuestItemRequirement
                {
                    QuestItemRequirementId = questItemRequirement.QuestItemRequirementId,
                    Quantity = 0,
                    Complete = false
                };
                userQuestItemRequirement.Create();
                UserQuestItemRequirementList.Add(userQuestItemRequirement);
            }
            return userQuestItemRequirement;
        }

        /// <summary>
        /// Creates records only for definitions with Consume true. A definition with Consume false
        /// gets no record from this method, so UpdateUserQuestItemRequirement does nothing for it
        /// unless AddUserQuestItemRequirement created one.
        /// </summary>
        public void AddUserQuestItemRequirementByQuestId(int questId)
        {
            IEnumerable<QuestItemRequirement> questItemRequirementList =
                GetQuestItemRequirementByQuestId(questId);

            foreach (QuestItemRequirement questItemRequirement in questItemRequirementList)
            {
                bool shouldConsume = questItemRequirement.Consume;
                if (shouldConsume)
                {
                    UserQuestItemRequirement userQuestItemRequirement =
                        GetUserQuestItemRequirementByQuestItemRequirementId(
                            questItemRequirement.QuestItemRequirementId);
                    if (userQuestItemRequirement == null)
                    {
                        userQuestItemRequirement = new UserQuestItemRequirement
                        {
                            QuestItemRequirementId = questItemRequirement.QuestItemRequirementId,
                            Quantity = 0,
                            Complete = false
                        };
                        userQuestItemRequirement.Create();
                        UserQuestItemRequirementList.Add(userQuestItemRequirement);
                    }
                }
            }
        }

        /// <summary>
        /// Hands items from the inventory toward a requirement, then checks the quest. Delivery
        /// happens only when the record exists, is incomplete and the user holds at least one of
        /// the item. The definition is fetched with First, so an unknown id throws. The record
        /// lookup takes questItemRequirementId directly.
        /// </summary>
        public void UpdateUserQuestItemRequirement(int questItemRequirementId)
        {
            QuestItemRequirement questItemRequirement = GetQuestItemRequirement(questItemRequirementId);
            UserQuestItemRequirement userQuestItemRequirement =
                GetUserQuestItemRequirementByQuestItemRequirementId(questItemRequirementId);
            // Null when the user holds no entry for the item. In that case nothing is delivered,
            // but the completed-record block below can still run.
            UserItem userItem = GetUserItem(questItemRequirement.ItemId);

            //攜帶物不夠無法達成任務
            if (userQuestItemRequirement != null && !userQuestItemRequirement.Complete
                && userItem != null && userItem.Quantity > 0)
            {
                // How many items are still needed. Example: required 5 and 2 already handed in
                // gives 3.
                var quantityDiff = questItemRequirement.Quantity - userQuestItemRequirement.Quantity;

                //如果攜帶量足夠

                if (userItem.Quantity >= quantityDiff)
                {
                    //物品欄扣除對應數量
                    userQuestItemRequirement.Quantity += quantityDiff;
                    // Example: with 3 needed and 10 held, the record goes from 2 to 5 and
                    // SpendItem takes 3. The record then reaches the required count exactly.
                    SpendItem(userItem.ItemId, quantityDiff);
                }
                else
                {
                    //扣除全部攜帶量
                    userQuestItemRequirement.Quantity += userItem.Quantity;
                    // Example: with 3 needed and 1 held, the record goes from 2 to 3 and SpendItem
                    // takes 1. The += reads userItem.Quantity before SpendItem is called.
                    SpendItem(userItem.ItemId, userItem.Quantity);
                }

                //有一定數量的道具需求，但是請求超過了數量依舊可以交付，以超過的物品來使用
                if (userQuestItemRequirement.Quantity >= questItemRequirement.Quantity)
                {
                    userQuestItemRequirement.Complete = true;
                }
                // Saves on every delivery, so a partial hand-in such as 3 of 5 is stored even
                // though Complete stays false.
                userQuestItemRequirement.Save();
            }


            //達成道具要求
            if (userQuestItemRequirement != null && userQuestItemRequirement.Complete)
            {
                // Sets the handed-in count to the required amount and saves. This block runs on
                // every call for a completed record, not only on the call that completed it. So
                // later calls also repeat the quest checks and the UserQuestItemRequirementUpdated
                // event.
                userQuestItemRequirement.Quantity = questItemRequirement.Quantity;
                userQuestItemRequirement.Save();

                // 道具滿足後，檢查是否可以達成 Quest 要求
                //如果Action裡預設完成，就條件都滿足後直接執行
                if (CanFinishUserQuest(questItemRequirement.QuestId))
                {
                    FinishUserQuest(questItemRequirement.QuestId);
                }
                //必須手動操作的任務、用戶接受完成後即扣除的部分物件
                else if (CanProgressUserQuest(questItemRequirement.QuestId))
                {
                    // A quest that cannot finish yet is progressed instead, when it can progress.
                    ProgressUserQuest(questItemRequirement.QuestId);
                }

                // Raised only when the record is complete. Partial deliveries raise no event.
                RaiseEvent(UserQuestItemRequirementUpdated,
                            new UserQuestItemRequirementUpdatedEventArgs
                            {
                                QuestItemRequirementId = questItemRequirementId
                            });
            }
        }

        /// <summary>
        /// This remove checks for null before calling Remove, unlike the read, currency and event
        /// forms. Like them, it changes only the in-memory collection.
        /// </summary>
        public void RemoveUserQuestItemRequirementByQuestId(int questId)
        {
            IEnumerable<QuestItemRequirement> questItemRequirementList =
                GetQuestItemRequirementByQuestId(questId);

            foreach (QuestItemRequirement questItemRequirement in questItemRequirementList)
            {
                UserQuestItemRequirement userQuestItemRequirement =
                    GetUserQuestItemRequirementByQuestItemRequirementId(
                        questItemRequirement.QuestItemRequirementId);
                if (userQuestItemRequirement != null)
                {
                    UserQuestItemRequirementList.Remove(userQuestItemRequirement);
                }
            }
        }

        #endregion UserQuestItemRequirement

        #region QuestEventRequirement

        /// <summary>
        /// Cached static event definitions. Each one carries a StructureId and a FacilityEventId
        /// that the two check methods below match on.
        /// </summary>
        private IEnumerable<QuestEventRequirement> _questEventRequirementList;

        [Preload]
        public IEnumerable<QuestEventRequirement> QuestEventRequirementList
        {
            // Loads once through GetQuestEventRequirementList and reuses the cached reference.
            get { return _questEventRequirementList ?? (_questEventRequirementList = GetQuestEventRequirementList()); }
        }

        public QuestEventRequirement GetQuestEventRequirement(int questEventRequirementId)
        {
            // First throws when the id is not among the definitions.
            return QuestEventRequirementList.First(x => x.QuestEventRequirementId == questEventRequirementId);
        }

        public IEnumerable<QuestEventRequirement> GetQuestEventRequirementByQuestId(int questId)
        {
            return QuestEventRequirementList.Where(x => x.QuestId == questId);
        }

        /// <summary>
        /// Returns every event definition tied to the structure, across all quests.
        /// </summary>
        public IEnumerable<QuestEventRequirement> GetQuestEventRequirementByStructureId(int structureId)
        {
            return QuestEventRequirementList.Where(x => x.StructureId == structureId);
        }

        /// <summary>
        /// Returns every event definition tied to the facility event, across all quests.
        /// </summary>
        public IEnumerable<QuestEventRequirement> GetQuestEventRequirementByFacilityEventId(int facilityEventId)
        {
            return QuestEventRequirementList.Where(x => x.FacilityEventId == facilityEventId);
        }

        #endregion QuestEventRequirement

        #region UserQuestEventRequirement

        /// <summary>
        /// The user's event records. Count tallies how many times the event happened, toward the
        /// definition's Count.
        /// </summary>
        private ObservableCollection<UserQuestEventRequirement> _userQuestEventRequirementList;

        [Preload]
        public ObservableCollection<UserQuestEventRequirement> UserQuestEventRequirementList
        {
            get
            {
                // On first read, copies GetUserQuestEventRequirementList into a new
                // ObservableCollection that all later lookups and changes use.
                if (_userQuestEventRequirementList == null)
                {
                    IEnumerable<UserQuestEventRequirement> userQuestEventRequirementList =
                        GetUserQuestEventRequirementList();
                    _userQuestEventRequirementList =
                        new ObservableCollection<UserQuestEventRequirement>(userQuestEventRequirementList);
                }
                return _userQuestEventRequirementList;
            }
        }

        public UserQuestEventRequirement GetUserQuestEventRequirement(int userQuestEventRequirementId)
        {
            // Null when no user record has this id.
            return
                UserQuestEventRequirementList.FirstOrDefault(x => x.UserQuestEventRequirementId == userQuestEventRequirementId);
        }

        public UserQuestEventRequirement GetUserQuestEventRequirementByQuestEventRequirementId(
            int questEventRequirementId)
        {
            // Null when the user has no record for the definition. Both check methods below rely
            // on that null to skip requirements.
            return
                UserQuestEventRequirementList.FirstOrDefault(
                    x => x.QuestEventRequirementId == questEventRequirementId);
        }

        /// <summary>
        /// Get-or-create: a new record starts at Count 0 with Complete false. Both check methods
        /// call this during their progress pass.
        /// </summary>
        public UserQuestEventRequirement AddUserQuestEventRequirement(QuestEventRequirement questEventRequirement)
        {
            UserQuestEventRequirement userQuestEventRequirement =
                GetUserQuestEventRequirementByQuestEventRequirementId(
                    questEventRequirement.QuestEventRequirementId);
            if (userQuestEventRequirement == null)
            {
                userQuestEventRequirement = new UserQuestEventRequirement
                {
                    QuestEventRequirementId = questEventRequirement.QuestEventRequirementId,
                    Count = 0,
                    Complete = false
                };
                userQuestEventRequirement.Create();
                UserQuestEventRequirementList.Add(userQuestEventRequirement);
            }
            return userQuestEventRequirement;
        }

        /// <summary>
        /// Makes an event record for each of the quest's event definitions that lacks one. Calling
        /// it again for the same quest adds nothing new.
        /// </summary>
        public void AddUserQuestEventRequirementByQuestId(int questId)
        {
            IEnumerable<QuestEventRequirement> questEventRequirementList =
                GetQuestEventRequirementByQuestId(questId);

            foreach (QuestEventRequirement questEventRequirement in questEventRequirementList)
            {
                UserQuestEventRequirement userQuestEventRequirement =
                    GetUserQuestEventRequirementByQuestEventRequirementId(
                        questEventRequirement.QuestEventRequirementId);
                if (userQuestEventRequirement == null)
                {
                    userQuestEventRequirement = new UserQuestEventRequirement
                    {
                        QuestEventRequirementId = questEventRequirement.QuestEventRequirementId,
                        Count = 0,
                        Complete = false
                    };
                    userQuestEventRequirement.Create();
                    UserQuestEventRequirementList.Add(userQuestEventRequirement);
                }
            }
        }

        /// <summary>
        /// Removes the quest's user event records from the in-memory collection only. A missing
        /// record gives null, which Remove does not find.
        /// </summary>
        public void RemoveUserQuestEventRequirementByQuestId(int questId)
        {
            IEnumerable<QuestEventRequirement> questEventRequirementList =
                GetQuestEventRequirementByQuestId(questId);

            foreach (QuestEventRequirement questEventRequirement in questEventRequirementList)
            {
                UserQuestEventRequirement userQuestEventRequirement =
                    GetUserQuestEventRequirementByQuestEventRequirementId(
                        questEventRequirement.QuestEventRequirementId);
                UserQuestEventRequirementList.Remove(userQuestEventRequirement);
            }
        }

        /// <summary>
        /// For using in task as a condition while user building a structure
        /// </summary>
        /// <param name="structureId">structureId which user building</param>
        public void CheckUserQuestFinishedByFacilityId(int structureId)
        {
            // The Where query is deferred and is enumerated by all three loops below, so each loop
            // filters the cached list again.
            var questEventRequirementList = GetQuestEventRequirementByStructureId(structureId);
            foreach (var questEventRequirement in questEventRequirementList)
            {
                var userQuestEventRequirement =
                    GetUserQuestEventRequirementByQuestEventRequirementId(
                        questEventRequirement.QuestEventRequirementId);
                // A requirement with no user record is skipped. For one that has a record, Count
                // keeps rising past the target while Complete stays true. Example: with target 3,
                // the first two builds leave Complete false, the third makes Count 3 and Complete
                // true, and a fourth gives Count 4, still complete.
                if (userQuestEventRequirement != null)
                {
                    userQuestEventRequirement.Count += 1;
                    if (userQuestEventRequirement.Count >= questEventRequirement.Count)
                    {
                        userQuestEventRequirement.Complete = true;
                    }
                    userQuestEventRequirement.Save();
                }
            }

            // Collects the quest ids whose user quest state equals QuestState.started.ToString().
            // A quest with several matching requirements is added once per requirement.
            List<int> possibleFinishQuestIdList = new List<int>();

            foreach (var questEventRequirement in questEventRequirementList)
            {
                var userQuest = GetUserQuest(questEventRequirement.QuestId);
                if (userQuest != null)
                {
                    if (userQuest.State == QuestState.started.ToString())
                    {
                        possibleFinishQuestIdList.Add(userQuest.QuestId);
                    }
                }
            }

            // Every started quest that can finish is finished. Progress is tried only when none
            // finished in this call.
            if (possibleFinishQuestIdList.Count > 0)
            {
                bool finishQuest = false;
                foreach (int questId in possibleFinishQuestIdList)
                {
                    if (CanFinishUserQuest(questId))
                    {
                        FinishUserQuest(questId);
                        finishQuest = true;
                    }
                }

                if (!finishQuest)
                {
                    // Walks all matching requirements, not just those of started quests. The first
                    // quest that can progress and whose record is complete gets ProgressUserQuest,
                    // and the break ends the loop, so at most one quest progresses per call.
                    foreach (QuestEventRequirement questEventRequirement in questEventRequirementList)
                    {
                        if (CanProgressUserQuest(questEventRequirement.QuestId))
                        {
                            UserQuestEventRequirement userQuestEventRequirement =
                                GetUserQuestEventRequirementByQuestEventRequirementId(questEventRequirement.QuestEventRequirementId);
                            if (userQuestEventRequirement == null)
                            {
                                // A record created here starts at Count 0 with Complete false, so
                                // it cannot trigger progress during this same call.
                                userQuestEventRequirement = AddUserQuestEventRequirement(questEventRequirement);
                            }

                            if (userQuestEventRequirement.Complete)
                            {
                                ProgressUserQuest(questEventRequirement.QuestId);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For using in task as a condition while user triggers a facility event
        /// which use decorating function(家具訂製).
        /// </summary>
        /// <param name="facilityEventId">The facility event which user triggered.</param>
        public void CheckUserQuestFinishedByFacilityEventId(int facilityEventId)
        {
            // Does the same steps as CheckUserQuestFinishedByFacilityId, but matches definitions
            // by FacilityEventId instead of StructureId. The counting, the started-quest filter,
            // finishing before progress, and the single progress with break all work the same way,
            // so the traces there apply here.
            var questEventRequirementList = GetQuestEventRequirementByFacilityEventId(facilityEventId);
            foreach (var questEventRequirement in questEventRequirementList)
            {
                var userQuestEventRequirement =
                    GetUserQuestEventRequirementByQuestEventRequirementId(
                        questEventRequirement.QuestEventRequirementId);
                if (userQuestEventRequirement != null)
                {
                    userQuestEventRequirement.Count += 1;
                    if (userQuestEventRequirement.Count >= questEventRequirement.Count)
                    {
                        userQuestEventRequirement.Complete = true;
                    }
                    userQuestEventRequirement.Save();
                }
            }

            List<int> possibleFinishQuestIdList = new List<int>();

            // As in the structure version, a quest id appears once for each matching requirement
            // whose quest has started.
            foreach (var questEventRequirement in questEventRequirementList)
            {
                var userQuest = GetUserQuest(questEventRequirement.QuestId);
                if (userQuest != null)
                {
                    if (userQuest.State == QuestState.started.ToString())
                    {
                        possibleFinishQuestIdList.Add(userQuest.QuestId);
                    }
                }
            }

            if (possibleFinishQuestIdList.Count > 0)
            {
                bool finishQuest = false;
                foreach (int questId in possibleFinishQuestIdList)
                {
                    if (CanFinishUserQuest(questId))
                    {
                        FinishUserQuest(questId);
                        finishQuest = true;
                    }
                }
                if (!finishQuest)
                {
                    foreach (QuestEventRequirement questEventRequirement in questEventRequirementList)
                    {
                        // Records made here by AddUserQuestEventRequirement begin incomplete, so a
                        // quest moves forward only through a record completed by the counting loop
                        // above.
                        if (CanProgressUserQuest(questEventRequirement.QuestId))
                        {
                            UserQuestEventRequirement userQuestEventRequirement =
                                GetUserQuestEventRequirementByQuestEventRequirementId(questEventRequirement.QuestEventRequirementId);
                            if (userQuestEventRequirement == null)
                            {
                                userQuestEventRequirement = AddUserQuestEventRequirement(questEventRequirement);
                            }
                            if (userQuestEventRequirement.Complete)
                            {
                                ProgressUserQuest(questEventRequirement.QuestId);
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion UserQuestEventRequirement

        #region QuestStorageRequirement

        /// <summary>
        /// Cached static storage definitions. This region only looks them up; no user records exist
        /// for this kind.
        /// </summary>
        private IEnumerable<QuestStorageRequirement> _questStorageRequirementList;

        [Preload]
        public IEnumerable<QuestStorageRequirement> QuestStorageRequirementList
        {
            get
            {
                // Loads once via GetQuestStorageRequirementList and reuses the same reference
                // afterwards.
                return _questStorageRequirementList ?? (_questStorageRequirementList = GetQuestStorageRequirementList());
            }
        }

        public QuestStorageRequirement GetQuestStorageRequirement(int questStorageRequirementId)
        {
            // First throws InvalidOperationException when the id matches no storage definition.
            return QuestStorageRequirementList.First(x => x.QuestStorageRequirementId == questStorageRequirementId);
        }

        public IEnumerable<QuestStorageRequirement> GetQuestStorageRequirementByQuestId(int questId)
        {
            // Deferred filter over the cached storage definitions for one quest.
            return QuestStorageRequirementList.Where(x => x.QuestId == questId);
        }

        #endregion QuestStorageRequirement

        #region QuestMoveRequirement

        /// <summary>
        /// Cached static move definitions. Like storage, this region has lookups only and no user
        /// records.
        /// </summary>
        private IEnumerable<QuestMoveRequirement> _questMoveRequirementList;

        [Preload]
        public IEnumerable<QuestMoveRequirement> QuestMoveRequirementList
        {
            get
            {
                // Loads once via GetQuestMoveRequirementList and returns the same reference on
                // later reads.
                return _questMoveRequirementList ?? (_questMoveRequirementList = GetQuestMoveRequirementList());
            }
        }

        public QuestMoveRequirement GetQuestMoveRequirement(int questMoveRequirementId)
        {
            // First throws when no move definition has this id.
            return QuestMoveRequirementList.First(x => x.QuestMoveRequirementId == questMoveRequirementId);
        }

        public IEnumerable<QuestMoveRequirement> GetQuestMoveRequirementByQuestId(int questId)
        {
            // Deferred filter over the cached move definitions for one quest.
            return QuestMoveRequirementList.Where(x => x.QuestId == questId);
        }

        #endregion QuestMoveRequirement

    }
}
