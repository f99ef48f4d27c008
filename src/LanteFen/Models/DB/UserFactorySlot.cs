/*
 * Maps a row of user_factory_slot and reports each change through INotifyPropertyChanged. Every
 * mapped property has a private backing field. Its setter returns early when the new value equals
 * the old one; otherwise it stores the value and calls RaisePropertyChanged with the event and a
 * lambda naming the property. Because the typed setters assign through these properties, loading a
 * row raises one notification for each column whose value differs from the current one. UpdateLock
 * is not mapped and gives callers a per-instance object to lock on.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// One production slot of a factory the player owns and the item crafting in it.
    /// </summary>
    [global::SQLite.Table("user_factory_slot")]
    public class UserFactorySlot : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a listener subscribes. It is handed to RaisePropertyChanged rather than
        /// invoked here.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public UserFactorySlot()
        {
        }

        /// <summary>
        /// Each case goes through the property setter, so a value equal to the current one raises
        /// nothing. On a fresh instance, setting Slot to 0 raises nothing because 0 is already the
        /// default.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserFactorySlotId":
                    UserFactorySlotId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "UserStructureId":
                    UserStructureId = value;
                    break;
                case "Slot":
                    Slot = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
            }
        }

        /// <summary>
        /// Floats are compared with ==, so setting the same time twice is silent. NaN never equals
        /// itself, however, so assigning NaN raises an event every time.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "StartGameTime":
                    StartGameTime = value;
                    break;
                case "EndGameTime":
                    EndGameTime = value;
                    break;
                case "ProcessProgress":
                    ProcessProgress = value;
                    break;
            }
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
        }

        /// <summary>
        /// String == compares by value, so an equal string from another source raises nothing, and
        /// null over null raises nothing either.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "Status":
                    Status = value;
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
        /// The key also notifies on change, so a listener sees an id assignment like that of any
        /// other column.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_factory_slot_id")]
        public int UserFactorySlotId
        {
            get { return _UserFactorySlotId; }
            // The setters in this class all follow one order: compare, store, then notify.
            // Whenever a handler runs, the property already returns the new value.
            set
            {
                if (_UserFactorySlotId == value)
                    return;

                _UserFactorySlotId = value;
                this.RaisePropertyChanged(() => UserFactorySlotId, PropertyChanged);
            }
        }
        private int _UserFactorySlotId;

        /// <summary>
        /// StructureId and UserStructureId are separate indexed columns. Either can be used to find
        /// slots, and neither setter checks the other.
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

        [global::SQLite.Column("user_structure_id")]
        [global::SQLite.Indexed]
        public int UserStructureId
        {
            get { return _UserStructureId; }
            set
            {
                if (_UserStructureId == value)
                    return;

                _UserStructureId = value;
                this.RaisePropertyChanged(() => UserStructureId, PropertyChanged);
            }
        }
        private int _UserStructureId;

        /// <summary>
        /// Slot is a plain int with no bound, and this code does not stop two rows from having the
        /// same slot number for one structure.
        /// </summary>
        [global::SQLite.Column("slot")]
        public int Slot
        {
            get { return _Slot; }
            set
            {
                if (_Slot == value)
                    return;

                _Slot = value;
                this.RaisePropertyChanged(() => Slot, PropertyChanged);
            }
        }
        private int _Slot;

        [global::SQLite.Column("item_id")]
        public int ItemId
        {
            get { return _ItemId; }
            set
            {
                if (_ItemId == value)
                    return;

                _ItemId = value;
                this.RaisePropertyChanged(() => ItemId, PropertyChanged);
            }
        }
        private int _ItemId;

        [global::SQLite.Column("status")]
        public string Status
        {
            get { return _Status; }
            set
            {
                if (_Status == value)
                    return;

                _Status = value;
                this.RaisePropertyChanged(() => Status, PropertyChanged);
            }
        }
        private string _Status;

        [global::SQLite.Column("start_game_time")]
        public float StartGameTime
        {
            get { return _StartGameTime; }
            set
            {
                if (_StartGameTime == value)
                    return;

                _StartGameTime = value;
                this.RaisePropertyChanged(() => StartGameTime, PropertyChanged);
            }
        }
        private float _StartGameTime;

        [global::SQLite.Column("end_game_time")]
        public float EndGameTime
        {
            get { return _EndGameTime; }
            set
            {
                if (_EndGameTime == value)
                    return;

                _EndGameTime = value;
                this.RaisePropertyChanged(() => EndGameTime, PropertyChanged);
            }
        }
        private float _EndGameTime;

        /// <summary>
        /// ProcessProgress is stored without clamping, so any float passed in, including values
        /// outside 0 to 1, is kept and reported.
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
        /// Excluded from the table by Ignore and not part of change notification. A new lock object
        /// is made for each instance, so it guards only this object, not the row it was loaded
        /// from.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
