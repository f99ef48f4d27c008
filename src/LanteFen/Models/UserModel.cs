/*
 * Reads the game's data tables into memory for BaseUserModel, and gives fixed map and tile-group
 * sizes. Most overrides run the same one-line query, every row of one table from the inherited
 * Connection ended by ToList, so each call queries again and returns a new list; this class keeps
 * nothing between calls. The character and structure getters instead gather several subtype
 * tables, filter each on a type string and merge them with Union into one base-typed list. Three
 * settings getters read a single row with First. None of the getters checks Connection, so it must
 * be ready before any of them runs.
 */
using LanteFen.Models.DB;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using EvdaFen.Quest;

namespace LanteFen.Models
{
    /// <summary>
    /// Supplies the table reads that BaseUserModel declares as overridable hooks. The class
    /// declares no members for INotifyPropertyChanged or IQuestService, and it is neither abstract
    /// nor partial, so whatever those interfaces require has to come from inherited members. Each
    /// hook's name and return type must match the base declaration exactly for override to compile;
    /// several return ICollection rather than IEnumerable for that reason.
    /// </summary>
    public class UserModel : BaseUserModel, INotifyPropertyChanged, IQuestService
    {
        /// <summary>
        /// Adds no state of its own; all setup happens in the base constructor, which runs before
        /// any override here could be reached.
        /// </summary>
        public UserModel () : base ()
        {
        }

        /// <summary>
        /// The first of many getters built the same way: take the table for one row type from
        /// Connection, run it with ToList and return the result unchanged. No filtering, sorting or
        /// paging happens in these getters, so every row in the table comes back, whatever its
        /// content.
        /// </summary>
        protected override IEnumerable <Achievement> GetAchievementList ()
        {
            // ToList runs the query once and returns a List, so callers can enumerate the result
            // many times without touching Connection again. An empty table gives an empty list,
            // not null, so callers need no null check on these results.
            return Connection.Table <Achievement> ().ToList ();
        }


        protected override IEnumerable <Animation> GetAnimationList ()
        {
            return Connection.Table < Animation > ().ToList ();
        }


        protected override IEnumerable <PanelAnimation> GetPanelAnimationList ()
        {
            return Connection.Table < PanelAnimation > ().ToList ();
        }


        protected override IEnumerable <Character> GetCharacterList ()
        {
            // Builds the character list from three subtype tables in turn: guests, then staff,
            // then imo_character rows, each kept only if its CharacterType string matches its
            // table. Rows whose string does not match are dropped; for example, a Guest row marked
            // "staff" is not in the result, even though the Staff table is read separately. Union
            // keeps the order of its inputs but also removes elements that Character's default
            // equality treats as equal, so a new character subtype needs both a new table clause
            // and a distinct type string.
            return Connection.Table < Guest > ().Where (x => x.CharacterType == "guest").Cast<Character> ().Union (Connection.Table < Staff > ().Where (x => x.CharacterType == "staff").Cast<Character> ()).Union (Connection.Table < ImoCharacter > ().Where (x => x.CharacterType == "imo_character").Cast<Character> ()).ToList ();
        }


        protected override IEnumerable <UserCharacter> GetUserCharacterList ()
        {
            // Returns every UserCharacter row with no join against the character list above;
            // matching these rows to their Character entries is not done in this method.
            return Connection.Table < UserCharacter > ().ToList ();
        }


        protected override IEnumerable <CharacterAsset> GetCharacterAssetList ()
        {
            return Connection.Table < CharacterAsset > ().ToList ();
        }


        protected override IEnumerable <Asset> GetAssetList ()
        {
            return Connection.Table < Asset > ().ToList ();
        }

        protected override IEnumerable <GuestBudget> GetGuestBudgetList ()
        {
            return Connection.Table < GuestBudget > ().ToList ();
        }


        protected override IEnumerable <UniqueGuestDesire> GetUniqueGuestDesireList ()
        {
            return Connection.Table < UniqueGuestDesire > ().ToList ();
        }


        protected override IEnumerable <UserUnlockedUniqueGuestRecord> GetUserUnlockedUniqueGuestRecordList ()
        {
            return Connection.Table < UserUnlockedUniqueGuestRecord > ().ToList ();
        }


        protected override IEnumerable <GuestExpansionItem> GetGuestExpansionItemList ()
        {
            return Connection.Table < GuestExpansionItem > ().ToList ();
        }


        protected override IEnumerable <GuestDropSequence> GetGuestDropSequenceList ()
        {
            return Connection.Table < GuestDropSequence > ().ToList ();
        }


        protected override IEnumerable <GuestDropChanceZone> GetGuestDropChanceZoneList ()
        {
            return Connection.Table < GuestDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <UniqueGuestDropChanceZone> GetUniqueGuestDropChanceZoneList ()
        {
            return Connection.Table < UniqueGuestDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <UserUniqueGuestDropChanceZone> GetUserUniqueGuestDropChanceZoneList ()
        {
            return Connection.Table < UserUniqueGuestDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <GuestQuestRequirement> GetGuestQuestRequirementList ()
        {
            return Connection.Table < GuestQuestRequirement > ().ToList ();
        }


        protected override IEnumerable <UniqueGuestTrigger> GetUniqueGuestTriggerList ()
        {
            return Connection.Table < UniqueGuestTrigger > ().ToList ();
        }


        protected override IEnumerable <GuestInteraction> GetGuestInteractionList ()
        {
            return Connection.Table < GuestInteraction > ().ToList ();
        }


        protected override IEnumerable <FacilityEvent> GetFacilityEventList ()
        {
            return Connection.Table < FacilityEvent > ().ToList ();
        }


        /// <summary>
        /// Declared as ICollection to match the base hook, so callers may Add or Remove on the
        /// returned List. Those edits change only the in-memory list; nothing in this method writes
        /// them back through Connection, and the next call reads the table fresh.
        /// </summary>
        protected override ICollection <UserFacilityEvent> GetUserFacilityEventList ()
        {
            return Connection.Table < UserFacilityEvent > ().ToList ();
        }


        protected override IEnumerable <Item> GetItemList ()
        {
            return Connection.Table < Item > ().ToList ();
        }


        protected override IEnumerable <UserItem> GetUserItemList ()
        {
            return Connection.Table < UserItem > ().ToList ();
        }


        protected override IEnumerable <ItemCraftRecipe> GetItemCraftRecipeList ()
        {
            return Connection.Table < ItemCraftRecipe > ().ToList ();
        }


        protected override IEnumerable <ItemCraftMaterial> GetItemCraftMaterialList ()
        {
            return Connection.Table < ItemCraftMaterial > ().ToList ();
        }


        protected override IEnumerable <UserItemOrder> GetUserItemOrderList ()
        {
            return Connection.Table < UserItemOrder > ().ToList ();
        }


        protected override IEnumerable <UserFactoryItem> GetUserFactoryItemList ()
        {
            return Connection.Table < UserFactoryItem > ().ToList ();
        }


        protected override IEnumerable <FactorySlot> GetFactorySlotList ()
        {
            return Connection.Table < FactorySlot > ().ToList ();
        }


        /// <summary>
        /// Same ICollection contract as the facility-event getter: changes to the returned List
        /// stay in memory and a later call returns a new list built from the table.
        /// </summary>
        protected override ICollection <UserFactorySlot> GetUserFactorySlotList ()
        {
            return Connection.Table < UserFactorySlot > ().ToList ();
        }


        protected override IEnumerable <MarketSlot> GetMarketSlotList ()
        {
            return Connection.Table < MarketSlot > ().ToList ();
        }


        protected override ICollection <UserMarketSlot> GetUserMarketSlotList ()
        {
            // The third getter with an ICollection result; as with the other two, changes to the
            // list are not written back by this class.
            return Connection.Table < UserMarketSlot > ().ToList ();
        }

        protected override IEnumerable <MarketHotItem> GetMarketHotItemList ()
        {
            return Connection.Table < MarketHotItem > ().ToList ();
        }

        protected override IEnumerable <UserBoardOrder> GetUserBoardOrderList ()
        {
            return Connection.Table < UserBoardOrder > ().ToList ();
        }


        protected override IEnumerable <TimeLimitOrdersNoun> GetTimeLimitOrdersNounList ()
        {
            return Connection.Table < TimeLimitOrdersNoun > ().ToList ();
        }

        protected override IEnumerable <LevelRareDropItem> GetLevelRareDropItemList ()
        {
            return Connection.Table < LevelRareDropItem > ().ToList ();
        }


        protected override IEnumerable <LevelExpansionDropItem> GetLevelExpansionDropItemList ()
        {
            return Connection.Table < LevelExpansionDropItem > ().ToList ();
        }

        protected override IEnumerable <UserRareItemReward> GetUserRareItemRewardList ()
        {
            return Connection.Table < UserRareItemReward > ().ToList ();
        }

        /// <summary>
        /// Unlike its neighbours this hook's name has no List suffix, but it follows the same query
        /// pattern; the name must stay as it is to keep matching the base declaration.
        /// </summary>
        protected override IEnumerable <UserExpansionItemReward> GetUserExpansionItemReward ()
        {
            return Connection.Table < UserExpansionItemReward > ().ToList ();
        }

        protected override IEnumerable <Quest> GetQuestList ()
        {
            // Quest definitions and UserQuest rows are read by separate getters, and neither joins
            // the other, so each list holds exactly what its own table contains.
            return Connection.Table < Quest > ().ToList ();
        }


        protected override IEnumerable <UserQuest> GetUserQuestList ()
        {
            return Connection.Table < UserQuest > ().ToList ();
        }


        protected override IEnumerable <QuestPrerequisite> GetQuestPrerequisiteList ()
        {
            return Connection.Table < QuestPrerequisite > ().ToList ();
        }


        protected override IEnumerable <QuestStructureRequirement> GetQuestStructureRequirementList ()
        {
            return Connection.Table < QuestStructureRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestStructureRequirement> GetUserQuestStructureRequirementList ()
        {
            return Connection.Table < UserQuestStructureRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestItemRequirement> GetQuestItemRequirementList ()
        {
            return Connection.Table < QuestItemRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestItemRequirement> GetUserQuestItemRequirementList ()
        {
            return Connection.Table < UserQuestItemRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestRemoveRequirement> GetQuestRemoveRequirementList ()
        {
            return Connection.Table < QuestRemoveRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestRemoveRequirement> GetUserQuestRemoveRequirementList ()
        {
            return Connection.Table < UserQuestRemoveRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestReadRequirement> GetQuestReadRequirementList ()
        {
            return Connection.Table < QuestReadRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestReadRequirement> GetUserQuestReadRequirementList ()
        {
            return Connection.Table < UserQuestReadRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestCurrencyRequirement> GetQuestCurrencyRequirementList ()
        {
            return Connection.Table < QuestCurrencyRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestCurrencyRequirement> GetUserQuestCurrencyRequirementList ()
        {
            return Connection.Table < UserQuestCurrencyRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestEventRequirement> GetQuestEventRequirementList ()
        {
            return Connection.Table < QuestEventRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestEventRequirement> GetUserQuestEventRequirementList ()
        {
            return Connection.Table < UserQuestEventRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestMoveRequirement> GetQuestMoveRequirementList ()
        {
            return Connection.Table < QuestMoveRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestMoveRequirement> GetUserQuestMoveRequirementList ()
        {
            return Connection.Table < UserQuestMoveRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestStorageRequirement> GetQuestStorageRequirementList ()
        {
            return Connection.Table < QuestStorageRequirement > ().ToList ();
        }
        protected override IEnumerable <QuestTileGroupRequirement> GetQuestTileGroupRequirementList ()
        {
            return Connection.Table < QuestTileGroupRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestImoRequirement> GetQuestImoRequirementList ()
        {
            return Connection.Table < QuestImoRequirement > ().ToList ();
        }


        protected override IEnumerable <UserQuestImoRequirement> GetUserQuestImoRequirementList ()
        {
            return Connection.Table < UserQuestImoRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestItemReward> GetQuestItemRewardList ()
        {
            return Connection.Table < QuestItemReward > ().ToList ();
        }


        protected override IEnumerable <DialogGroup> GetDialogGroupList ()
        {
            return Connection.Table < DialogGroup > ().ToList ();
        }


        protected override IEnumerable <LanteFen.Models.DB.Dialog> GetDialogList ()
        {
            // The row type is written with its full namespace so that Dialog resolves to the table
            // class in LanteFen.Models.DB, and not to any type of the same name from the other
            // imported namespaces.
            return Connection.Table <  LanteFen.Models.DB.Dialog> ().ToList ();
        }


        protected override IEnumerable <TutorialPrerequisite> GetTutorialPrerequisiteList ()
        {
            return Connection.Table < TutorialPrerequisite > ().ToList ();
        }


        protected override IEnumerable <UserTutorial> GetUserTutorialList ()
        {
            return Connection.Table < UserTutorial > ().ToList ();
        }


        protected override IEnumerable <TutorialDialog> GetTutorialDialogList ()
        {
            return Connection.Table < TutorialDialog > ().ToList ();
        }


        protected override IEnumerable <MapCutscene> GetMapCutsceneList ()
        {
            return Connection.Table < MapCutscene > ().ToList ();
        }


        protected override IEnumerable <ImoTrigger> GetImoTriggerList ()
        {
            return Connection.Table < ImoTrigger > ().ToList ();
        }


        protected override IEnumerable <ImoSpot> GetImoSpotList ()
        {
            return Connection.Table < ImoSpot > ().ToList ();
        }


        protected override IEnumerable <DynamicQuest> GetDynamicQuestList ()
        {
            return Connection.Table < DynamicQuest > ().ToList ();
        }


        protected override IEnumerable <DynamicQuestTemplate> GetDynamicQuestTemplateList ()
        {
            return Connection.Table < DynamicQuestTemplate > ().ToList ();
        }


        protected override IEnumerable <UserDynamicQuest> GetUserDynamicQuestList ()
        {
            return Connection.Table < UserDynamicQuest > ().ToList ();
        }


        protected override IEnumerable <SlotMachinePayout> GetSlotMachinePayoutList ()
        {
            return Connection.Table < SlotMachinePayout > ().ToList ();
        }


        protected override IEnumerable <SlotMachineBuyin> GetSlotMachineBuyinList ()
        {
            return Connection.Table < SlotMachineBuyin > ().ToList ();
        }


        protected override IEnumerable <SlotMachineMultiplier> GetSlotMachineMultiplierList ()
        {
            return Connection.Table < SlotMachineMultiplier > ().ToList ();
        }


        protected override IEnumerable <Structure> GetStructureList ()
        {
            // Builds the structure list from twelve subtype tables in this order: house, resource,
            // facility, factory, decoration, landmark, pier, imo_structure, obstacle, market,
            // casino, order_board. Each table keeps only rows whose StructureType equals its own
            // string, so a mislabelled row disappears from the result without any error. Union
            // then merges them into one Structure list, keeping input order and dropping elements
            // that Structure's default equality treats as equal. A new structure subtype needs its
            // own clause added to this chain, or its rows never reach the base model.
            return Connection.Table < House > ().Where (x => x.StructureType == "house").Cast<Structure> ().Union (Connection.Table < Resource > ().Where (x => x.StructureType == "resource").Cast<Structure> ()).Union (Connection.Table < Facility > ().Where (x => x.StructureType == "facility").Cast<Structure> ()).Union (Connection.Table < Factory > ().Where (x => x.StructureType == "factory").Cast<Structure> ()).Union (Connection.Table < Decoration > ().Where (x => x.StructureType == "decoration").Cast<Structure> ()).Union (Connection.Table < Landmark > ().Where (x => x.StructureType == "landmark").Cast<Structure> ()).Union (Connection.Table < Pier > ().Where (x => x.StructureType == "pier").Cast<Structure> ()).Union (Connection.Table < ImoStructure > ().Where (x => x.StructureType == "imo_structure").Cast<Structure> ()).Union (Connection.Table < Obstacle > ().Where (x => x.StructureType == "obstacle").Cast<Structure> ()).Union (Connection.Table < Market > ().Where (x => x.StructureType == "market").Cast<Structure> ()).Union (Connection.Table < Casino > ().Where (x => x.StructureType == "casino").Cast<Structure> ()).Union (Connection.Table < OrderBoard > ().Where (x => x.StructureType == "order_board").Cast<Structure> ()).ToList ();
        }

    

        protected override IEnumerable <StructureRating> GetStructureRatingList ()
        {
            return Connection.Table < StructureRating > ().ToList ();
        }


        protected override IEnumerable <UserStructure> GetUserStructureList ()
        {
            return Connection.Table < UserStructure > ().ToList ();
        }


        protected override IEnumerable <ItemRequirement> GetItemRequirementList ()
        {
            return Connection.Table < ItemRequirement > ().ToList ();
        }


        protected override IEnumerable <QuestRequirement> GetQuestRequirementList ()
        {
            return Connection.Table < QuestRequirement > ().ToList ();
        }


        protected override IEnumerable <ResourceItem> GetResourceItemList ()
        {
            return Connection.Table < ResourceItem > ().ToList ();
        }

        protected override IEnumerable <ResourceRareItem> GetResourceRareItemList ()
        {
            return Connection.Table < ResourceRareItem > ().ToList ();
        }


        protected override IEnumerable <ResourceDropSequence> GetResourceDropSequenceList ()
        {
            return Connection.Table < ResourceDropSequence > ().ToList ();
        }


        protected override IEnumerable <ResourceDropChanceZone> GetResourceDropChanceZoneList ()
        {
            return Connection.Table < ResourceDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <UserResourceDropChanceZone> GetUserResourceDropChanceZoneList ()
        {
            return Connection.Table < UserResourceDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <ObstacleExpansionItem> GetObstacleExpansionItemList ()
        {
            return Connection.Table < ObstacleExpansionItem > ().ToList ();
        }


        protected override IEnumerable <ObstacleDropSequence> GetObstacleDropSequenceList ()
        {
            return Connection.Table < ObstacleDropSequence > ().ToList ();
        }


        protected override IEnumerable <ObstacleDropChanceZone> GetObstacleDropChanceZoneList ()
        {
            return Connection.Table < ObstacleDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <UserObstacleDropChanceZone> GetUserObstacleDropChanceZoneList ()
        {
            return Connection.Table < UserObstacleDropChanceZone > ().ToList ();
        }


        protected override IEnumerable <StorageCapacityRating> GetStorageCapacityRatingList ()
        {
            return Connection.Table < StorageCapacityRating > ().ToList ();
        }


        protected override IEnumerable <StorageItemRequirement> GetStorageItemRequirementList ()
        {
            return Connection.Table < StorageItemRequirement > ().ToList ();
        }


        protected override IEnumerable <UserStructureSpot> GetUserStructureSpotList ()
        {
            return Connection.Table < UserStructureSpot > ().ToList ();
        }


        protected override IEnumerable <StructureMaxCount> GetStructureMaxCountList ()
        {
            return Connection.Table < StructureMaxCount > ().ToList ();
        }


        protected override IEnumerable <StructureBuildCost> GetStructureBuildCostList ()
        {
            return Connection.Table < StructureBuildCost > ().ToList ();
        }


        protected override IEnumerable <UserNewStructureRecord> GetUserNewStructureRecordList ()
        {
            return Connection.Table < UserNewStructureRecord > ().ToList ();
        }


        protected override IEnumerable < LockedUserStructure > GetLockedUserStructureList ()
        {
            return Connection.Table < LockedUserStructure > ().ToList ();
        }
        protected override IEnumerable <StructureBoost> GetStructureBoostList ()
        {
            return Connection.Table < StructureBoost > ().ToList ();
        }


        protected override IEnumerable <UserStructureBoost> GetUserStructureBoostList ()
        {
            return Connection.Table < UserStructureBoost > ().ToList ();
        }


        protected override IEnumerable <StructureBoostItem> GetStructureBoostItemList ()
        {
            return Connection.Table < StructureBoostItem > ().ToList ();
        }


        /// <summary>
        /// The map size is fixed in code, not read from any table, so it stays 50 by 50 whatever
        /// the database holds.
        /// </summary>
        public override int MapSizeX {
            get {
                return 50;
            }
        }

        public override int MapSizeZ {
            get {
                return 50;
            }
        }

        /// <summary>
        /// Tile groups are fixed at 10 by 10 tiles. With the 50 by 50 map above, that gives 50 / 10
        /// = 5 groups along each axis and 25 groups in all, as long as the map is cut into whole
        /// groups; changing one pair of sizes without the other changes that count.
        /// </summary>
        public override int TileGroupSizeX {
            get {
                return 10;
            }
        }

        public override int TileGroupSizeZ {
            get {
                return 10;
            }
        }

        protected override IEnumerable <TileType> GetTileTypeList ()
        {
            return Connection.Table < TileType > ().ToList ();
        }


        protected override IEnumerable <UserTile> GetUserTileList ()
        {
            return Connection.Table < UserTile > ().ToList ();
        }


        protected override IEnumerable <TileGroup> GetTileGroupList ()
        {
            return Connection.Table < TileGroup > ().ToList ();
        }


        protected override IEnumerable <UserTileGroup> GetUserTileGroupList ()
        {
            return Connection.Table < UserTileGroup > ().ToList ();
        }


        protected override IEnumerable <AdjacentTileGroup> GetAdjacentTileGroupList ()
        {
            return Connection.Table < AdjacentTileGroup > ().ToList ();
        }


        protected override IEnumerable <TileGroupItemRequirement> GetTileGroupItemRequirementList ()
        {
            return Connection.Table < TileGroupItemRequirement > ().ToList ();
        }


        protected override UserData GetUserData ()
        {
            // Returns only the first UserData row; the method takes for granted that the table has
            // at least one row, and any further rows are ignored.
            return Connection.Table < UserData > ().First ();
        }


        protected override GeneralConfig GetGeneralConfig ()
        {
            // Same single-row rule as the user data getter: the first GeneralConfig row is the
            // whole configuration, and later rows are never read.
            return Connection.Table < GeneralConfig > ().First ();
        }


        protected override StructureConfig GetStructureConfig ()
        {
            // Structure settings come from the first StructureConfig row alone, under the same
            // at-least-one-row assumption as the other single-row getters.
            return Connection.Table < StructureConfig > ().First ();
        }

        protected override IEnumerable <Vehicle> GetVehicleList ()
        {
            return Connection.Table < Vehicle > ().ToList ();
        }


        protected override IEnumerable <LevelConfig> GetLevelConfigList ()
        {
            return Connection.Table < LevelConfig > ().ToList ();
        }


        protected override IEnumerable <IapProduct> GetIapProductList ()
        {
            return Connection.Table < IapProduct > ().ToList ();
        }


        protected override IEnumerable <UserIapRecord> GetUserIapRecordList ()
        {
            return Connection.Table < UserIapRecord > ().ToList ();
        }


        protected override IEnumerable <UserIncomeRecord> GetUserIncomeRecordList ()
        {
            return Connection.Table < UserIncomeRecord > ().ToList ();
        }


        protected override IEnumerable <UserStorageRecord> GetUserStorageRecordList ()
        {
            return Connection.Table < UserStorageRecord > ().ToList ();
        }


        protected override IEnumerable <LevelBundleMapping> GetLevelBundleMappingList ()
        {
            return Connection.Table < LevelBundleMapping > ().ToList ();
        }


        /// <summary>
        /// The hook is named for daily bonuses but returns LevelDailyBonus rows; the name is kept
        /// to match the base declaration.
        /// </summary>
        protected override IEnumerable <LevelDailyBonus> GetDailyBonusList ()
        {
            return Connection.Table < LevelDailyBonus > ().ToList ();
        }
    }
}
