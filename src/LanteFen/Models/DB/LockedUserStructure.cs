/*
 * Maps one row of the locked_user_structure table to an object the rest of the game can treat as
 * an IUserStructure. A row reader fills it column by column through the IDataSetter methods, which
 * route each property name to its setter. Each setter stores the value and calls
 * RaisePropertyChanged with the shared PropertyChanged event only when the value differs. Members
 * marked SQLite.Ignore are not stored. They answer the IUserStructure members either from the
 * stored key or with fixed values that show no build, income or search activity, while ProcessType
 * is kept only in memory.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// A structure placed on a tile group the player has not unlocked yet. Unlocking the group
    /// turns it into a UserStructure at the same place.
    /// </summary>
    [global::SQLite.Table("locked_user_structure")]
    public class LockedUserStructure : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, IUserStructure
    {
        /// <summary>
        /// Every notifying property below hands this one event to RaisePropertyChanged rather than
        /// raising it itself.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Parameterless so a table reader can create an empty instance and then fill it through
        /// the setters.
        /// </summary>
        public LockedUserStructure()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The keys are the C# property names, not the snake_case names in the Column
            // attributes, and the match is case-sensitive. A name with no case, such as
            // "locked_user_structure_id", is skipped without error.
            switch (columnName)
            {
                case "LockedUserStructureId":
                    LockedUserStructureId = value;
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
            }
        }

        /// <summary>
        /// Only the two position coordinates are floats, and there is no Y coordinate among the
        /// stored columns.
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
            }
        }

        /// <summary>
        /// Empty because no stored property here is a double, so any value passed in is dropped. A
        /// reader must pick the setter that matches the property's type.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "IsInvisible":
                    IsInvisible = value;
                    break;
            }
        }

        public virtual void SetString(string columnName, string value)
        {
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
        /// SQLite assigns this key on insert because of AutoIncrement, and UserStructureId below
        /// returns it.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("locked_user_structure_id")]
        public int LockedUserStructureId
        {
            get { return _LockedUserStructureId; }
            set
            {
                // The equality guard keeps a reload of an unchanged row from calling
                // RaisePropertyChanged. Since 0 is the field's default, setting 0 on a fresh
                // object raises nothing.
                if (_LockedUserStructureId == value)
                    return;

                _LockedUserStructureId = value;
                this.RaisePropertyChanged(() => LockedUserStructureId, PropertyChanged);
            }
        }
        private int _LockedUserStructureId;

        /// <summary>
        /// Indexed without uniqueness, so nothing in this class stops several locked rows from
        /// sharing one StructureId.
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
                // Float equality is exact, so 2.5f and 2.5001f count as different and raise a
                // change. A NaN never equals itself, so assigning NaN calls RaisePropertyChanged
                // every time.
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

        /// <summary>
        /// A locked structure is known to the views by its own id.
        /// </summary>
        [global::SQLite.Ignore]
        public int UserStructureId
        {
            // Not stored and read-only. It follows LockedUserStructureId whenever that key is set,
            // yet no change is raised under this property's own name.
            get { return LockedUserStructureId; }
        }

        /// <summary>
        /// Nothing is built, collected or searched on a locked tile group.
        /// </summary>
        [global::SQLite.Ignore]
        public bool IsConstructing
        {
            get { return false; }
        }

        /// <summary>
        /// Set to "locked" when the model loads the row.
        /// </summary>
        [global::SQLite.Ignore]
        public string ProcessType
        {
            get { return _ProcessType; }
            // Not a column, so the value is lost when the row is reloaded and stays null on a new
            // instance until it is assigned. A change is still reported through
            // RaisePropertyChanged.
            set
            {
                if (_ProcessType == value)
                    return;

                _ProcessType = value;
                this.RaisePropertyChanged(() => ProcessType, PropertyChanged);
            }
        }
        private string _ProcessType;

        [global::SQLite.Ignore]
        public float ProcessProgress
        {
            // Fixed at zero, as are the coin, xp and search-time members below, so any reader of
            // progress or income from a locked structure always gets none.
            get { return 0f; }
        }

        [global::SQLite.Ignore]
        public float CurrentCollectCoin
        {
            get { return 0f; }
        }

        [global::SQLite.Ignore]
        public float CurrentCollectXp
        {
            get { return 0f; }
        }

        [global::SQLite.Ignore]
        public int RemainTimeToSearch
        {
            get { return 0; }
        }

        [global::SQLite.Ignore]
        public bool CanSearch
        {
            // Constant false regardless of RemainTimeToSearch, so the zero wait time above never
            // enables a search here.
            get { return false; }
        }
    }
}
