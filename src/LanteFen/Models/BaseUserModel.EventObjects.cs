/*
 * Event argument classes for facility, item, factory, market, board order, quest, tutorial and
 * dynamic quest notifications, plus one small formatting holder. Each class only carries values,
 * mostly an integer id, in settable properties and has no behaviour of its own, so whoever raises
 * an event fills in the properties and handlers read them back. Adding a field to one of these
 * classes changes nothing for existing handlers until they read it.
 */
using System;
using LanteFen.Models.DB;

namespace LanteFen.Models
{
    public class FacilityEventCompletedEventArgs : EventArgs
    {
        public int FacilityEventId { get; set; }
    }

    /// <summary>
    /// Carries only the item id; the quantity of the newly added item is not part of this payload.
    /// </summary>
    public class NewUserItemAddedEventArgs : EventArgs
    {
        public int ItemId { get; set; }
    }

    public class UserItemQuantityChangedEventArgs : EventArgs
    {
        public int ItemId { get; set; }
        /// <summary>
        /// The amount of the change for ItemId, as opposed to the resulting total.
        /// </summary>
        public int QuantityChange { get; set; }
    }

    /// <summary>
    /// Has no properties, so handlers get no details and must read the current storage state
    /// themselves.
    /// </summary>
    public class UserItemStorageHintEventArgs : EventArgs
    {
    }

    public class UserFactorySlotAddedEventArgs : EventArgs
    {
        public int UserFactorySlotId { get; set; }
    }

    /// <summary>
    /// Identifies the slot by structure and slot position, not by a user slot id, and also carries
    /// the item and a status string.
    /// </summary>
    public class UserFactorySlotUpdatedEventArgs : EventArgs
    {
        public int StructureId { get; set; }
        public int Slot { get; set; }
        public int ItemId { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Carries only the collected item id, so a handler cannot tell from this payload which slot or
    /// structure it came from.
    /// </summary>
    public class UserFactorySlotCollectedEventArgs : EventArgs
    {
        public int ItemId { get; set; }
    }

    public class UserFactoryItemUpdatedEventArgs : EventArgs
    {
        public int UserStructureId { get; set; }
    }

    public class UserItemOrderAddedEventArgs : EventArgs
    {
        public int UserItemOrderId { get; set; }
    }

    public class UserItemOrderDroppedEventArgs : EventArgs
    {
        public int UserItemOrderId { get; set; }
    }

    public class UserItemOrderCompletedEventArgs : EventArgs
    {
        public int UserItemOrderId { get; set; }
    }

    /// <summary>
    /// Index is the board position; the three board order payloads identify the order only by this
    /// position, not by an order id.
    /// </summary>
    public class UserBoardOrderGeneratedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    public class UserBoardOrderRemovedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    public class UserBoardOrderRechangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    /// <summary>
    /// Carries both the user slot id and the structure id, so handlers need no lookup to find the
    /// structure.
    /// </summary>
    public class UserMarketSlotUpdatedEventArgs : EventArgs
    {
        public int UserMarketSlotId { get; set; }
        public int StructureId { get; set; }
    }

    /// <summary>
    /// Adds the coins and experience earned by the collection to the slot and structure ids.
    /// </summary>
    public class UserMarketSlotCollectedEventArgs : EventArgs
    {
        public int UserMarketSlotId { get; set; }
        public int StructureId { get; set; }
        public int EarnCoin { get; set; }
        public int EarnXp { get; set; }
    }

    //quest
    public class UserQuestReadRequirementCompletedEventArgs : EventArgs
    {
        public int QuestReadRequirementId { get; set; }
    }

    public class UserQuestCurrencyRequirementCompletedEventArgs : EventArgs
    {
        public int QuestCurrencyRequirementId { get; set; }
    }

    public class UserQuestItemRequirementUpdatedEventArgs : EventArgs
    {
        public int QuestItemRequirementId { get; set; }
    }

    public class UserQuestAddedEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    public class UserQuestProgressedEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    public class UserQuestFinishedEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    public class UserQuestRewardedEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    public class UserTutorialStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Uses the TutorialId type rather than an int, paired with a free-form State string.
        /// </summary>
        public TutorialId TutorialId { get; set; }
        public string State { get; set; }
    }

    public class NewQuestImoTriggeredEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    public class MapCutsceneGroupFinishedEventArgs : EventArgs
    {
        public int DialogGroupId { get; set; }
    }

    public class NewQuestReadEventArgs : EventArgs
    {
        public int QuestId { get; set; }
    }

    /// <summary>
    /// The dynamic quest payloads carry a user-specific id, while the static quest payloads above
    /// carry a QuestId.
    /// </summary>
    public class UserDynamicQuestAddedEventArgs : EventArgs
    {
        public int UserDynamicQuestId { get; set; }
    }

    public class UserDynamicQuestFinishedEventArgs : EventArgs
    {
        public int UserDynamicQuestId { get; set; }
    }

    public class UserDynamicQuestRewardedEventArgs : EventArgs
    {
        public int UserDynamicQuestId { get; set; }
    }

    public class InitialSelbeTiaQuestFinishedEventArgs : EventArgs
    {
        public int InitialSelbeTiaQuestId { get; set; }
    }

    public class InitialSelbeTiaQuestRewardedEventArgs : EventArgs
    {
        public int InitialSelbeTiaQuestId { get; set; }
    }

    public class NewDynamicQuestReadEventArgs : EventArgs
    {
        public int UserDynamicQuestId { get; set; }
    }

    /// <summary>
    /// A public field with a default value rather than an event payload; each instance starts with
    /// the same highlight string and can be reassigned directly.
    /// </summary>
    public class CustomFormat {
        public string HighlightColor = "DD5500";
    }
}
