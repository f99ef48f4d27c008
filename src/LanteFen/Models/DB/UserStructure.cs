/*
 * Represents one placed structure both as a row of user_structure and as an observable object.
 * Each persisted property has a private backing field and a setter. The setter returns early on an
 * equal value; otherwise it stores the value and calls RaisePropertyChanged with that property and
 * the PropertyChanged event. The typed Set methods route by property name through those same
 * setters, so loading values into an instance raises a notification for each value that differs
 * from the field's current one. The properties marked Ignore are the drag flag and four lock
 * objects; they stay in memory only and belong to this instance alone.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// A structure the player owns on the map, with its build or upgrade process, its collected
    /// income and its search cooldown. Changes are reported through PropertyChanged.
    /// </summary>
    [global::SQLite.Table("user_structure")]
    public class UserStructure : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, IUserStructure
    {
        /// <summary>
        /// Each setter passes this event's current delegate to RaisePropertyChanged at the moment
        /// of a change, so a handler added later is not called for earlier changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves every field at its default, with no notification because no setter runs. Ints and
        /// floats are 0, bools are false and ProcessType is null.
        /// </summary>
        public UserStructure()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // Each case goes through the property setter. On a new instance, SetInt("MapId", 5)
            // changes MapId from 0 to 5 and raises PropertyChanged once, while a second
            // SetInt("MapId", 5) raises nothing. Loading a row this way therefore notifies
            // subscribers once for each non-default int value.
            switch (columnName)
            {
                case "UserStructureId":
                    UserStructureId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "MapId":
                    MapId = value;
                    break;
                case "Rating":
                    Rating = value;
                    break;
                case "Rotation":
                    Rotation = value;
                    break;
                case "RemainTimeToSearch":
                    RemainTimeToSearch = value;
                    break;
                case "ImoTriggerId":
                    ImoTriggerId = value;
                    break;
                case "StaffUserCharacterId":
                    StaffUserCharacterId = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
            // The positions, the process progress and times, the collected coin and XP, and the
            // last update and search times all come in here as floats. An int property such as
            // Rotation matches no case in this switch and is ignored.
            switch (columnName)
            {
                case "PositionX":
                    PositionX = value;
                    break;
                case "PositionZ":
                    PositionZ = value;
                    break;
                case "ProcessProgress":
                    ProcessProgress = value;
                    break;
                case "ProcessStartGameTime":
                    ProcessStartGameTime = value;
                    break;
                case "ProcessEndGameTime":
                    ProcessEndGameTime = value;
                    break;
                case "CurrentCollectCoin":
                    CurrentCollectCoin = value;
                    break;
                case "CurrentCollectXp":
                    CurrentCollectXp = value;
                    break;
                case "LastUpdateCollectGameTime":
                    LastUpdateCollectGameTime = value;
                    break;
                case "LastSearchGameTime":
                    LastSearchGameTime = value;
                    break;
            }
        }

        /// <summary>
        /// No property is a double, so a float column delivered as a double is dropped here rather
        /// than narrowed to float.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
            // Only the four persisted flags are routed. KeepFingerGesture is a bool too, but it
            // cannot be set by name through this method.
            switch (columnName)
            {
                case "IsConstructing":
                    IsConstructing = value;
                    break;
                case "CanSearch":
                    CanSearch = value;
                    break;
                case "IsInvisible":
                    IsInvisible = value;
                    break;
                case "IsObstacleRemoved":
                    IsObstacleRemoved = value;
                    break;
            }
        }

        public virtual void SetString(string columnName, string value)
        {
            // ProcessType is the only string column. A null value passes the guard in its setter
            // if the field is not already null, and is then stored and notified.
            switch (columnName)
            {
                case "ProcessType":
                    ProcessType = value;
                    break;
            }
        }

        /// <summary>
        /// The setters from here down have no matching property type, so they leave the object and
        /// its subscribers untouched.
        /// </summary>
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
        /// SQLite assigns the key on insert. Any later assignment of that key through this setter
        /// raises PropertyChanged like any other change.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_structure_id")]
        public int UserStructureId
        {
            get { return _UserStructureId; }
            set
            {
                // This equality guard keeps a repeated assignment of the same value from raising
                // PropertyChanged, and every setter below uses the same guard.
                if (_UserStructureId == value)
                    return;

                _UserStructureId = value;
                // The field is written before the call, so a handler that reads UserStructureId
                // already sees the new value. The lambda names the property for the helper.
                this.RaisePropertyChanged(() => UserStructureId, PropertyChanged);
            }
        }
        private int _UserStructureId;

        /// <summary>
        /// Indexed, so sqlite-net creates a non-unique index on this column with the table; several
        /// placed structures can share one StructureId.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId
        {
            get { return _StructureId; }
            set
            {
                if (_StructureId == value)
                    return;

                _StructureId = value;
                this.RaisePropertyChanged(() => StructureId, PropertyChanged);
            }
        }
        private int _StructureId;

        [global::SQLite.Column("map_id")]
        public int MapId
        {
            get { return _MapId; }
            set
            {
                if (_MapId == value)
                    return;

                _MapId = value;
                this.RaisePropertyChanged(() => MapId, PropertyChanged);
            }
        }
        private int _MapId;

        [global::SQLite.Column("rating")]
        public int Rating
        {
            get { return _Rating; }
            set
            {
                if (_Rating == value)
                    return;

                _Rating = value;
                this.RaisePropertyChanged(() => Rating, PropertyChanged);
            }
        }
        private int _Rating;

        [global::SQLite.Column("position_x")]
        public float PositionX
        {
            get { return _PositionX; }
            set
            {
                // Floats are compared exactly, so a position that differs only by a rounding step
                // still counts as a change and raises PropertyChanged.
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

        /// <summary>
        /// Quarter turns, 0 to 3.
        /// </summary>
        [global::SQLite.Column("rotation")]
        public int Rotation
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
        private int _Rotation;

        [global::SQLite.Column("is_constructing")]
        public bool IsConstructing
        {
            get { return _IsConstructing; }
            set
            {
                if (_IsConstructing == value)
                    return;

                _IsConstructing = value;
                this.RaisePropertyChanged(() => IsConstructing, PropertyChanged);
            }
        }
        private bool _IsConstructing;

        /// <summary>
        /// One of the StructureProcess keys, "none" when idle.
        /// </summary>
        [global::SQLite.Column("process_type")]
        public string ProcessType
        {
            get { return _ProcessType; }
            set
            {
                // String == compares contents, so assigning an equal string from a different
                // source raises nothing, and two nulls also count as equal.
                if (_ProcessType == value)
                    return;

                _ProcessType = value;
                this.RaisePropertyChanged(() => ProcessType, PropertyChanged);
            }
        }
        private string _ProcessType;

        [global::SQLite.Column("process_progress")]
        public float ProcessProgress
        {
            get { return _ProcessProgress; }
            set
            {
                // NaN never equals itself. If the field already holds NaN, assigning NaN again
                // passes this check and raises PropertyChanged every time.
                if (_ProcessProgress == value)
                    return;

                _ProcessProgress = value;
                this.RaisePropertyChanged(() => ProcessProgress, PropertyChanged);
            }
        }
        private float _ProcessProgress;

        /// <summary>
        /// Start and end are set separately, each with its own notification. A handler that reads
        /// both after the first of two assignments sees the new start with the old end.
        /// </summary>
        [global::SQLite.Column("process_start_game_time")]
        public float ProcessStartGameTime
        {
            get { return _ProcessStartGameTime; }
            set
            {
                if (_ProcessStartGameTime == value)
                    return;

                _ProcessStartGameTime = value;
                this.RaisePropertyChanged(() => ProcessStartGameTime, PropertyChanged);
            }
        }
        private float _ProcessStartGameTime;

        [global::SQLite.Column("process_end_game_time")]
        public float ProcessEndGameTime
        {
            get { return _ProcessEndGameTime; }
            set
            {
                if (_ProcessEndGameTime == value)
                    return;

                _ProcessEndGameTime = value;
                this.RaisePropertyChanged(() => ProcessEndGameTime, PropertyChanged);
            }
        }
        private float _ProcessEndGameTime;

        /// <summary>
        /// Coin, XP and LastUpdateCollectGameTime are three independent properties. Updating all
        /// three raises three notifications, in the order of assignment, and a handler may observe
        /// the state in between.
        /// </summary>
        [global::SQLite.Column("current_collect_coin")]
        public float CurrentCollectCoin
        {
            get { return _CurrentCollectCoin; }
            set
            {
                if (_CurrentCollectCoin == value)
                    return;

                _CurrentCollectCoin = value;
                this.RaisePropertyChanged(() => CurrentCollectCoin, PropertyChanged);
            }
        }
        private float _CurrentCollectCoin;

        [global::SQLite.Column("current_collect_xp")]
        public float CurrentCollectXp
        {
            get { return _CurrentCollectXp; }
            set
            {
                if (_CurrentCollectXp == value)
                    return;

                _CurrentCollectXp = value;
                this.RaisePropertyChanged(() => CurrentCollectXp, PropertyChanged);
            }
        }
        private float _CurrentCollectXp;

        [global::SQLite.Column("last_update_collect_game_time")]
        public float LastUpdateCollectGameTime
        {
            get { return _LastUpdateCollectGameTime; }
            set
            {
                if (_LastUpdateCollectGameTime == value)
                    return;

                _LastUpdateCollectGameTime = value;
                this.RaisePropertyChanged(() => LastUpdateCollectGameTime, PropertyChanged);
            }
        }
        private float _LastUpdateCollectGameTime;

        [global::SQLite.Column("can_search")]
        public bool CanSearch
        {
            get { return _CanSearch; }
            set
            {
                if (_CanSearch == value)
                    return;

                _CanSearch = value;
                this.RaisePropertyChanged(() => CanSearch, PropertyChanged);
            }
        }
        private bool _CanSearch;

        /// <summary>
        /// RemainTimeToSearch is an int while LastSearchGameTime is a float, so a loader must send
        /// them through SetInt and SetFloat respectively. Sending this one through SetFloat matches
        /// no case.
        /// </summary>
        [global::SQLite.Column("remain_time_to_search")]
        public int RemainTimeToSearch
        {
            get { return _RemainTimeToSearch; }
            set
            {
                if (_RemainTimeToSearch == value)
                    return;

                _RemainTimeToSearch = value;
                this.RaisePropertyChanged(() => RemainTimeToSearch, PropertyChanged);
            }
        }
        private int _RemainTimeToSearch;

        [global::SQLite.Column("last_search_game_time")]
        public float LastSearchGameTime
        {
            get { return _LastSearchGameTime; }
            set
            {
                if (_LastSearchGameTime == value)
                    return;

                _LastSearchGameTime = value;
                this.RaisePropertyChanged(() => LastSearchGameTime, PropertyChanged);
            }
        }
        private float _LastSearchGameTime;

        [global::SQLite.Column("is_invisible")]
        public bool IsInvisible
        {
            get { return _IsInvisible; }
            set
            {
                if (_IsInvisible == value)
                    return;

                _IsInvisible = value;
                this.RaisePropertyChanged(() => IsInvisible, PropertyChanged);
            }
        }
        private bool _IsInvisible;

        [global::SQLite.Column("is_obstacle_removed")]
        public bool IsObstacleRemoved
        {
            get { return _IsObstacleRemoved; }
            set
            {
                if (_IsObstacleRemoved == value)
                    return;

                _IsObstacleRemoved = value;
                this.RaisePropertyChanged(() => IsObstacleRemoved, PropertyChanged);
            }
        }
        private bool _IsObstacleRemoved;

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

        /// <summary>
        /// Stored as a plain int with no index; a new instance holds 0 until a value is assigned.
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
        /// Set while the structure is placed by a drag, for that gesture only.
        /// </summary>
        [global::SQLite.Ignore]
        public bool KeepFingerGesture
        {
            get { return _KeepFingerGesture; }
            set
            {
                // Ignore keeps this flag out of the table, so an instance created from a stored
                // row starts with false. It still raises PropertyChanged on change, like the
                // persisted properties.
                if (_KeepFingerGesture == value)
                    return;

                _KeepFingerGesture = value;
                this.RaisePropertyChanged(() => KeepFingerGesture, PropertyChanged);
            }
        }
        private bool _KeepFingerGesture;

        /// <summary>
        /// The four lock objects are readonly and created with the instance, so they are never null
        /// or replaced. Two UserStructure instances for the same row hold different locks, so
        /// locking one does not exclude code working on the other.
        /// </summary>
        [global::SQLite.Ignore]
        public object ProcessLock
        {
            get { return _ProcessLock; }
        }
        private readonly object _ProcessLock = new object();

        /// <summary>
        /// A lock object separate from ProcessLock, so holding one does not block code that takes
        /// only the other.
        /// </summary>
        [global::SQLite.Ignore]
        public object CollectLock
        {
            get { return _CollectLock; }
        }
        private readonly object _CollectLock = new object();

        /// <summary>
        /// Like the other locks, it is marked Ignore, so it is neither stored nor restored with the
        /// row.
        /// </summary>
        [global::SQLite.Ignore]
        public object SearchLock
        {
            get { return _SearchLock; }
        }
        private readonly object _SearchLock = new object();

        /// <summary>
        /// The fourth and last per-instance lock, created with the object and kept for its
        /// lifetime.
        /// </summary>
        [global::SQLite.Ignore]
        public object CraftLock
        {
            get { return _CraftLock; }
        }
        private readonly object _CraftLock = new object();
    }
}
