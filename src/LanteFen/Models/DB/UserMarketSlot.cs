/*
 * Maps one slot row of user_market_slot to an object that reports its changes. Every property
 * except Status is an int, so SetInt and SetString alone have cases, and both assign through the
 * properties. Each property setter compares the new value with the stored one and returns early on
 * a match; otherwise it stores the value and calls RaisePropertyChanged with a lambda naming the
 * property and the current handler. Loading a row therefore raises one event per value that
 * differs from the object's current one. UpdateLock stays out of the table and gives the object
 * one fixed lock object.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// One slot of the player's market and the item on sale in it.
    /// </summary>
    [global::SQLite.Table("user_market_slot")]
    public class UserMarketSlot : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Listeners attached here hear of every property change, including changes made by the
        /// IDataSetter methods while a row is loaded.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public UserMarketSlot()
        {
        }

        /// <summary>
        /// Eight cases, one per int property. Matching is exact and case-sensitive, and any other
        /// name changes nothing and raises no event.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserMarketSlotId":
                    UserMarketSlotId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "Slot":
                    Slot = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
                case "CollectCoin":
                    CollectCoin = value;
                    break;
                case "CollectXp":
                    CollectXp = value;
                    break;
                case "MarketHotItemId":
                    MarketHotItemId = value;
                    break;
            }
        }

        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
        }

        /// <summary>
        /// Status is the one string column; going through the property means an equal string raises
        /// no event.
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
        /// Even the database-numbered id goes through the change check, so assigning a different id
        /// raises PropertyChanged like any other column.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_market_slot_id")]
        public int UserMarketSlotId
        {
            get { return _UserMarketSlotId; }
            set
            {
                // A new object starts with the field at 0, so assigning 0 raises nothing, while
                // assigning 12 stores it and raises one event.
                if (_UserMarketSlotId == value)
                    return;

                _UserMarketSlotId = value;
                this.RaisePropertyChanged(() => UserMarketSlotId, PropertyChanged);
            }
        }
        private int _UserMarketSlotId;

        /// <summary>
        /// Indexed but not unique, so one structure can own many slots, and lookups by structure
        /// use the index.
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

        /// <summary>
        /// Slot has no range or uniqueness rule here, so nothing in the schema stops two rows of
        /// one structure from holding the same slot number.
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

        [global::SQLite.Column("quantity")]
        public int Quantity
        {
            get { return _Quantity; }
            set
            {
                // Quantity is not checked against ItemId or Status here; any pairing a caller
                // assigns is stored and announced.
                if (_Quantity == value)
                    return;

                _Quantity = value;
                this.RaisePropertyChanged(() => Quantity, PropertyChanged);
            }
        }
        private int _Quantity;

        /// <summary>
        /// "locked", "empty", "occupied" or "collectable".
        /// </summary>
        [global::SQLite.Column("status")]
        public string Status
        {
            get { return _Status; }
            set
            {
                // String == compares by value, so assigning an equal but separate string raises
                // nothing. Null to null also returns early, while null to "locked" stores the
                // value and raises one event.
                if (_Status == value)
                    return;

                _Status = value;
                this.RaisePropertyChanged(() => Status, PropertyChanged);
            }
        }
        private string _Status;

        /// <summary>
        /// CollectCoin and CollectXp are separate columns, so a single slot can pay out both at
        /// once.
        /// </summary>
        [global::SQLite.Column("collect_coin")]
        public int CollectCoin
        {
            get { return _CollectCoin; }
            set
            {
                if (_CollectCoin == value)
                    return;

                _CollectCoin = value;
                this.RaisePropertyChanged(() => CollectCoin, PropertyChanged);
            }
        }
        private int _CollectCoin;

        [global::SQLite.Column("collect_xp")]
        public int CollectXp
        {
            get { return _CollectXp; }
            set
            {
                if (_CollectXp == value)
                    return;

                _CollectXp = value;
                this.RaisePropertyChanged(() => CollectXp, PropertyChanged);
            }
        }
        private int _CollectXp;

        /// <summary>
        /// A new object holds 0 here until a row or a caller sets it.
        /// </summary>
        [global::SQLite.Column("market_hot_item_id")]
        public int MarketHotItemId
        {
            get { return _MarketHotItemId; }
            set
            {
                if (_MarketHotItemId == value)
                    return;

                _MarketHotItemId = value;
                this.RaisePropertyChanged(() => MarketHotItemId, PropertyChanged);
            }
        }
        private int _MarketHotItemId;

        /// <summary>
        /// Ignore keeps the lock out of the table and out of change notification.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        /// <summary>
        /// Readonly and created with the object, so every read returns the same instance. A second
        /// object for the same row has a lock of its own.
        /// </summary>
        private readonly object _UpdateLock = new object();
    }
}
