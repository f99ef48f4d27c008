/*
 * Persists one map character in user_character. It records its position and rotation, its current
 * action and the structure it concerns, its serving and staying countdowns, and its house,
 * facility, factory and item-order desires, each split over several columns. Every property setter
 * stores a new value only when it differs from the backing field, then calls RaisePropertyChanged
 * with the property and the event. The typed Set methods select a property by name and go through
 * those setters, so loading a row raises the same notifications as code changing it. UpdateLock is
 * a per-instance object for callers to lock on and is not a column.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// A guest, staff member or imo character on the map, with what it is doing and what it
    /// desires. Changes are reported through PropertyChanged.
    /// </summary>
    [global::SQLite.Table("user_character")]
    public class UserCharacter : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed to RaisePropertyChanged by every setter; with no subscribers it stays null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves ints and floats at 0, flags false and the five strings null. UpdateLock is the
        /// only member given an object at construction.
        /// </summary>
        public UserCharacter()
        {
        }

        /// <summary>
        /// Routes all fifteen int properties by property name through their setters. Example: on a
        /// new instance, SetInt("RemainStayingTime", 30) stores 30 and notifies once, and repeating
        /// the call is a no-op. SetInt("remain_staying_time", 30) matches no case and is dropped.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserCharacterId":
                    UserCharacterId = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "ActionUserStructureId":
                    ActionUserStructureId = value;
                    break;
                case "RemainServingTime":
                    RemainServingTime = value;
                    break;
                case "RemainStayingTime":
                    RemainStayingTime = value;
                    break;
                case "StaffUserCharacterId":
                    StaffUserCharacterId = value;
                    break;
                case "DesireHouseStructureId":
                    DesireHouseStructureId = value;
                    break;
                case "DesireHouseRating":
                    DesireHouseRating = value;
                    break;
                case "DesireFacilityStructureId":
                    DesireFacilityStructureId = value;
                    break;
                case "DesireFacilityRating":
                    DesireFacilityRating = value;
                    break;
                case "DesireFactoryStructureId":
                    DesireFactoryStructureId = value;
                    break;
                case "DesireFactoryRemainAttempt":
                    DesireFactoryRemainAttempt = value;
                    break;
                case "DesireItemOrderId":
                    DesireItemOrderId = value;
                    break;
                case "GuestInteractionId":
                    GuestInteractionId = value;
                    break;
                case "ImoTriggerId":
                    ImoTriggerId = value;
                    break;
            }
        }

        /// <summary>
        /// Covers all seven float properties; only the X and Z coordinates of the position exist as
        /// columns.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "PositionX":
                    PositionX = value;
                    break;
                case "PositionZ":
                    PositionZ = value;
                    break;
                case "Rotation":
                    Rotation = value;
                    break;
                case "ProcessProgress":
                    ProcessProgress = value;
                    break;
                case "InteractStartGameTime":
                    InteractStartGameTime = value;
                    break;
                case "InteractEndGameTime":
                    InteractEndGameTime = value;
                    break;
                case "LastUpdateGameTime":
                    LastUpdateGameTime = value;
                    break;
            }
        }

        /// <summary>
        /// No double column exists, so the value is discarded, as in each empty typed setter below
        /// it.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Covers the five flags. A name matching none of them, such as the column spelling
        /// "hidden_by_imo", leaves the object unchanged.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "MarketVisited":
                    MarketVisited = value;
                    break;
                case "DecorationVisited":
                    DecorationVisited = value;
                    break;
                case "HiddenByImo":
                    HiddenByImo = value;
                    break;
                case "IsUniqueGuestTrigger":
                    IsUniqueGuestTrigger = value;
                    break;
                case "DuringMapCutscene":
                    DuringMapCutscene = value;
                    break;
            }
        }

        /// <summary>
        /// Action and state values are strings. Any text, null included, is accepted, so a misspelt
        /// state is stored as given. The setters compare by content, so equal text raises no
        /// change.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "ActionType":
                    ActionType = value;
                    break;
                case "DesireHouseState":
                    DesireHouseState = value;
                    break;
                case "DesireFacilityState":
                    DesireFacilityState = value;
                    break;
                case "DesireItemOrderState":
                    DesireItemOrderState = value;
                    break;
                case "ForceAIState":
                    ForceAIState = value;
                    break;
            }
        }

        public virtual void SetDateTime(string columnName, DateTime value)
        {
        }

        public virtual void SetByte(string columnName, byte value)
        {
        }

        public virtual void SetSByte(string columnName, sbyte value)
        {
        }

        public virtual void SetInt16(string columnName, short value)
        {
        }

        public virtual void SetUInt16(string columnName, ushort value)
        {
        }

        public virtual void SetUInt32(string columnName, uint value)
        {
        }

        public virtual void SetLong(string columnName, long value)
        {
        }

        public virtual void SetDecimal(string columnName, decimal value)
        {
        }

        public virtual void SetByteArray(string columnName, byte[] value)
        {
        }

        /// <summary>
        /// The key is auto-increment, so inserts leave the id to the database. A loaded id reaching
        /// SetInt("UserCharacterId", ...) notifies only if it differs from the current value.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_character_id")]
        public int UserCharacterId
        {
            get { return _UserCharacterId; }
            set
            {
                if (_UserCharacterId == value)
                    return;

                _UserCharacterId = value;
                this.RaisePropertyChanged(() => UserCharacterId, PropertyChanged);
            }
        }
        private int _UserCharacterId;

        /// <summary>
        /// Indexed and not unique: several map characters can share one CharacterId, and
        /// UserCharacterId tells them apart.
        /// </summary>
        [global::SQLite.Column("character_id")]
        [global::SQLite.Indexed]
        public int CharacterId
        {
            get { return _CharacterId; }
            set
            {
                if (_CharacterId == value)
                    return;

                _CharacterId = value;
                this.RaisePropertyChanged(() => CharacterId, PropertyChanged);
            }
        }
        private int _CharacterId;

        /// <summary>
        /// Paired with ActionUserStructureId, but the two are separate properties. Changing an
        /// action therefore raises one notification per property, in whatever order the caller
        /// assigns them.
        /// </summary>
        [global::SQLite.Column("action_type")]
        public string ActionType
        {
            get { return _ActionType; }
            set
            {
                if (_ActionType == value)
                    return;

                _ActionType = value;
                this.RaisePropertyChanged(() => ActionType, PropertyChanged);
            }
        }
        private string _ActionType;

        [global::SQLite.Column("action_user_structure_id")]
        public int ActionUserStructureId
        {
            get { return _ActionUserStructureId; }
            set
            {
                if (_ActionUserStructureId == value)
                    return;

                _ActionUserStructureId = value;
                this.RaisePropertyChanged(() => ActionUserStructureId, PropertyChanged);
            }
        }
        private int _ActionUserStructureId;

        /// <summary>
        /// Positions and rotation are floats compared exactly, so even a tiny movement notifies.
        /// Writing NaN notifies on every write because NaN never equals itself.
        /// </summary>
        [global::SQLite.Column("position_x")]
        public float PositionX
        {
            get { return _PositionX; }
            set
            {
                if (_PositionX == value)
                    return;

                _PositionX = value;
                this.RaisePropertyChanged(() => PositionX, PropertyChanged);
            }
        }
        private float _PositionX;

        [global::SQLite.Column("position_z")]
        public float PositionZ
        {
            get { return _PositionZ; }
            set
            {
                if (_PositionZ == value)
                    return;

                _PositionZ = value;
                this.RaisePropertyChanged(() => PositionZ, PropertyChanged);
            }
        }
        private float _PositionZ;

        [global::SQLite.Column("rotation")]
        public float Rotation
        {
            get { return _Rotation; }
            set
            {
                if (_Rotation == value)
                    return;

                _Rotation = value;
                this.RaisePropertyChanged(() => Rotation, PropertyChanged);
            }
        }
        private float _Rotation;

        /// <summary>
        /// No range is enforced here; any float, including negative values or values above 1, is
        /// stored.
        /// </summary>
        [global::SQLite.Column("process_progress")]
        public float ProcessProgress
        {
            get { return _ProcessProgress; }
            set
            {
                if (_ProcessProgress == value)
                    return;

                _ProcessProgress = value;
                this.RaisePropertyChanged(() => ProcessProgress, PropertyChanged);
            }
        }
        private float _ProcessProgress;

        /// <summary>
        /// Start and end are independent floats; nothing here keeps the start at or below the end.
        /// </summary>
        [global::SQLite.Column("interact_start_game_time")]
        public float InteractStartGameTime
        {
            get { return _InteractStartGameTime; }
            set
            {
                if (_InteractStartGameTime == value)
                    return;

                _InteractStartGameTime = value;
                this.RaisePropertyChanged(() => InteractStartGameTime, PropertyChanged);
            }
        }
        private float _InteractStartGameTime;

        [global::SQLite.Column("interact_end_game_time")]
        public float InteractEndGameTime
        {
            get { return _InteractEndGameTime; }
            set
            {
                if (_InteractEndGameTime == value)
                    return;

                _InteractEndGameTime = value;
                this.RaisePropertyChanged(() => InteractEndGameTime, PropertyChanged);
            }
        }
        private float _InteractEndGameTime;

        /// <summary>
        /// A float game time, unlike the int serving and staying countdowns. Because the setter
        /// notifies on any exact change, writing it on each update notifies on each update whenever
        /// the value moved.
        /// </summary>
        [global::SQLite.Column("last_update_game_time")]
        public float LastUpdateGameTime
        {
            get { return _LastUpdateGameTime; }
            set
            {
                if (_LastUpdateGameTime == value)
                    return;

                _LastUpdateGameTime = value;
                this.RaisePropertyChanged(() => LastUpdateGameTime, PropertyChanged);
            }
        }
        private float _LastUpdateGameTime;

        /// <summary>
        /// An int countdown, so it notifies only when the whole value changes, for example from 5
        /// to 4, however often it is written in between.
        /// </summary>
        [global::SQLite.Column("remain_serving_time")]
        public int RemainServingTime
        {
            get { return _RemainServingTime; }
            set
            {
                if (_RemainServingTime == value)
                    return;

                _RemainServingTime = value;
                this.RaisePropertyChanged(() => RemainServingTime, PropertyChanged);
            }
        }
        private int _RemainServingTime;

        /// <summary>
        /// Counted separately from RemainServingTime, with its own field and notification.
        /// </summary>
        [global::SQLite.Column("remain_staying_time")]
        public int RemainStayingTime
        {
            get { return _RemainStayingTime; }
            set
            {
                if (_RemainStayingTime == value)
                    return;

                _RemainStayingTime = value;
                this.RaisePropertyChanged(() => RemainStayingTime, PropertyChanged);
            }
        }
        private int _RemainStayingTime;

        /// <summary>
        /// Stored as a plain int. No relation to another user_character row is declared, so keeping
        /// it consistent is up to the code that assigns it.
        /// </summary>
        [global::SQLite.Column("staff_user_character_id")]
        public int StaffUserCharacterId
        {
            get { return _StaffUserCharacterId; }
            set
            {
                if (_StaffUserCharacterId == value)
                    return;

                _StaffUserCharacterId = value;
                this.RaisePropertyChanged(() => StaffUserCharacterId, PropertyChanged);
            }
        }
        private int _StaffUserCharacterId;

        /// <summary>
        /// Each desire is split over separate columns. House and facility each have a structure id,
        /// a rating and a state, the factory has a structure id and remaining attempts, and the
        /// item order has an id and a state. Each member notifies on its own, so one house or
        /// facility update can raise up to three changes.
        /// </summary>
        [global::SQLite.Column("desire_house_structure_id")]
        public int DesireHouseStructureId
        {
            get { return _DesireHouseStructureId; }
            set
            {
                if (_DesireHouseStructureId == value)
                    return;

                _DesireHouseStructureId = value;
                this.RaisePropertyChanged(() => DesireHouseStructureId, PropertyChanged);
            }
        }
        private int _DesireHouseStructureId;

        [global::SQLite.Column("desire_house_rating")]
        public int DesireHouseRating
        {
            get { return _DesireHouseRating; }
            set
            {
                if (_DesireHouseRating == value)
                    return;

                _DesireHouseRating = value;
                this.RaisePropertyChanged(() => DesireHouseRating, PropertyChanged);
            }
        }
        private int _DesireHouseRating;

        /// <summary>
        /// Which states exist is decided by the code that writes this string; the setter only
        /// compares by content.
        /// </summary>
        [global::SQLite.Column("desire_house_state")]
        public string DesireHouseState
        {
            get { return _DesireHouseState; }
            set
            {
                if (_DesireHouseState == value)
                    return;

                _DesireHouseState = value;
                this.RaisePropertyChanged(() => DesireHouseState, PropertyChanged);
            }
        }
        private string _DesireHouseState;

        [global::SQLite.Column("desire_facility_structure_id")]
        public int DesireFacilityStructureId
        {
            get { return _DesireFacilityStructureId; }
            set
            {
                if (_DesireFacilityStructureId == value)
                    return;

                _DesireFacilityStructureId = value;
                this.RaisePropertyChanged(() => DesireFacilityStructureId, PropertyChanged);
            }
        }
        private int _DesireFacilityStructureId;

        [global::SQLite.Column("desire_facility_rating")]
        public int DesireFacilityRating
        {
            get { return _DesireFacilityRating; }
            set
            {
                if (_DesireFacilityRating == value)
                    return;

                _DesireFacilityRating = value;
                this.RaisePropertyChanged(() => DesireFacilityRating, PropertyChanged);
            }
        }
        private int _DesireFacilityRating;

        [global::SQLite.Column("desire_facility_state")]
        public string DesireFacilityState
        {
            get { return _DesireFacilityState; }
            set
            {
                if (_DesireFacilityState == value)
                    return;

                _DesireFacilityState = value;
                this.RaisePropertyChanged(() => DesireFacilityState, PropertyChanged);
            }
        }
        private string _DesireFacilityState;

        /// <summary>
        /// The factory desire has no rating or state column, only this id and
        /// DesireFactoryRemainAttempt.
        /// </summary>
        [global::SQLite.Column("desire_factory_structure_id")]
        public int DesireFactoryStructureId
        {
            get { return _DesireFactoryStructureId; }
            set
            {
                if (_DesireFactoryStructureId == value)
                    return;

                _DesireFactoryStructureId = value;
                this.RaisePropertyChanged(() => DesireFactoryStructureId, PropertyChanged);
            }
        }
        private int _DesireFactoryStructureId;

        /// <summary>
        /// A plain int; the setter does not stop it from going below zero.
        /// </summary>
        [global::SQLite.Column("desire_factory_remain_attempt")]
        public int DesireFactoryRemainAttempt
        {
            get { return _DesireFactoryRemainAttempt; }
            set
            {
                if (_DesireFactoryRemainAttempt == value)
                    return;

                _DesireFactoryRemainAttempt = value;
                this.RaisePropertyChanged(() => DesireFactoryRemainAttempt, PropertyChanged);
            }
        }
        private int _DesireFactoryRemainAttempt;

        /// <summary>
        /// Paired with DesireItemOrderState but set independently. A handler reacting to the id
        /// change can still see the old state until the state is assigned too.
        /// </summary>
        [global::SQLite.Column("desire_item_order_id")]
        public int DesireItemOrderId
        {
            get { return _DesireItemOrderId; }
            set
            {
                if (_DesireItemOrderId == value)
                    return;

                _DesireItemOrderId = value;
                this.RaisePropertyChanged(() => DesireItemOrderId, PropertyChanged);
            }
        }
        private int _DesireItemOrderId;

        [global::SQLite.Column("desire_item_order_state")]
        public string DesireItemOrderState
        {
            get { return _DesireItemOrderState; }
            set
            {
                if (_DesireItemOrderState == value)
                    return;

                _DesireItemOrderState = value;
                this.RaisePropertyChanged(() => DesireItemOrderState, PropertyChanged);
            }
        }
        private string _DesireItemOrderState;

        /// <summary>
        /// Both visited flags start false on a new instance and change only through their setters
        /// or SetBool.
        /// </summary>
        [global::SQLite.Column("market_visited")]
        public bool MarketVisited
        {
            get { return _MarketVisited; }
            set
            {
                if (_MarketVisited == value)
                    return;

                _MarketVisited = value;
                this.RaisePropertyChanged(() => MarketVisited, PropertyChanged);
            }
        }
        private bool _MarketVisited;

        [global::SQLite.Column("decoration_visited")]
        public bool DecorationVisited
        {
            get { return _DecorationVisited; }
            set
            {
                if (_DecorationVisited == value)
                    return;

                _DecorationVisited = value;
                this.RaisePropertyChanged(() => DecorationVisited, PropertyChanged);
            }
        }
        private bool _DecorationVisited;

        /// <summary>
        /// Defaults to 0 on a new instance, as every int here does; zero is stored like any other
        /// value.
        /// </summary>
        [global::SQLite.Column("guest_interaction_id")]
        public int GuestInteractionId
        {
            get { return _GuestInteractionId; }
            set
            {
                if (_GuestInteractionId == value)
                    return;

                _GuestInteractionId = value;
                this.RaisePropertyChanged(() => GuestInteractionId, PropertyChanged);
            }
        }
        private int _GuestInteractionId;

        /// <summary>
        /// Stored independently of ImoTriggerId; setting one does not change the other.
        /// </summary>
        [global::SQLite.Column("hidden_by_imo")]
        public bool HiddenByImo
        {
            get { return _HiddenByImo; }
            set
            {
                if (_HiddenByImo == value)
                    return;

                _HiddenByImo = value;
                this.RaisePropertyChanged(() => HiddenByImo, PropertyChanged);
            }
        }
        private bool _HiddenByImo;

        [global::SQLite.Column("imo_trigger_id")]
        public int ImoTriggerId
        {
            get { return _ImoTriggerId; }
            set
            {
                if (_ImoTriggerId == value)
                    return;

                _ImoTriggerId = value;
                this.RaisePropertyChanged(() => ImoTriggerId, PropertyChanged);
            }
        }
        private int _ImoTriggerId;

        [global::SQLite.Column("is_unique_guest_trigger")]
        public bool IsUniqueGuestTrigger
        {
            get { return _IsUniqueGuestTrigger; }
            set
            {
                if (_IsUniqueGuestTrigger == value)
                    return;

                _IsUniqueGuestTrigger = value;
                this.RaisePropertyChanged(() => IsUniqueGuestTrigger, PropertyChanged);
            }
        }
        private bool _IsUniqueGuestTrigger;

        /// <summary>
        /// Null until set; as with the other string states, any text is accepted.
        /// </summary>
        [global::SQLite.Column("force_ai_state")]
        public string ForceAIState
        {
            get { return _ForceAIState; }
            set
            {
                if (_ForceAIState == value)
                    return;

                _ForceAIState = value;
                this.RaisePropertyChanged(() => ForceAIState, PropertyChanged);
            }
        }
        private string _ForceAIState;

        [global::SQLite.Column("during_map_cutscene")]
        public bool DuringMapCutscene
        {
            get { return _DuringMapCutscene; }
            set
            {
                if (_DuringMapCutscene == value)
                    return;

                _DuringMapCutscene = value;
                this.RaisePropertyChanged(() => DuringMapCutscene, PropertyChanged);
            }
        }
        private bool _DuringMapCutscene;

        /// <summary>
        /// Excluded from the table mapping by Ignore, so it is neither stored nor loaded. It is
        /// created once per instance and is readonly, so every caller locking on it for this
        /// character uses the same monitor. The property setters take no lock of their own.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
