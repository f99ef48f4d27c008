/*
 * Holds a player's game state as an abstract MvvmCross model. Private fields cache definition
 * tables and the player's own records, and a matching set of protected abstract getters leaves
 * loading each table to a derived class. Definition data is mostly typed IEnumerable, so these
 * fields can only read it. Much of the player's data sits in ObservableCollection, ICollection or
 * List fields, which allow adding and removing. Each kind of activity has its own EventObject
 * field, keyed by its event-args type. The class derives from MvxNotifyPropertyChanged, so
 * wrapping properties can raise change notifications to bound views, and it declares the
 * IQuestService contract from EvdaFen.Quest.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Diagnostics;
using UnityEngine;
using EvdaFen;
using EvdaFen.Quest;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Sound;

using LanteFen.Models.DB;
using LanteFen.Services;
using EvdaFen.Data;
using Random = UnityEngine.Random;
using SQLite;

namespace LanteFen.Models
{
    public abstract partial class BaseUserModel : MvxNotifyPropertyChanged, EvdaFen.Quest.IQuestService
    {
        #region Constants
        /// <summary>
        /// These are private compile-time constants, visible only inside BaseUserModel, and each
        /// use is replaced by its literal value at build time.
        /// </summary>
        const int DynamicQuestDelayPeriod = 10;
        const int VISIT_MARKET_INTERVAL = 20;
        const int FACTORY_ATTEMPT = 3;
        #endregion

        #region Private Members
        /// <summary>
        /// Definition tables typed as IEnumerable can be enumerated but not added to or removed
        /// from through these fields. A lazily evaluated sequence is re-run on every enumeration
        /// unless the derived getter returns a collection that is already built.
        /// </summary>
        IEnumerable<Achievement> _achievementList;
        IEnumerable<DB.Animation> _animationList;
        IEnumerable<PanelAnimation> _panelAnimationList;


        #region Activity Properties

        /// <summary>
        /// Each event holder is generic over its own event-args type, so a notification carries a
        /// typed payload, and subscribers to one kind of event stay separate from those of another.
        /// </summary>
        EventObject<UserCharacterPositionChangedEventArgs> _UserCharacterPositionChanged;

        EventObject<UserCharacterDesireStructureHintedEventArgs> _UserCharacterDesireStructureHinted;

        /// <summary>
        /// _characterList holds Character definitions and _userCharacterList holds the player's
        /// UserCharacter records. The latter is an ObservableCollection, so adding or removing an
        /// entry raises CollectionChanged. GetUserCharacterList returns a plain IEnumerable, which
        /// has to be converted, for example with new
        /// ObservableCollection&lt;UserCharacter&gt;(sequence), before it can be stored here.
        /// </summary>
        IEnumerable<Character> _characterList;
        ObservableCollection<UserCharacter> _userCharacterList;
        IEnumerable<CharacterAsset> _characterAssetList;
        IEnumerable<Asset> _assetList;
        #endregion

        #region Guest
        /// <summary>
        /// _searchStructureList holds UserStructure records in an observable collection, so its
        /// contents can change at run time and notify whatever is bound to it.
        /// </summary>
        ObservableCollection<UserStructure> _searchStructureList;
        IEnumerable<GuestBudget> _guestBudgetList;
        IEnumerable<GuestInteraction> _guestInteractionList;
        /// <summary>
        /// Some lists without the User prefix, such as _uniqueGuestDesireList and
        /// _guestExpansionItemList, are ObservableCollection rather than IEnumerable, so their
        /// contents can be edited through these fields and each edit raises CollectionChanged.
        /// </summary>
        ObservableCollection<UniqueGuestDesire> _uniqueGuestDesireList;
        ObservableCollection<UserUnlockedUniqueGuestRecord> _userUnlockedUniqueGuestRecordList;
        ObservableCollection<GuestExpansionItem> _guestExpansionItemList;
        IEnumerable<GuestDropSequence> _guestDropSequenceList;
        IEnumerable<GuestDropChanceZone> _guestDropChanceZoneList;
        IEnumerable<UniqueGuestDropChanceZone> _uniqueGuestDropChanceZoneList;
        /// <summary>
        /// Among the drop chance zone lists, only the player's own unique-guest zones are
        /// observable; the guest and unique-guest zone definitions are read-only sequences.
        /// </summary>
        ObservableCollection<UserUniqueGuestDropChanceZone> _userUniqueGuestDropChanceZoneList;
        IEnumerable<GuestQuestRequirement> _guestQuestRequirementList;
        IEnumerable<UniqueGuestTrigger> _uniqueGuestTriggerList;
        #endregion

        #region Facility events


        IEnumerable<FacilityEvent> _facilityEventList;
        /// <summary>
        /// _userFacilityEventList is an ICollection, the same type that GetUserFacilityEventList
        /// returns, so that result can be stored directly. Entries can then be added or removed,
        /// but without any collection change notification.
        /// </summary>
        ICollection<UserFacilityEvent> _userFacilityEventList;
        #endregion

        #region Fetchers


        /// <summary>
        /// The three cart counters are plain ints that start at 0 until they are assigned. As
        /// fields they raise no PropertyChanged on their own; a view showing them would rely on a
        /// property that calls the MvxNotifyPropertyChanged helpers.
        /// </summary>
        int _loadedCart;
        int _rewardCollectedCart;
        int _totalCart;

        IEnumerable<FetcherRewardChance> _fetcherRewardChanceList;
        /// <summary>
        /// Fetchers and their slots are observable lists of player records, while the reward
        /// chances are a read-only definition table.
        /// </summary>
        ObservableCollection<UserFetcher> _userFetcherList;
        ObservableCollection<UserFetcherSlot> _userFetcherSlotList;

        #endregion


        #region Items

        /// <summary>
        /// Item events come in three kinds: a new item added, a quantity changed, and a storage
        /// hint, each with its own args type.
        /// </summary>
        EventObject<NewUserItemAddedEventArgs> _NewUserItemAdded;

        EventObject<UserItemQuantityChangedEventArgs> _UserItemQuantityChanged;

        EventObject<UserItemStorageHintEventArgs> _UserItemStorageHint;

        #region User Factory Slot

        /// <summary>
        /// Factory slot events separate adding, updating and collecting a slot, plus updates to a
        /// factory item.
        /// </summary>
        EventObject<UserFactorySlotAddedEventArgs> _UserFactorySlotAdded;

        EventObject<UserFactorySlotUpdatedEventArgs> _UserFactorySlotUpdated;

        EventObject<UserFactorySlotCollectedEventArgs> _UserFactorySlotCollected;

        EventObject<UserFactoryItemUpdatedEventArgs> _UserFactoryItemUpdated;
        #endregion

        #region User Order

        /// <summary>
        /// Order events cover single item orders (added, dropped, completed) and board orders
        /// (generated, removed, rechanged).
        /// </summary>
        EventObject<UserItemOrderAddedEventArgs> _UserItemOrderAdded;

        EventObject<UserItemOrderDroppedEventArgs> _UserItemOrderDropped;

        EventObject<UserItemOrderCompletedEventArgs> _UserItemOrderCompleted;

        EventObject<UserBoardOrderGeneratedEventArgs> _UserBoardOrderGenerated;

        EventObject<UserBoardOrderRemovedEventArgs> _UserBoardOrderRemoved;

        EventObject<UserBoardOrderRechangedEventArgs> _UserBoardOrderRechanged;
        #endregion

        #region User Market Slot

        EventObject<UserMarketSlotUpdatedEventArgs> _UserMarketSlotUpdated;

        EventObject<UserMarketSlotCollectedEventArgs> _UserMarketSlotCollected;
        #endregion


        /// <summary>
        /// _itemList pairs item definitions with the player's holdings in _userItemList.
        /// GetUserItemList yields IEnumerable, so its result needs converting before it can fill
        /// the observable field.
        /// </summary>
        IEnumerable<Item> _itemList;
        ObservableCollection<UserItem> _userItemList;

        IEnumerable<FactorySlot> _factorySlotList;
        /// <summary>
        /// _userFactorySlotList is an ICollection, matching what GetUserFactorySlotList returns,
        /// unlike the observable order and factory item lists that follow.
        /// </summary>
        ICollection<UserFactorySlot> _userFactorySlotList;

        IEnumerable<ItemCraftRecipe> _itemCraftRecipeList;
        IEnumerable<ItemCraftMaterial> _itemCraftMaterialList;
        ObservableCollection<UserItemOrder> _userItemOrderList;
        ObservableCollection<UserFactoryItem> _userFactoryItemList;

        IEnumerable<MarketSlot> _marketSlotList;
        /// <summary>
        /// _userMarketSlotList is an ObservableCollection, but GetUserMarketSlotList returns
        /// ICollection. Its result has to be copied into a new ObservableCollection, unless it
        /// already is one, before it can be stored here.
        /// </summary>
        ObservableCollection<UserMarketSlot> _userMarketSlotList;
        IEnumerable<MarketHotItem> _marketHotItemList;
        IEnumerable<TimeLimitOrdersNoun> _timeLimitOrdersNounList;

        /// <summary>
        /// Board orders are observable player records. The rare and expansion drop item tables are
        /// read-only, one set for each kind of drop.
        /// </summary>
        ObservableCollection<UserBoardOrder> _userBoardOrderList;
        IEnumerable<LevelRareDropItem> _levelRareDropItemList;
        IEnumerable<LevelExpansionDropItem> _levelExpansionDropItemList;

        /// <summary>
        /// _orderBoatList is a read-only sequence of OrderBoat, and no abstract getter in this
        /// class returns that type.
        /// </summary>
        IEnumerable<OrderBoat> _orderBoatList;
        #endregion

        #region Quests

        /// <summary>
        /// Quest events follow a quest from being added through progressing, finishing and being
        /// rewarded. Separate events cover the read, currency and item requirements, reading a new
        /// quest, an Imo trigger and a finished map cutscene group.
        /// </summary>
        EventObject<UserQuestReadRequirementCompletedEventArgs> _UserQuestReadRequirementCompleted;

        EventObject<UserQuestCurrencyRequirementCompletedEventArgs> _UserQuestCurrencyRequirementCompleted;

        EventObject<UserQuestItemRequirementUpdatedEventArgs> _UserQuestItemRequirementUpdated;

        EventObject<UserQuestAddedEventArgs> _UserQuestAdded;

        EventObject<UserQuestProgressedEventArgs> _UserQuestProgressed;

        EventObject<UserQuestFinishedEventArgs> _UserQuestFinished;

        EventObject<UserQuestRewardedEventArgs> _UserQuestRewarded;

        EventObject<NewQuestReadEventArgs> _NewQuestRead;

        EventObject<NewQuestImoTriggeredEventArgs> _NewQuestImoTriggered;

        EventObject<MapCutsceneGroupFinishedEventArgs> _mapCutsceneGroupFinished;


        /// <summary>
        /// _userQuestList and _visibleUserQuestList share the UserQuest element type, so one
        /// UserQuest object can sit in both. Removing it from one collection leaves it in the
        /// other, so the two lists have to be kept in step by hand.
        /// </summary>
        IEnumerable<Quest> _questList;
        ObservableCollection<UserQuest> _userQuestList;
        ObservableCollection<UserQuest> _visibleUserQuestList;
        IEnumerable<QuestPrerequisite> _questPrerequisiteList;
        IEnumerable<QuestStructureRequirement> _questStructureRequirementList;
        /// <summary>
        /// The per-user requirement lists (structure, remove, read, move, Imo) are observable.
        /// Their definition counterparts are read-only sequences filled from the paired getters.
        /// </summary>
        ObservableCollection<UserQuestStructureRequirement> _userQuestStructureRequirementList;
        IEnumerable<QuestRemoveRequirement> _questRemoveRequirementList;
        ObservableCollection<UserQuestRemoveRequirement> _userQuestRemoveRequirementList;
        IEnumerable<QuestReadRequirement> _questReadRequirementList;
        ObservableCollection<UserQuestReadRequirement> _userQuestReadRequirementList;
        /// <summary>
        /// _userQuestMoveRequirementList has no QuestMoveRequirement field next to it, though
        /// GetQuestMoveRequirementList still supplies that type.
        /// </summary>
        ObservableCollection<UserQuestMoveRequirement> _userQuestMoveRequirementList;
        IEnumerable<QuestTileGroupRequirement> _questTileGroupRequirementList;
        IEnumerable<QuestImoRequirement> _questImoRequirementList;
        ObservableCollection<UserQuestImoRequirement> _userQuestImoRequirementList;
        IEnumerable<QuestItemReward> _questItemRewardList;
        /// <summary>
        /// Dialog groups, dialogs, map cutscenes, Imo triggers and Imo spots are read-only tables
        /// loaded once through their getters.
        /// </summary>
        IEnumerable<DialogGroup> _dialogGroupList;
        IEnumerable<Dialog> _dialogList;
        IEnumerable<MapCutscene> _mapCutsceneList;
        IEnumerable<ImoTrigger> _imoTriggerList;
        IEnumerable<ImoSpot> _imoSpotList;

        #endregion

        #region Dynamic Quests

        /// <summary>
        /// Dynamic quest events mirror the regular quest ones (added, finished, rewarded, read).
        /// The InitialSelbeTia pair reports finishing and rewarding those quests separately.
        /// </summary>
        EventObject<UserDynamicQuestAddedEventArgs> _UserDynamicQuestAdded;

        EventObject<UserDynamicQuestFinishedEventArgs> _UserDynamicQuestFinished;

        EventObject<UserDynamicQuestRewardedEventArgs> _UserDynamicQuestRewarded;

        EventObject<InitialSelbeTiaQuestFinishedEventArgs> _InitialSelbeTiaQuestFinished;

        EventObject<InitialSelbeTiaQuestRewardedEventArgs> _InitialSelbeTiaQuestRewarded;

        EventObject<NewDynamicQuestReadEventArgs> _NewDynamicQuestRead;

        IEnumerable<DynamicQuest> _dynamicQuestList;
        IEnumerable<DynamicQuestTemplate> _dynamicQuestTemplateList;
        /// <summary>
        /// As with regular quests, _userDynamicQuestList and _visibleUserDynamicQuestList are two
        /// independent collections. An item added to one does not appear in the other.
        /// </summary>
        ObservableCollection<UserDynamicQuest> _userDynamicQuestList;
        ObservableCollection<UserDynamicQuest> _visibleUserDynamicQuestList;
        #endregion


        #region Tutorial

        /// <summary>
        /// _userTutorialStateChanged is the only tutorial event; the tutorial data fields follow
        /// below.
        /// </summary>
        EventObject<UserTutorialStateChangedEventArgs> _userTutorialStateChanged;

        #endregion

        IEnumerable<TutorialPrerequisite> _tutorialPrerequisiteList;
        ObservableCollection<UserTutorial> _userTutorialList;
        IEnumerable<TutorialDialog> _tutorialDialogList;
        /// <summary>
        /// Both SelbeTia quest lists are List&lt;ClientQuestData&gt; from EvdaFen.SelbeTia. They
        /// allow indexing and in-place edits, but raise no change notification.
        /// </summary>
        List<EvdaFen.SelbeTia.ClientQuestData> _initialSelbeTiaQuestList;
        List<EvdaFen.SelbeTia.ClientQuestData> _targetSelbeTiaQuestList;
        EvdaFen.SelbeTia.CrossPromoService _crossPromoService;
        /// <summary>
        /// _sessionConfig is a sequence of SessionConfig records even though its name is singular.
        /// The single current one is held separately in currentSessionConfig.
        /// </summary>
        IEnumerable<SessionConfig> _sessionConfig;
        ObservableCollection<UserStructureSession> _userStructureSessionList;

        #region Slot Machine
        /// <summary>
        /// Payouts, buy-ins and multipliers each have a full list plus left, center and right lists
        /// of the same element type, all List&lt;T&gt;, so entries can be read by index. Indexing
        /// into an empty list throws ArgumentOutOfRangeException.
        /// </summary>
        List<SlotMachinePayout> _slotMachinePayoutList;

        List<SlotMachinePayout> _leftSlotMachinePayoutList;
        List<SlotMachinePayout> _centerSlotMachinePayoutList;
        List<SlotMachinePayout> _rightSlotMachinePayoutList;

        List<SlotMachineBuyin> _slotMachineBuyinList;

        List<SlotMachineBuyin> _leftSlotBuyinList;
        List<SlotMachineBuyin> _centerSlotBuyinList;
        List<SlotMachineBuyin> _rightSlotBuyinList;

        /// <summary>
        /// The multiplier lists follow the same layout: one full list and three positional lists.
        /// </summary>
        List<SlotMachineMultiplier> _slotMachineMultiplierList;

        List<SlotMachineMultiplier> _leftSlotMultiplierList;
        List<SlotMachineMultiplier> _centerSlotMultiplierList;
        List<SlotMachineMultiplier> _rightSlotMultiplierList;

        #endregion

        #region Build Mode

        #region Activity Properties

        /// <summary>
        /// Structure events cover building, upgrading, coin collection changes, searching, resource
        /// deduction, moving, removing, unlocking, spot updates and removal of a new-structure
        /// record.
        /// </summary>
        EventObject<UserStructureBuiltEventArgs> _UserStructureBuilt;

        EventObject<UserStructureUpgradedEventArgs> _UserStructureUpgraded;

        EventObject<UserStructureCollectCoinChangedEventArgs> _UserStructureCollectCoinChanged;

        EventObject<UserStructureSearchedEventArgs> _UserStructureSearched;

        EventObject<UserStructureResourceDeductedEventArgs> _UserStructureResourceDeducted;

        EventObject<UserStructureMovedEventArgs> _UserStructureMoved;

        EventObject<UserStructureRemovedEventArgs> _UserStructureRemoved;

        EventObject<UserStructureUnlockedEventArgs> _UserStructureUnlocked;

        EventObject<UserStructureSpotUpdatedEventArgs> _UserStructureSpotUpdated;

        EventObject<UserNewStructureRecordRemovedEventArgs> _UserNewStructureRecordRemoved;

        /// <summary>
        /// _structureConfig is a single object, not a sequence, and stays null until it is assigned
        /// from GetStructureConfig.
        /// </summary>
        StructureConfig _structureConfig;
        IEnumerable<Structure> _structureList;
        IEnumerable<StructureBoost> _structureBoostList;
        ObservableCollection<UserStructureBoost> _userStructureBoostList;
        IEnumerable<StructureBoostItem> _structureBoostItemList;
        IEnumerable<StructureRating> _structureRatingList;

        /// <summary>
        /// _iUserStructureList and _visibleUserStructureList are typed by the IUserStructure
        /// interface, while _userStructureList holds the concrete UserStructure. Only a
        /// UserStructure that implements the interface can also sit in the first two.
        /// </summary>
        ObservableCollection<IUserStructure> _iUserStructureList;
        ObservableCollection<IUserStructure> _visibleUserStructureList;
        ObservableCollection<UserStructure> _userStructureList;
        IEnumerable<ItemRequirement> _itemRequirementList;
        IEnumerable<QuestRequirement> _questRequirementList;

        IEnumerable<ResourceItem> _resourceItemList;
        IEnumerable<ResourceRareItem> _resourceRareItemList;
        IEnumerable<ResourceDropSequence> _resourceDropSequenceList;
        IEnumerable<ResourceDropChanceZone> _resourceDropChanceZoneList;
        /// <summary>
        /// Only the player-side drop chance zones for resources and obstacles are observable; the
        /// sequences and zone definitions around them are read-only.
        /// </summary>
        ObservableCollection<UserResourceDropChanceZone> _userResourceDropChanceZoneList;
        IEnumerable<ObstacleExpansionItem> _obstacleExpansionItemList;
        IEnumerable<ObstacleDropSequence> _obstacleDropSequenceList;
        IEnumerable<ObstacleDropChanceZone> _obstacleDropChanceZoneList;
        ObservableCollection<UserObstacleDropChanceZone> _userObstacleDropChanceZoneList;
        IEnumerable<StorageCapacityRating> _storageCapacityRatingList;
        IEnumerable<StorageItemRequirement> _storageItemRequirementList;
        /// <summary>
        /// _userStructureSpotList is observable, so adding or removing a spot notifies bound views.
        /// </summary>
        ObservableCollection<UserStructureSpot> _userStructureSpotList;
        IEnumerable<StructureMaxCount> _structureMaxCountList;
        IEnumerable<StructureBuildCost> _structureBuildCostList;

        /// <summary>
        /// New-structure records and locked user structures are both observable lists of player
        /// data.
        /// </summary>
        ObservableCollection<UserNewStructureRecord> _userNewStructureRecordList;
        ObservableCollection<LockedUserStructure> _lockedUserStructureList;

        #endregion

        #region Tile Group
        /// <summary>
        /// _UserTileGroupUnlocked is the only tile group event. The tile and tile group data follow
        /// below.
        /// </summary>
        EventObject<UserTileGroupUnlockedEventArgs> _UserTileGroupUnlocked;

        IEnumerable<UserTile> _userTileList;
        /// <summary>
        /// Each int key maps to a list of UserTile, so one key holds many tiles. Reading a key that
        /// is not present through the Dictionary indexer throws KeyNotFoundException, while
        /// TryGetValue returns false instead.
        /// </summary>
        Dictionary<int, IList<UserTile>> _tileGroupIdToUserTileDictionary;
        IEnumerable<TileType> _tileTypeList;
        IEnumerable<TileGroup> _tileGroupList;
        /// <summary>
        /// _tileGroupDictionary and _userTileGroupDictioanry give constant-time lookup by int next
        /// to the _tileGroupList and _userTileGroupList collections. The dictionaries are separate
        /// objects, so adding to a list does not update the matching dictionary.
        /// </summary>
        Dictionary<int, TileGroup> _tileGroupDictionary;
        /// <summary>
        /// This map is typed as IDictionary&lt;int, int&gt;, so any implementation can be assigned,
        /// and each key maps to exactly one int value.
        /// </summary>
        IDictionary<int, int> _lockedUserStructureTileGroupDictionary;
        ObservableCollection<UserTileGroup> _userTileGroupList;
        Dictionary<int, UserTileGroup> _userTileGroupDictioanry;
        IEnumerable<AdjacentTileGroup> _adjacentTileGroupList;
        IEnumerable<TileGroupItemRequirement> _tileGroupItemRequirementList;
        #endregion

        #endregion

        #region General

        /// <summary>
        /// _userData is a single UserData object filled from GetUserData and is null until it is
        /// assigned.
        /// </summary>
        UserData _userData;


        #region level
        /// <summary>
        /// _userLevelUp is the one level event, carrying UserLevelUpEventArgs.
        /// </summary>
        EventObject<UserLevelUpEventArgs> _userLevelUp;
        #endregion

        #region Vehicle
        /// <summary>
        /// _zoomAmountSet is explicitly false, the same as the bool default.
        /// _currentCameraZoomAmount starts at 0f, so the float alone cannot tell 0f apart from
        /// never set; the flag beside it can carry that.
        /// </summary>
        private bool _zoomAmountSet = false;
        private float _currentCameraZoomAmount;
        private bool _isCameraZoomed;

        /// <summary>
        /// Vehicle events report spawning and leaving.
        /// </summary>
        EventObject<VehicleSpawnedEventArgs> _VehicleSpawned;

        EventObject<VehicleLeaveEventArgs> _VehicleLeave;
        #endregion

        #region Guest
        EventObject<GuestSpawnedEventArgs> _GuestSpawned;
        #endregion
        #region Level
        /// <summary>
        /// _levelConfigList is a read-only table of LevelConfig from GetLevelConfigList.
        /// </summary>
        IEnumerable<LevelConfig> _levelConfigList;

        #endregion
        #region Iap
        /// <summary>
        /// _userConfig holds a GeneralConfig, the type that GetGeneralConfig returns.
        /// </summary>
        GeneralConfig _userConfig;
        IEnumerable<IapProduct> _iapProductList;
        /// <summary>
        /// IAP, income and storage records are List&lt;T&gt;, so they support in-place edits and
        /// indexing without change notification.
        /// </summary>
        List<UserIapRecord> _userIapRecordList;

        #endregion

        #region Income
        List<UserIncomeRecord> _userIncomeRecordList;
        #endregion

        #region Storage
        List<UserStorageRecord> _userStorageRecordList;


        #endregion
        #region HomeView
        IEnumerable<LevelBundleMapping> _levelBundleMappingList;

        /// <summary>
        /// LastBuildPanelDragPanelOffset is a public mutable field. Any caller can write it, and as
        /// a field it never raises PropertyChanged.
        /// </summary>
        public float LastBuildPanelDragPanelOffset;

        /// <summary>
        /// _lastSelectedItemDictionary maps one int to one int. Writing an existing key with the
        /// indexer replaces its value, while Add with a duplicate key throws ArgumentException.
        /// </summary>
        Dictionary<int, int> _lastSelectedItemDictionary;


        #endregion

        #region DailyActicityView
        IEnumerable<LevelDailyBonus> _levelDailyBonusList;
        #endregion

        #region VehicleListView
        /// <summary>
        /// _vehicleList is a read-only table of Vehicle from GetVehicleList.
        /// </summary>
        IEnumerable<Vehicle> _vehicleList;
        #endregion

        #endregion

        #region services
        /// <summary>
        /// Services are typed by interface, so any implementation can be assigned. _connection uses
        /// the SQLite ISQLiteConnection interface.
        /// </summary>
        IUnitOfWork _unitOfWork;
        SQLite.ISQLiteConnection _connection;
        IStatisticsService _iStatisticsService;
        IVoiceOverService _iVoiceOverService;
        #endregion

        #region mvvm Plugin
        /// <summary>
        /// _iMvxSound is the sound service from the MvvmCross Sound plugin.
        /// </summary>
        IMvxSound _iMvxSound;
        #endregion

        #region Preload
        /// <summary>
        /// _preloadPropertyList holds PropertyInfo objects from System.Reflection. A value is read
        /// through one with GetValue on the owning instance.
        /// </summary>
        private List<PropertyInfo> _preloadPropertyList;
        #endregion

        #region session
        /// <summary>
        /// _gameProgressLastEvaluatedGameTime stores a float time. DiffTime is public and writable
        /// by any caller, and neither field raises change notifications.
        /// </summary>
        float _gameProgressLastEvaluatedGameTime;
        public float DiffTime;
        /// <summary>
        /// SessionConfigIndex defaults to 0 and currentSessionConfig to null. Both are private
        /// despite SessionConfigIndex using the casing of a public member.
        /// </summary>
        int SessionConfigIndex;
        SessionConfig currentSessionConfig;
        #endregion

        #endregion

        #region Private Methods and Operators

        #region Data
        /// <summary>
        /// Every Get member that follows is protected abstract, so a concrete subclass must
        /// override all of them before it compiles, and each override decides where its data comes
        /// from. The field types above show what shape each result is stored in.
        /// </summary>
        protected abstract IEnumerable<Achievement> GetAchievementList();
        protected abstract IEnumerable<DB.Animation> GetAnimationList();
        protected abstract IEnumerable<PanelAnimation> GetPanelAnimationList();
        protected abstract IEnumerable<Character> GetCharacterList();
        protected abstract IEnumerable<UserCharacter> GetUserCharacterList();
        protected abstract IEnumerable<Asset> GetAssetList();
        #endregion

        #region Guest
        /// <summary>
        /// Guest getters return sequences for definitions and player records alike, including those
        /// stored in observable fields, which then need converting.
        /// </summary>
        protected abstract IEnumerable<GuestBudget> GetGuestBudgetList();
        protected abstract IEnumerable<GuestInteraction> GetGuestInteractionList();
        protected abstract IEnumerable<UniqueGuestDesire> GetUniqueGuestDesireList();
        protected abstract IEnumerable<UserUnlockedUniqueGuestRecord> GetUserUnlockedUniqueGuestRecordList();
        protected abstract IEnumerable<GuestExpansionItem> GetGuestExpansionItemList();
        protected abstract IEnumerable<GuestDropSequence> GetGuestDropSequenceList();
        protected abstract IEnumerable<GuestDropChanceZone> GetGuestDropChanceZoneList();
        protected abstract IEnumerable<UniqueGuestDropChanceZone> GetUniqueGuestDropChanceZoneList();
        protected abstract IEnumerable<UserUniqueGuestDropChanceZone> GetUserUniqueGuestDropChanceZoneList();
        protected abstract IEnumerable<GuestQuestRequirement> GetGuestQuestRequirementList();
        protected abstract IEnumerable<UniqueGuestTrigger> GetUniqueGuestTriggerList();
        #endregion

        #region Facility event
        /// <summary>
        /// The user facility event getter returns ICollection, so the caller can add to or remove
        /// from the returned collection.
        /// </summary>
        protected abstract IEnumerable<FacilityEvent> GetFacilityEventList();
        protected abstract ICollection<UserFacilityEvent> GetUserFacilityEventList();
        #endregion

        #region Items
        protected abstract IEnumerable<Item> GetItemList();
        protected abstract IEnumerable<UserItem> GetUserItemList();
        protected abstract IEnumerable<FactorySlot> GetFactorySlotList();
        /// <summary>
        /// GetUserFactorySlotList and GetUserMarketSlotList return ICollection, while the other
        /// item getters return IEnumerable.
        /// </summary>
        protected abstract ICollection<UserFactorySlot> GetUserFactorySlotList();
        protected abstract IEnumerable<ItemCraftRecipe> GetItemCraftRecipeList();
        protected abstract IEnumerable<ItemCraftMaterial> GetItemCraftMaterialList();
        protected abstract IEnumerable<UserItemOrder> GetUserItemOrderList();
        protected abstract IEnumerable<UserFactoryItem> GetUserFactoryItemList();
        protected abstract IEnumerable<MarketSlot> GetMarketSlotList();
        protected abstract ICollection<UserMarketSlot> GetUserMarketSlotList();
        protected abstract IEnumerable<MarketHotItem> GetMarketHotItemList();
        protected abstract IEnumerable<TimeLimitOrdersNoun> GetTimeLimitOrdersNounList();
        protected abstract IEnumerable<UserBoardOrder> GetUserBoardOrderList();
        protected abstract IEnumerable<LevelRareDropItem> GetLevelRareDropItemList();
        protected abstract IEnumerable<LevelExpansionDropItem> GetLevelExpansionDropItemList();
        /// <summary>
        /// GetUserRareItemRewardList and GetUserExpansionItemReward have no matching field above,
        /// so their records go straight to whoever calls them.
        /// </summary>
        protected abstract IEnumerable<UserRareItemReward> GetUserRareItemRewardList();
        protected abstract IEnumerable<UserExpansionItemReward> GetUserExpansionItemReward();
        #endregion

        #region Quest
        /// <summary>
        /// Definition and per-user getters come in pairs, such as GetQuestReadRequirementList with
        /// GetUserQuestReadRequirementList. The currency, item, event and storage requirement
        /// getters have no matching field above.
        /// </summary>
        protected abstract IEnumerable<Quest> GetQuestList();
        protected abstract IEnumerable<UserQuest> GetUserQuestList();
        protected abstract IEnumerable<QuestPrerequisite> GetQuestPrerequisiteList();
        protected abstract IEnumerable<QuestStructureRequirement> GetQuestStructureRequirementList();
        protected abstract IEnumerable<UserQuestStructureRequirement> GetUserQuestStructureRequirementList();
        protected abstract IEnumerable<QuestRemoveRequirement> GetQuestRemoveRequirementList();
        protected abstract IEnumerable<UserQuestRemoveRequirement> GetUserQuestRemoveRequirementList();
        protected abstract IEnumerable<QuestReadRequirement> GetQuestReadRequirementList();
        protected abstract IEnumerable<UserQuestReadRequirement> GetUserQuestReadRequirementList();
        protected abstract IEnumerable<QuestCurrencyRequirement> GetQuestCurrencyRequirementList();
        protected abstract IEnumerable<UserQuestCurrencyRequirement> GetUserQuestCurrencyRequirementList();
        protected abstract IEnumerable<QuestItemRequirement> GetQuestItemRequirementList();
        protected abstract IEnumerable<UserQuestItemRequirement> GetUserQuestItemRequirementList();
        protected abstract IEnumerable<QuestEventRequirement> GetQuestEventRequirementList();
        protected abstract IEnumerable<UserQuestEventRequirement> GetUserQuestEventRequirementList();
        protected abstract IEnumerable<QuestStorageRequirement> GetQuestStorageRequirementList();
        protected abstract IEnumerable<QuestMoveRequirement> GetQuestMoveRequirementList();
        protected abstract IEnumerable<UserQuestMoveRequirement> GetUserQuestMoveRequirementList();
        protected abstract IEnumerable<QuestTileGroupRequirement> GetQuestTileGroupRequirementList();
        protected abstract IEnumerable<QuestImoRequirement> GetQuestImoRequirementList();
        protected abstract IEnumerable<UserQuestImoRequirement> GetUserQuestImoRequirementList();
        protected abstract IEnumerable<QuestItemReward> GetQuestItemRewardList();
        protected abstract IEnumerable<DialogGroup> GetDialogGroupList();
        protected abstract IEnumerable<Dialog> GetDialogList();
        protected abstract IEnumerable<MapCutscene> GetMapCutsceneList();
        protected abstract IEnumerable<ImoTrigger> GetImoTriggerList();
        protected abstract IEnumerable<ImoSpot> GetImoSpotList();
        #endregion

        #region Dynamic Quest
        /// <summary>
        /// Dynamic quest getters supply definitions, templates and the player's dynamic quests.
        /// </summary>
        protected abstract IEnumerable<DynamicQuest> GetDynamicQuestList();
        protected abstract IEnumerable<DynamicQuestTemplate> GetDynamicQuestTemplateList();
        protected abstract IEnumerable<UserDynamicQuest> GetUserDynamicQuestList();
        #endregion

        #region Tutorial
        /// <summary>
        /// Tutorial getters supply prerequisites, the player's tutorial records and tutorial
        /// dialogs.
        /// </summary>
        protected abstract IEnumerable<TutorialPrerequisite> GetTutorialPrerequisiteList();
        protected abstract IEnumerable<UserTutorial> GetUserTutorialList();
        protected abstract IEnumerable<TutorialDialog> GetTutorialDialogList();
        #endregion

        #region Slot Machine
        /// <summary>
        /// These getters return IEnumerable, while the slot machine fields are List&lt;T&gt;, so a
        /// result has to be copied, for example with new List&lt;SlotMachinePayout&gt;(sequence),
        /// before it can be stored.
        /// </summary>
        protected abstract IEnumerable<SlotMachinePayout> GetSlotMachinePayoutList();
        protected abstract IEnumerable<SlotMachineBuyin> GetSlotMachineBuyinList();
        protected abstract IEnumerable<SlotMachineMultiplier> GetSlotMachineMultiplierList();
        #endregion

        #region Build Mode
        /// <summary>
        /// GetStructureConfig returns a single object, and the build mode getters after it return
        /// sequences.
        /// </summary>
        protected abstract StructureConfig GetStructureConfig();
        protected abstract IEnumerable<Structure> GetStructureList();
        protected abstract IEnumerable<StructureBoost> GetStructureBoostList();
        protected abstract IEnumerable<UserStructureBoost> GetUserStructureBoostList();
        protected abstract IEnumerable<StructureBoostItem> GetStructureBoostItemList();
        protected abstract IEnumerable<StructureRating> GetStructureRatingList();
        protected abstract IEnumerable<UserStructure> GetUserStructureList();
        protected abstract IEnumerable<ItemRequirement> GetItemRequirementList();
        protected abstract IEnumerable<QuestRequirement> GetQuestRequirementList();
        protected abstract IEnumerable<ResourceItem> GetResourceItemList();
        protected abstract IEnumerable<ResourceRareItem> GetResourceRareItemList();
        protected abstract IEnumerable<ResourceDropSequence> GetResourceDropSequenceList();
        protected abstract IEnumerable<ResourceDropChanceZone> GetResourceDropChanceZoneList();
        protected abstract IEnumerable<UserResourceDropChanceZone> GetUserResourceDropChanceZoneList();
        protected abstract IEnumerable<ObstacleExpansionItem> GetObstacleExpansionItemList();
        protected abstract IEnumerable<ObstacleDropSequence> GetObstacleDropSequenceList();
        protected abstract IEnumerable<ObstacleDropChanceZone> GetObstacleDropChanceZoneList();
        protected abstract IEnumerable<UserObstacleDropChanceZone> GetUserObstacleDropChanceZoneList();
        protected abstract IEnumerable<StorageCapacityRating> GetStorageCapacityRatingList();
        protected abstract IEnumerable<StorageItemRequirement> GetStorageItemRequirementList();
        protected abstract IEnumerable<UserStructureSpot> GetUserStructureSpotList();
        protected abstract IEnumerable<StructureMaxCount> GetStructureMaxCountList();
        protected abstract IEnumerable<StructureBuildCost> GetStructureBuildCostList();
        protected abstract IEnumerable<UserNewStructureRecord> GetUserNewStructureRecordList();
        protected abstract IEnumerable<LockedUserStructure> GetLockedUserStructureList();
        #endregion

        #region Tile Group
        protected abstract IEnumerable<UserTile> GetUserTileList();
        protected abstract IEnumerable<TileType> GetTileTypeList();
        protected abstract IEnumerable<TileGroup> GetTileGroupList();

        /// <summary>
        /// Map and tile group sizes are abstract read-only properties, so each subclass fixes its
        /// own dimensions on the X and Z axes.
        /// </summary>
        public abstract int MapSizeX { get; }
        public abstract int MapSizeZ { get; }
        public abstract int TileGroupSizeX { get; }
        public abstract int TileGroupSizeZ { get; }

        protected abstract IEnumerable<UserTileGroup> GetUserTileGroupList();
        protected abstract IEnumerable<AdjacentTileGroup> GetAdjacentTileGroupList();
        protected abstract IEnumerable<TileGroupItemRequirement> GetTileGroupItemRequirementList();
        #endregion

        #region Level
        /// <summary>
        /// GetUserData and GetGeneralConfig return single objects, and the remaining level getters
        /// return sequences.
        /// </summary>
        protected abstract UserData GetUserData();
        protected abstract IEnumerable<LevelConfig> GetLevelConfigList();
        protected abstract GeneralConfig GetGeneralConfig();
        protected abstract IEnumerable<IapProduct> GetIapProductList();
        protected abstract IEnumerable<UserIapRecord> GetUserIapRecordList();
        protected abstract IEnumerable<UserIncomeRecord> GetUserIncomeRecordList();
        protected abstract IEnumerable<UserStorageRecord> GetUserStorageRecordList();
        protected abstract IEnumerable<LevelBundleMapping> GetLevelBundleMappingList();
        /// <summary>
        /// GetDailyBonusList supplies the LevelDailyBonus records that _levelDailyBonusList holds.
        /// </summary>
        protected abstract IEnumerable<LevelDailyBonus> GetDailyBonusList();
        protected abstract IEnumerable<Vehicle> GetVehicleList();
        #endregion

        #endregion
    }
}
