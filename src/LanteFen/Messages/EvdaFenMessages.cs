/*
 * Defines the message types that components exchange through the MvvmCross messenger. Every type
 * derives from MvxMessage and hands its sender to the base constructor. Most carry data in mutable
 * auto-properties, which the publisher fills in after construction, usually with an object
 * initializer. Types without properties carry no data: the message's type alone is the signal
 * subscribers react to. IapMessage is the one exception: its values are fixed at construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using UnityEngine;
using LanteFen.Services;
using EvdaFen.WebService;

namespace LanteFen.Messages
{
    /// <summary>
    /// Carries no payload, so a subscriber learns nothing beyond the event itself and who sent it.
    /// The same holds for the quit, resume and auto pop-up messages below.
    /// </summary>
    public class ApplicationPauseMessage : MvxMessage
    {
		/// <summary>
		/// The sender is passed straight to MvxMessage, which exposes it to subscribers as Sender;
		/// no other state is captured here.
		/// </summary>
		public ApplicationPauseMessage(object sender) : base(sender)
        {
        }
    }

    public class ApplicationQuitMessage : MvxMessage
    {
		public ApplicationQuitMessage(object sender) : base(sender)
        {
        }
    }

    public class ApplicationResumeMessage : MvxMessage
    {
		public ApplicationResumeMessage(object sender) : base(sender)
        {
        }
    }

    public class AutoPopUpPanelMessage : MvxMessage
    {
		public AutoPopUpPanelMessage(object sender) : base(sender)
        {
        }
    }

	/// <summary>
	/// Fields are plain settable properties, so a publisher writes, for example, new
	/// BuildStructureMessage(this) { StructureId = 5 }. Any flag it leaves out, such as
	/// KeepFingerGesture, arrives as false.
	/// </summary>
	public class BuildStructureMessage : MvxMessage
	{
		public BuildStructureMessage(object sender) : base(sender)
		{
		}

		public int StructureId { get; set; }
		public bool KeepFingerGesture { get; set; }
	}

	/// <summary>
	/// The numeric id, the name and the coin amount are independent properties. Nothing here keeps
	/// TileTypeId and TileTypeName consistent, so the publisher must set both together.
	/// </summary>
	public class BuildTileMessage : MvxMessage
	{
		public BuildTileMessage(object sender) : base(sender)
		{
		}

		public int TileTypeId { get; set; }
		public string TileTypeName { get; set; }
		public int BuildCoin { get; set; }
	}

    public class ButtonClickMessage : MvxMessage
    {
        public ButtonClickMessage(object sender) : base(sender)
        {
        }

        public int ButtonIndex { get; set; }
        public string ButtonAction { get; set; }
    }

    public class CameraTapMessage : MvxMessage
    {
		public CameraTapMessage(object sender) : base(sender)
        {
        }

        public Gesture Gesture { get; set; }
    }

    public class StaffArriveStructureMessage : MvxMessage
    {
        public StaffArriveStructureMessage(object sender) : base(sender)
        {
        }

        public int UserCharacterId { get; set; }
    }

    public class PreloadCharactersMessage : MvxMessage
    {
        public PreloadCharactersMessage(object sender) : base(sender)
        {
        }
    }

	/// <summary>
	/// If the publisher omits them, Active and Focus arrive as false and Gender arrives as null. A
	/// subscriber cannot tell an explicit false from an unset one.
	/// </summary>
	public class CharacterAddMessage : MvxMessage
	{
		public CharacterAddMessage(object sender) : base(sender)
		{
		}

		public int CharacterId { get; set; }
		public string Gender { get; set; }
		public bool Active { get; set; }
        public bool Focus { get; set; }
	}

	public class CharacterRemoveMessage : MvxMessage
	{
		public CharacterRemoveMessage(object sender) : base(sender)
		{
		}

		public int CharacterId { get; set; }
	}

	/// <summary>
	/// The face and body animation ids are separate fields. A publisher that sets only
	/// BodyAnimationId sends FaceAnimationId as 0.
	/// </summary>
	public class CharacterPlayAnimationMessage : MvxMessage
	{
		public CharacterPlayAnimationMessage(object sender) : base(sender)
		{
		}

		public int CharacterId { get; set; }
		public int FaceAnimationId { get; set; }
		public int BodyAnimationId { get; set; }
		public bool IsTriggerAnimation { get; set; }
	}

	public class CharacterActivateMessage : MvxMessage
	{
		public CharacterActivateMessage(object sender) : base(sender)
		{
		}

		public int CharacterId { get; set; }
		public bool Active { get; set; }
	}

	public class CharacterFocusMessage : MvxMessage
	{
		public CharacterFocusMessage(object sender) : base(sender)
		{
		}

		public int CharacterId { get; set; }
	}

    public class CharacterLoadCompleteMessage : MvxMessage
    {
		public CharacterLoadCompleteMessage(object sender) : base(sender)
        {
        }
    }

    public class CloseBuyPanelMessage : MvxMessage
    {
        public CloseBuyPanelMessage(object sender) : base(sender)
        {
        }
    }

    public class ClosePanelMessage : MvxMessage
    {
		public ClosePanelMessage(object sender) : base(sender)
        {
        }
    }

	public class ClosePollMessage : MvxMessage
    {
		public ClosePollMessage(object sender) : base(sender)
        {
        }
    }

    public class CollectInfoPanelCollectMessage : MvxMessage
    {
		public CollectInfoPanelCollectMessage(object sender) : base(sender)
        {
        }
    }

    public class CollectUserFactoryItemMessage : MvxMessage
    {
        public CollectUserFactoryItemMessage(object sender) : base(sender)
        {
        }

        public int StructureId { get; set; }
    }

    /// <summary>
    /// If BuyWithGem is not set it defaults to false. CanSellSlot defaults to 0 unless the
    /// publisher assigns it.
    /// </summary>
    public class CompleteUserItemOrderMessage : MvxMessage
    {
        public CompleteUserItemOrderMessage(object sender) : base(sender)
        {
        }

        public int UserItemOrderId { get; set; }
        public bool BuyWithGem { get; set; }
        public int CanSellSlot { get; set; }
    }

    public class FinishDialogGroupMessage : MvxMessage
    {
        public FinishDialogGroupMessage(object sender) : base(sender)
        {
        }

        public int DialogGroupId { get; set; }
        public int ImoTriggerId { get; set; }
    }

    /// <summary>
    /// Pass Quest, SelbeTiaDialog Type to safety more.
    /// </summary>
    public class FinishSelbeTiaDialogMessage : MvxMessage
    {
        public FinishSelbeTiaDialogMessage(object sender)
            : base(sender)
        {
        }

        public int SelbeTiaQuestId { get; set; }
        public string SelbeTiaDialogType { get; set; }
    }    

    /// <summary>
    /// OffsetY is a float defaulting to 0f. ItemId, FacilityEventId and IsLocked are optional
    /// extras that default to 0, 0 and false when the publisher targets only a structure.
    /// </summary>
    public class FocusStructureMessage : MvxMessage
    {
        public FocusStructureMessage(object sender) : base(sender)
        {
        }

        public int UserStructureId { get; set; }
        public bool ShowHintButton { get; set; }
        public bool FocusCamera { get; set; }
        public float OffsetY { get; set; }

        // check itemSeed and any other facility
        public int ItemId { get; set; }
        public int FacilityEventId { get; set; }
        public bool IsLocked { get; set; }

	}

    public class FocusUserCharacterMessage : MvxMessage
    {
        public FocusUserCharacterMessage(object sender) : base(sender)
        {
        }

        public int UserCharacterId { get; set; }
        public bool FocusCamera { get; set; }
        public bool ContinueFocusCamera { get; set; }
        public bool ShowHint { get; set; }
        public float OffsetY { get; set; }
    }

    public class FocusVehicleMessage : MvxMessage
    {
		public FocusVehicleMessage(object sender) : base(sender)
        {
        }

		public string VehicleName { get; set; }
	}

    public class ForceStorageMessage : MvxMessage
    {
        public ForceStorageMessage(object sender) : base(sender)
        {
        }

        public bool ForceStorage { get; set; }
        public bool CloseButtonClicked { get; set; }
        public string ObjectName { get; set; }
        public int UserFactoryItemId { get; set; }
    }

	/// <summary>
	/// Unlike the other messages, the result and SKU are taken in the constructor and kept in
	/// readonly fields behind getter-only properties. Once published, no subscriber can change what
	/// later subscribers read.
	/// </summary>
	public class IapMessage : MvxMessage
	{
		/// <summary>
		/// Assigned only in the constructor; Success simply returns it.
		/// </summary>
		private readonly bool _success;
        private readonly string _sku;

	    public IapMessage(object sender, bool success, string sku)
			: base(sender)
		{
            _success = success;
            _sku = sku;
		}

		public bool Success
		{
			get { return _success; }
		}

        /// <summary>
        /// The SKU is stored exactly as given, without a null or empty check, so subscribers must
        /// handle a null Sku themselves.
        /// </summary>
        public string Sku
        {
            get { return _sku; }
        }
	}

    public class ItemCraftRecipeMessage : MvxMessage
    {
        public ItemCraftRecipeMessage(object sender) : base(sender)
        {
        }

        public int ItemId { get; set; }
    }

    public class OpenGuestInfoMessage : MvxMessage
    {
        public OpenGuestInfoMessage(object sender)
            : base(sender)
        {
        }

        public int UserCharacterId { get; set; }
    }

    public class CloseGuestInfoMessage : MvxMessage
    {
        public CloseGuestInfoMessage(object sender)
            : base(sender)
        {
        }

        public int UserCharacterId { get; set; }
    }

    public class OutOfEnergyMessage : MvxMessage
    {
		public OutOfEnergyMessage(object sender) : base(sender)
        {
        }
    }

    public class PayForStorageMessage : MvxMessage
    {
        public PayForStorageMessage(object sender) : base(sender)
        {
        }

        public int ItemId { get; set; }
        public string  ObjectName { get; set; }
    }

    public class PickUpItemMessage : MvxMessage
    {
        public PickUpItemMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// Process is a free-form string label paired with a float value. This class does not clamp or
    /// validate the range of Progress.
    /// </summary>
    public class ProgressMessage : MvxMessage
    {
        public ProgressMessage(object sender) : base(sender)
        {
        }

        public string Process { get; set; }
        public float Progress { get; set; }
    }

    public class QuestRewardMessage : MvxMessage
    {
        public QuestRewardMessage(object sender) : base(sender)
        {
        }

        public int QuestId { get; set; }
        public int RewardXp { get; set; }
        public int RewardCoin { get; set; }
        public int RewardGem { get; set; }
    }

    /// <summary>
    /// Has the same reward fields as QuestRewardMessage, but as a separate type with no common
    /// base. It is keyed by UserDynamicQuestId rather than QuestId, so handlers for the two rewards
    /// are written separately.
    /// </summary>
    public class DynamicQuestRewardMessage:MvxMessage
    {
        public DynamicQuestRewardMessage(object sender) : base(sender)
        {
        }

        public int UserDynamicQuestId { get; set; }
        public int RewardXp { get; set; }
        public int RewardCoin { get; set; }
        public int RewardGem { get; set; }
    }

    /// <summary>
    /// Keyed by InitialSelbeTiaQuestId. The rewards default to 0 when the publisher leaves them
    /// unset.
    /// </summary>
    public class InitialSelbeTiaQuestRewardMessage : MvxMessage
    {
        public InitialSelbeTiaQuestRewardMessage(object sender) : base(sender)
        {
        }

        public int InitialSelbeTiaQuestId { get; set; }
        public int RewardXp { get; set; }
        public int RewardCoin { get; set; }
        public int RewardGem { get; set; }
    }

	/// <summary>
	/// Carries only the quest id, with no reward amounts, unlike QuestRewardMessage above.
	/// </summary>
	public class QuestRewardProcessMessage : MvxMessage
    {
		public QuestRewardProcessMessage(object sender) : base(sender)
        {
        }

        public int QuestId { get; set; }
	}

    public class RemovePreBuildStructureMessage : MvxMessage
    {
		public RemovePreBuildStructureMessage(object sender) : base(sender)
        {
        }
    }

    public class RemoveVehicleMessage : MvxMessage
    {
		public RemoveVehicleMessage(object sender) : base(sender)
        {
        }

		public string VehicleName { get; set; }
	}

    public class ResetGameMessage : MvxMessage
    {
		public ResetGameMessage(object sender) : base(sender)
        {
        }
    }

    public class RestartGameMessage : MvxMessage
    {
		public RestartGameMessage(object sender) : base(sender)
        {
        }
    }

	/// <summary>
	/// Position is a Vector3 struct, so an unset value arrives as the zero vector, (0, 0, 0).
	/// Reading the property yields a copy, so changing that copy does not alter the message.
	/// </summary>
	public class SearchHintMessage : MvxMessage
    {
		public SearchHintMessage(object sender) : base(sender)
        {
        }

        public bool OpenPanel { get; set; }
		public Vector3 Position { get; set; }
        public int ItemId { get; set; }
        public bool BubbleLeft { get; set; }
	}

	/// <summary>
	/// Has no access modifier, so the class is internal: only code in this assembly can publish it
	/// or subscribe to it by type.
	/// </summary>
	class SpawnObstaclesMessage : MvxMessage
    {
		public SpawnObstaclesMessage(object sender) : base(sender)
        {
        }
    }

	public class CharacterAnimationMessage : MvxMessage
	{
		public CharacterAnimationMessage(object sender) : base(sender)
		{
		}

		public string AnimationName { get; set; }
	}

	/// <summary>
	/// The property named target holds a reference to a live Unity GameObject. If that object is
	/// destroyed before a subscriber runs, Unity's overloaded equality makes target compare equal
	/// to null.
	/// </summary>
	public class StaffJobMessage : MvxMessage
	{
		public StaffJobMessage(object sender) : base(sender)
		{
		}

		public int UserCharacterId { get; set; }
		public GameObject target { get; set; }
		public Harness Harness { get; set; }
	}

	/// <summary>
	/// Identifies the staff member and the guest by user character id, and also copies the guest's
	/// position as a Vector3 value at publish time. That position does not follow later movement.
	/// </summary>
	public class StaffInteractMessage : MvxMessage
	{
		public StaffInteractMessage(object sender) : base(sender)
		{
		}

		public int UserCharacterId { get; set; }
		public Vector3 GuestPosition { get; set; }
		public int GuestUserCharacterId { get; set; }
	}

	/// <summary>
	/// Also internal, and unlike the other staff messages it names its id StaffUserCharacterId.
	/// Subscribers must read that property, not UserCharacterId.
	/// </summary>
	class StaffStopAnimationMessage : MvxMessage
	{
		public StaffStopAnimationMessage(object sender) : base(sender)
		{
		}

		public int StaffUserCharacterId { get; set; }
	}
}
