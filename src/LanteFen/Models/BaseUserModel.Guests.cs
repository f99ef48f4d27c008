#define EVDAFEN_DEBUG_TRACE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen;
using EvdaFen.Quest;
using LanteFen.Models;
using LanteFen.Models.DB;
using EvdaFen.Data;
using EvdaFen.IO;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using System.IO;
using LanteFen.Services;
using LanteFen.ViewModels;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, IQuestService
    {

        #region -------- GuestExpansionItemList & GuestExpansionItemList Functions --------

        /// <summary>
        /// Get GuestExpansionItem from GuestExpansionItemList by id.
        /// </summary>
        /// <param name="gusetExpansionItemId">index here.</param>
        /// <returns>return this item.</returns>
        public GuestExpansionItem GetGuestExpansionItem(int gusetExpansionItemId)
        {
            return GuestExpansionItemList.First(x => x.GuestExpansionItemId == gusetExpansionItemId);
        }

        /// <summary>
        /// Get GuestExpansionItem from GuestExpansionItemList by characterId.
        /// </summary>
        /// <param name="characterId">index here.</param>
        /// <returns>return these items.</returns>
        public IEnumerable<GuestExpansionItem> GetGuestExpansionItemByCharacterId(int characterId)
        {
            return GuestExpansionItemList.Where(x => x.CharacterId == characterId);
        }

        public bool IsGuestExpansionItem(int itemId)
        {
            return GuestExpansionItemList.FirstOrDefault(x => x.ItemId == itemId) != null ;
        }

        #endregion

        #region -------- GuestDropSequenceList & GuestDropSequenceList Functions --------

        /// <summary>
        /// All GuestDropSequence list, for easy usage.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<GuestDropSequence> GuestDropSequenceList
        {
            get
            {
                if (_guestDropSequenceList == null)
                {
                    _guestDropSequenceList = GetGuestDropSequenceList();
                }
                return _guestDropSequenceList;
            }
        }

        /// <summary>
        /// Get GuestDropSequence from GuestDropSequenceList by id.
        /// </summary>
        /// <param name="guestDropSequenceId">index here.</param>
        /// <returns>return this sequence.</returns>
        public GuestDropSequence GetGuestDropSequence(int guestDropSequenceId)
        {
            return GuestDropSequenceList.FirstOrDefault(x => x.GuestDropSequenceId == guestDropSequenceId);
        }

        public Item GetGuestDropSequenceItem()
        {
            if (UserData.GuestDropSequenceCount != -1)
            {
                UserData.GuestDropSequenceCount += 1;
                var sequence = GetGuestDropSequence(UserData.GuestDropSequenceCount);
                if ( sequence  != null )
                {
                    return GetItem(sequence.ItemId);
                }
                else
                {
                    UserData.GuestDropSequenceCount = -1;
                    UserData.Save();
                }
            }
            return null;
        }

        #endregion

        #region -------- GuestDropChanceZone & UniqueGuestDropChanceZone Functions --------
        /// <summary>
        /// The GuestDropChanceZone List that been loaded from sqlite for easy usage. The list will load when opening or be stored.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<GuestDropChanceZone> GuestDropChanceZoneList
        {
            get
            {
                if (_guestDropChanceZoneList == null)
                {
                    _guestDropChanceZoneList = GetGuestDropChanceZoneList();
                }
                return _guestDropChanceZoneList;
            }
        }

        /// <summary>
        /// Get GuestDropChanceZone.
        /// </summary>
        public GuestDropChanceZone GetGuestDropChanceZone( int tier )
        {
            return GuestDropChanceZoneList.FirstOrDefault(x => x.Tier == tier);
        }

        /// <summary>
        /// The UniqueGuestDropChanceZone List that been loaded from sqlite for easy usage. The list will load when opening or be stored.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<UniqueGuestDropChanceZone> UniqueGuestDropChanceZoneList
        {
            get
            {
                if (_uniqueGuestDropChanceZoneList == null)
                {
                    _uniqueGuestDropChanceZoneList = GetUniqueGuestDropChanceZoneList();
                }
                return _uniqueGuestDropChanceZoneList;
            }
        }

        /// <summary>
        /// Get UniqueGuestDropChanceZone.
        /// </summary>
        public UniqueGuestDropChanceZone GetUniqueGuestDropChanceZone( int characterId )
        {
            return UniqueGuestDropChanceZoneList.FirstOrDefault(x => x.CharacterId == characterId);
        }

        /// <summary>
        /// The UserUniqueGuestDropChanceZone List that been loaded from sqlite for easy usage. The list will load when opening or be stored.
        /// </summary>
        [PreloadAttribute]
        public ObservableCollection<UserUniqueGuestDropChanceZone> UserUniqueGuestDropChanceZoneList
        {
            get
            {
                if (_userUniqueGuestDropChanceZoneList == null)
                {
                    _userUniqueGuestDropChanceZoneList = new ObservableCollection<UserUniqueGuestDropChanceZone>(GetUserUniqueGuestDropChanceZoneList());
                }
                return _userUniqueGuestDropChanceZoneList;
            }
        }

        /// <summary>
        /// Get UserUniqueGuestDropChanceZone.
        /// </summary>
        public UserUniqueGuestDropChanceZone GetUserUniqueGuestDropChanceZone(int characterId)
        {
            return UserUniqueGuestDropChanceZoneList.FirstOrDefault(x => x.CharacterId == characterId);
        }

        public UserUniqueGuestDropChanceZone AddUserUniqueGuestDropChanceZone(int characterId)
        {
            var item = new UserUniqueGuestDropChanceZone()
            {
                CharacterId = characterId,
                Count = 1,
                ZoneType = "start"
            };
            item.Create();
            UserUniqueGuestDropChanceZoneList.Add(item);
            return item;
        }

        public void UpdateUserUniqueGuestDropChanceZone(int characterId , bool forceChange )
        {
            var userZone = GetUserUniqueGuestDropChanceZone(characterId);
            var zone = GetUniqueGuestDropChanceZone(characterId);

            userZone.Count += 1;
            if (userZone.ZoneType == "start")
            {
                if (userZone.Count > zone.StartChanceZone || forceChange)
                {
                    userZone.Count = 1;
                    userZone.ZoneType = "no";
                }
            }
            else if (userZone.ZoneType == "high")
            {
                if (userZone.Count > zone.HighChanceZone || forceChange)
                {
                    userZone.Count = 1;
                    userZone.ZoneType = "no";
                }
            }
            else if (userZone.ZoneType == "no")
            {
                if (userZone.Count > zone.NoChanceZone || forceChange)
                {
                    userZone.Count = 1;
                    userZone.ZoneType = "high";
                }
            }
            userZone.Save();
        }
        #endregion

        #region -------- GuestQuestRequirement Function --------
        /// <summary>
        /// The GuestQuestRequirement List that been loaded from sqlite for easy usage. The list will load when opening or be stored.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<GuestQuestRequirement> GuestQuestRequirementList
        {
            get
            {
                if (_guestQuestRequirementList == null)
                {
                    _guestQuestRequirementList = GetGuestQuestRequirementList();
                }
                return _guestQuestRequirementList;
            }
        }

        /// <summary>
        /// Get GuestQuestRequirement from _guestQuestRequirementList by id.
        /// </summary>
        /// <param name="guestQuestRequirementId">index here.</param>
        /// <returns>return this requirement.</returns>
        public GuestQuestRequirement GetGuestQuestRequirement(int guestQuestRequirementId)
        {
            return GuestQuestRequirementList.First(x => x.GuestQuestRequirementId == guestQuestRequirementId);
        }

        /// <summary>
        /// Get GuestQuestRequirement from _guestQuestRequirementList by characterId.
        /// </summary>
        public GuestQuestRequirement GetGuestQuestRequirementByCharacterId(int characterId)
        {
            return GuestQuestRequirementList.FirstOrDefault(x => x.CharacterId == characterId);
        }
        #endregion

        #region -------- UniqueGuestTrigger Functions --------
        /// <summary>
        /// The UniqueGuestTrigger List that been loaded from sqlite for easy usage. The list will load when opening or be stored.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<UniqueGuestTrigger> UniqueGuestTriggerList
        {
            get
            {
                if (_uniqueGuestTriggerList == null)
                {
                    _uniqueGuestTriggerList = GetUniqueGuestTriggerList();
                }
                return _uniqueGuestTriggerList;
            }
        }

        /// <summary>
        /// Get UniqueGuestTrigger from _uniqueGuestTriggerList by Id.
        /// </summary>
        /// <param name="uniqueGuestTriggerId">index here.</param>
        /// <returns>return this trigger.</returns>
        public UniqueGuestTrigger GetUniqueGuestTrigger(int uniqueGuestTriggerId)
        {
            return UniqueGuestTriggerList.First(x => x.UniqueGuestTriggerId == uniqueGuestTriggerId);
        }

        /// <summary>
        /// Get UniqueGuestTrigger from _uniqueGuestTriggerList by questId and triggerType.
        /// </summary>
        public UniqueGuestTrigger GetUniqueGuestTriggerByType(int questId, string triggerType) 
        {
            return UniqueGuestTriggerList.FirstOrDefault(x => x.QuestId == questId && x.TriggerType.Equals(triggerType));
        }

        public void AddUniqueGuestTriggerByQuestId(int questId)
        {
            var uniqueGuestTrigger = GetUniqueGuestTriggerByType(questId, "appear");
            if ( uniqueGuestTrigger != null )
            {
                var character = GetCharacter(uniqueGuestTrigger.CharacterId);
                if( character.CharacterType == "staff")
                {
                    var userCharacter = GetUserCharacterByCharacterId(character.CharacterId);
                    if (userCharacter != null)
                    {
                        lock (userCharacter.UpdateLock)
                        {
                            userCharacter.HiddenByImo = false;
                            userCharacter.Save();
                        }
                    }
                }
                else
                {
                    var userCharacter = GetUserCharacterByCharacterId(uniqueGuestTrigger.CharacterId);
                    if ( userCharacter != null )
                    {
                        if ( userCharacter.IsUniqueGuestTrigger )
                        {
                            return;
                        }
                        UpdateUserCharacter(userCharacter.CharacterId, "idle", 0, 0);
                        userCharacter.Remove();
                        UserCharacterList.Remove(userCharacter);
                    }

                    var desire = GetUniqueGuestDesireByCharacterId(character.CharacterId);
                    StructureRating houseStructureRating = null;
                    StructureRating facilityStructureRating = null;
                    UserItemOrder order = null;
                    if ( desire != null  )
                    {
                        order = GenerateUserItemOrder(0, desire.DesireItemId);
                        houseStructureRating = GetStructureRating(desire.DesireHouseStructureId, desire.DesireHouseRating);
                        facilityStructureRating = GetStructureRating(desire.DesireFacilityStructureId, desire.DesireFacilityRating);
                    }
                    var addMarketDesire = true;
                    UserData.MarketDesireCountdown += 1;
                    if ( UserData.MarketDesireCountdown >= VISIT_MARKET_INTERVAL )
                    {
                        UserData.MarketDesireCountdown = 0;
                        UserData.Save();
                        addMarketDesire = false;
                    }

                    userCharacter = new UserCharacter()
                    {
                        CharacterId = character.CharacterId,
                        
                        PositionX = 19.0f, 
                        PositionZ = 3.0f,
                        ActionType = "idle",
                        RemainStayingTime = 1,
                        RemainServingTime = 0,
                        LastUpdateGameTime = 0.0f,
                        IsUniqueGuestTrigger = true,
                        Rotation = 0.0f,
                        DesireFactoryRemainAttempt = 9999,
                        
                        MarketVisited = addMarketDesire,

                        DesireHouseStructureId = houseStructureRating != null ? houseStructureRating.StructureId : 0,
                        DesireHouseRating = 1,
                        DesireHouseState = houseStructureRating != null ? "present" : "none",

                        DesireFacilityStructureId = facilityStructureRating != null ? facilityStructureRating.StructureId : 0,
                        DesireFacilityRating = 1,
                        DesireFacilityState = facilityStructureRating != null ? "present" : "none",

                        DesireFactoryStructureId = order == null ? 0 : GetItem(order.ItemId).ItemOrderStructureId,
                        DesireItemOrderId = order == null ? 0 : order.UserItemOrderId,
                        DesireItemOrderState = order == null ? "none" : "present"
                    };
                    userCharacter.Create();

                    UserCharacterList.Add(userCharacter);
                    if (order != null)
                    {
                        order.UserCharacterId = userCharacter.UserCharacterId;
                        order.Save();
                    }

                }
            }
        }

        public void RemoveUniqueGuestTriggerByQuestId(int questId)
        {
            var uniqueGuestTrigger = GetUniqueGuestTriggerByType(questId, "disappear");
            if (uniqueGuestTrigger != null)
            {
                var character = GetCharacter(uniqueGuestTrigger.CharacterId);
                if (character.CharacterType == "staff")
                {
                    var userCharacter = UserCharacterList.FirstOrDefault( x => x.CharacterId == uniqueGuestTrigger.CharacterId );
                    if (userCharacter != null)
                    {
                        userCharacter.HiddenByImo = true;
                        userCharacter.Save();
                    }
                }
                else 
                {
                    var userCharacter = UserCharacterList.FirstOrDefault(x => x.CharacterId == uniqueGuestTrigger.CharacterId && x.IsUniqueGuestTrigger );
                    if (userCharacter != null)
                    {
                        userCharacter.Remove();
                        UserCharacterList.Remove(userCharacter);
                    }
                }
            }
        }
        #endregion

        #region -------- Factory Tutorial Functions --------

        /// <summary>
        /// When player complete setup and want to unlock Factory tutorial.
        /// </summary>
        public bool CanTriggerFactoryTutorial()
        {
            // When FT didn't start or finish.
            if (IsUserTutorialFinished(TutorialId.BuildRecource) && !IsUserTutorialStarted(TutorialId.StartCraftTutorial) && !IsUserTutorialFinished(TutorialId.StartCraftTutorial))
            {
                // When a guest is ordering Ice.
                foreach ( var userCharacter in UserCharacterList )
                {
                    if (userCharacter.DesireItemOrderId > 0 && userCharacter.ActionType == "order")
                    {
                        var userItemOrder = GetUserItemOrder(userCharacter.DesireItemOrderId);
                        if ( userItemOrder.ItemId == GetItem("Ice").ItemId )
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region FacilityEvent
        private EventObject<FacilityEventCompletedEventArgs> _FacilityEventCompleted;
        public EventObject<FacilityEventCompletedEventArgs> FacilityEventCompleted
        {
            get { return _FacilityEventCompleted ?? (_FacilityEventCompleted = new EventObject<FacilityEventCompletedEventArgs>()); }
        }

        /// <summary>
        /// Return all FacilityEventList.
        /// </summary>
        [PreloadAttribute]
        public IEnumerable<FacilityEvent> FacilityEventList
        {
            get
            {
                if (_facilityEventList == null)
                {
                    _facilityEventList = GetFacilityEventList();
                }
                return _facilityEventList;
            }
        }

        /// <summary>
        /// Return the FacilityEvent of facilityEventId.
        /// </summary>
        public FacilityEvent GetFacilityEvent(int facilityEventId)
        {
            return FacilityEventList.FirstOrDefault(x => x.FacilityEventId == facilityEventId);
        }

        public FacilityEvent GetFacilityEvent(int structureId, int earnCoin)
        {
            return FacilityEventList.FirstOrDefault(x => x.StructureId == structureId && x.EarnCoin == earnCoin );
        }

        public IEnumerable<FacilityEvent> GetFacilityEventForStructure(int structureId)
        {
            return FacilityEventList.Where(x => x.StructureId == structureId);
        }

        /// <summary>
        /// Return all _userFacilityEventList.
        /// </summary>
        [PreloadAttribute]
        public ICollection<UserFacilityEvent> UserFacilityEventList
        {
            get
            {
                if (_userFacilityEventList == null)
                {
                    _userFacilityEventList = GetUserFacilityEventList();
                }
                return _userFacilityEventList;
            }
        }

        /// <summary>
        /// Return the UserFacilityEvent of UserStructureId.
        /// </summary>
        public UserFacilityEvent GetUserFacilityEvent(int userStructureId)
        {
            return UserFacilityEventList.FirstOrDefault(x => x.UserStructureId == userStructureId);
        }

        public bool StartUserFacilityEvent(int facilityEventId, int userStructureId)
        {
            var userStructure = GetUserStructure(userStructureId);
            FacilityEvent facilityEvent = GetFacilityEvent(facilityEventId);
            return StartUserFacilityEvent(facilityEvent, userStructure, CurrentGameTime);
        }

        private bool StartUserFacilityEvent(FacilityEvent facilityEvent, UserStructure userStructure, float startTime)
        {
            var uFacilityEvent = GetUserFacilityEvent(userStructure.UserStructureId);

            // Create UserFacilityEvent if it doesn't exist before.
            if (uFacilityEvent == null)
            {
                uFacilityEvent = new UserFacilityEvent();
                uFacilityEvent.Create();
                UserFacilityEventList.Add(uFacilityEvent);
            }
            else if (uFacilityEvent != null && uFacilityEvent.Status == "started")
            {
            #if EVDAFEN_DEBUG_TRACE
                EvdaFenDebugTrace.TaggedWarning(this.GetType().Name, "StartUserFacilityEvent failure, double start up detected, ignore action.");
            #endif

                return false;
            }

            var structure = GetStructure(userStructure.StructureId);

            TryRunInTransaction(() =>
            {
                if (uFacilityEvent != null)
                {
                    InvokeOnMainThread(() =>
                    {
                        IStatisticsService.LogFacilityEvent(
                            facilityEvent.UnlockLevel,
                            userStructure.Rating,
                            facilityEvent.Period,
                            userStructure.StructureId,
                            1,
                            facilityEvent.EventName,
                            structure.StructureName);
                    });

                    lock (uFacilityEvent.UpdateLock)
                    {
                        uFacilityEvent.FacilityEventId = facilityEvent.FacilityEventId;
                        uFacilityEvent.UserStructureId = userStructure.UserStructureId;
                        uFacilityEvent.ProcessProgress = 0.0f;
                        uFacilityEvent.StartGameTime = startTime;
                        uFacilityEvent.EndGameTime = startTime + facilityEvent.Period;
                        uFacilityEvent.Status = "started";
                        uFacilityEvent.Save();
                    }

                    UpdateUserFacilityEventProgress(uFacilityEvent);
                }
                if (userStructure != null)
                {
                    lock (userStructure.ProcessLock)
                    {
                        userStructure.ProcessProgress = 0.0f;
                        userStructure.ProcessType = "event";
                        userStructure.ProcessStartGameTime = uFacilityEvent.StartGameTime;
                        userStructure.ProcessEndGameTime = uFacilityEvent.EndGameTime;
                        userStructure.Save();
                    }

                    UpdateUserStructureProcessProgress(userStructure);
                }
            });

            return true;
        }

        /// <summary>
        /// Rush FacilityEvent.
        /// </summary>
        public void RushUserFacilityEvent(int userStructureId, int currentRushGem)
        {
            var userStructure = GetUserStructure(userStructureId);
            var structure = GetStructure(userStructure.StructureId);
            var uFacilityEvent = GetUserFacilityEvent(userStructureId);
            var facilityEvent = GetFacilityEvent(uFacilityEvent.FacilityEventId);

            TryRunInTransaction(() =>
            {
                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogGemUse(StatisticsService.GemAction.rush, currentRushGem, string.Empty, 0, facilityEvent.EventName.ToString(), string.Empty);
                    IStatisticsService.LogIapActionSequence("gem", 0, structure.DisplayName + "_rush_" + facilityEvent.EventName.ToString(), currentRushGem, string.Empty);
                });

                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogFacilityEvent(
                        facilityEvent.UnlockLevel,
                        userStructure.Rating,
                        facilityEvent.Period,
                        userStructure.StructureId,
                        2,
                        facilityEvent.EventName,
                        structure.StructureName);
                });

                SpendGem(currentRushGem, "RushFacility");
                RaiseEvent(UserStructureResourceDeducted, new UserStructureResourceDeductedEventArgs()
                {
                    UserStructureId = userStructure.UserStructureId,
                    DeductValue = currentRushGem,
                    DeductType = "gem"
                });
                UpdateUserFacilityEventProgress(uFacilityEvent);
                UpdateUserStructureProcessProgress(userStructure);

                CompleteUserFacilityEvent(userStructure, uFacilityEvent);
                IMvxSound.Play("Rush");
            });
        }

        public void CompleteUserFacilityEvent(int userStructureId)
        {
            var userStructure = GetUserStructure(userStructureId);
            var uFacilityEvent = GetUserFacilityEvent(userStructureId);
            CompleteUserFacilityEvent(userStructure, uFacilityEvent);
        }

        public void CompleteUserFacilityEvent(UserStructure userStructure, UserFacilityEvent uFacilityEvent)
        {
            var facilityEvent = GetFacilityEvent(uFacilityEvent.FacilityEventId);
            var structure = GetStructure(userStructure.StructureId);

            TryRunInTransaction(() =>
            {
                if (uFacilityEvent != null)
                {
                    InvokeOnMainThread(() =>
                    {
                        IStatisticsService.LogFacilityEvent(
                            facilityEvent.UnlockLevel,
                            userStructure.Rating,
                            facilityEvent.Period,
                            userStructure.StructureId,
                            0,
                            facilityEvent.EventName,
                            structure.StructureName);
                    });

                    lock (uFacilityEvent.UpdateLock)
                    {
                        uFacilityEvent.ProcessProgress = 0.0f;
                        uFacilityEvent.Status = "idle";
                        uFacilityEvent.Save();
                    }
                }

                if (userStructure != null)
                {
                    lock (userStructure.ProcessLock)
                    {
                        userStructure.ProcessProgress = 0.0f;
                        userStructure.ProcessType = "none";
                        userStructure.CurrentCollectCoin = facilityEvent.EarnCoin;
                        userStructure.CurrentCollectXp = facilityEvent.EarnXp;
                        userStructure.Save();

                        UpdateUserIncomeRecord("coin", "facility_event", facilityEvent.EarnCoin);
                        UpdateUserIncomeRecord("xp", "facility_event", facilityEvent.EarnXp);
                    }
                }

                RaiseEvent(FacilityEventCompleted, new FacilityEventCompletedEventArgs()
                {
                    FacilityEventId = uFacilityEvent.FacilityEventId
                });
            });
        }

        public void CancelFacilityEvent(UserStructure userStructure, UserFacilityEvent uFacilityEvent)
        {
            var facilityEvent = GetFacilityEvent(uFacilityEvent.FacilityEventId);

            TryRunInTransaction(() =>
            {
                if (uFacilityEvent != null)
                {
                    lock (uFacilityEvent.UpdateLock)
                    {
                        uFacilityEvent.ProcessProgress = 0.0f;
                        uFacilityEvent.Status = "idle";
                        uFacilityEvent.Save();
                    }
                }

                if (userStructure != null)
                {
                    lock (userStructure.ProcessLock)
                    {
                        userStructure.ProcessProgress = 0.0f;
                        userStructure.ProcessType = "none";
                        userStructure.CurrentCollectCoin = facilityEvent.EarnCoin;
                        userStructure.CurrentCollectXp = facilityEvent.EarnXp;
                        userStructure.Save();

                        UpdateUserIncomeRecord("coin", "facility_event", facilityEvent.EarnCoin);
                        UpdateUserIncomeRecord("xp", "facility_event", facilityEvent.EarnXp);
                    }
                }
            });
        }
        #endregion
        #region fetcher
        [PreloadAttribute]
        public IEnumerable<FetcherRewardChance> FetcherRewardChanceList
        {
            get
            {
                if (_fetcherRewardChanceList == null)
                {
                    _fetcherRewardChanceList = Connection.Table<FetcherRewardChance>().ToList();
                }
                return _fetcherRewardChanceList;
            }
        }

        private FetcherRewardChance GetRewardItemByCart(List<FetcherRewardChance> fetcherRewardChanceList, int cart)
        {
            var random = _Random.NextDouble();
            float chance = 0.0f;
            foreach (var fetcherRewardChance in fetcherRewardChanceList)
            {
                if (fetcherRewardChance.Cart == cart)
                {
                    chance += fetcherRewardChance.ItemChance;
                    // Got the right item and return.
                    if (chance >= random) return fetcherRewardChance;
                }
            }
            return new FetcherRewardChance();
        }

        /// <summary>
        /// This function use for user spend item and also updtate fetcher slot.
        /// </summary>
        public FetcherItemObject SpendItemByFetcherItemObject(FetcherItemObject fetcherItemObject)
        {
            SpendItem(fetcherItemObject.RequestItemId, fetcherItemObject.RequestItemQuantity);
            fetcherItemObject.SlotState = "loaded";
            UpdateUserFetcherSlot(fetcherItemObject);
            _loadedCart++;
            return fetcherItemObject;
        }
        #endregion
        #region check reward coin by boat
        protected int GetRewardCoin(int itemId, int itemQuantity)
        {
            var resultCoin = 0;
            if (itemId == 0)
            {
                #if EVDAFEN_DEBUG_TRACE
                        EvdaFenDebugTrace.Trace(this.GetType().Name, "<size=20><color=orange>GetRewardCoin : {0} item - Fail</color></size>" , itemId );       
                #endif
                return 0;
            }
            // Get Sell Price
            var newItem = GetItem(itemId);
            if (newItem == null)
            {
                #if EVDAFEN_DEBUG_TRACE
                        EvdaFenDebugTrace.Trace(this.GetType().Name, "<size=20><color=orange>GetRewardCoin : {0} item - Fail</color></size>" , itemId );
                #endif
                return 0;
            }
            var isRaw = newItem.ItemType == "raw" ? true : false;
            var coinSallMultiplier = GeneralConfig.BoatRewardCoinMultiplier;
            if (!isRaw)
            {
                coinSallMultiplier = GeneralConfig.BoatRewardCoinMultiplier;
            }
            resultCoin = (int)(coinSallMultiplier * itemQuantity * (newItem.SellCoin));
            return resultCoin;
        }
        #endregion

    }
}
