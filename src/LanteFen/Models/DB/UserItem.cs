/*
 * Maps a row of user_item, one row per item id, to an object that also reports its changes. ItemId
 * and Quantity raise PropertyChanged through the RaisePropertyChanged extension only when the
 * stored value really changes. SetInt writes through those properties, so loading a row into an
 * object notifies listeners of each value that differs. UpdateLock is kept out of the table and
 * gives the object one fixed lock object.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// The quantity of one item in the player's storage.
    /// </summary>
    [global::SQLite.Table("user_item")]
    public class UserItem : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public UserItem()
        {
        }

        /// <summary>
        /// Assigns through the properties rather than the backing fields, so the equality check and
        /// the change notification apply to loaded values too. For example, a fresh object with
        /// Quantity 0 raises nothing for SetInt("Quantity", 0) and raises one event for
        /// SetInt("Quantity", 7).
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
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
        /// One row per item, so the item id is the key.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("item_id")]
        public int ItemId
        {
            get { return _ItemId; }
            set
            {
                // Returning early on an equal value keeps repeated assignments from raising
                // events.
                if (_ItemId == value)
                    return;

                _ItemId = value;
                // The lambda names the property for the event, and the handler is passed as it
                // stands at the moment of the change.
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
                // Quantity has no range check here, so a negative value is stored and announced
                // like any other.
                if (_Quantity == value)
                    return;

                _Quantity = value;
                this.RaisePropertyChanged(() => Quantity, PropertyChanged);
            }
        }
        private int _Quantity;

        /// <summary>
        /// Ignore keeps the lock out of the table. The readonly field behind it means every read
        /// returns the same object for this instance.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
