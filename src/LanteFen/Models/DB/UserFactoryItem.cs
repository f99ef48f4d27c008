/*
 * Maps a row of user_factory_item, which holds an item id and quantity against a placed structure.
 * Only SetInt has cases because every column is an int; the remaining setters ignore their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A crafted item waiting at its factory to be collected.
    /// </summary>
    [global::SQLite.Table("user_factory_item")]
    public class UserFactoryItem : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserFactoryItem()
        {
        }

        /// <summary>
        /// Matches on property names such as "Quantity". The value is stored as given, so a zero or
        /// negative quantity is kept.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserFactoryItemId":
                    UserFactoryItemId = value;
                    break;
                case "UserStructureId":
                    UserStructureId = value;
                    break;
                case "ItemId":
                    ItemId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
            }
        }

        /// <summary>
        /// No float column exists here, so this setter and every later one is a no-op.
        /// </summary>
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
        /// Assigned by SQLite on insert through AutoIncrement, so the default 0 on a new instance
        /// is replaced by the generated id.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_factory_item_id")]
        public int UserFactoryItemId { get; set; }

        /// <summary>
        /// Indexed for lookup by structure. The index is not unique, so several item rows may share
        /// one UserStructureId.
        /// </summary>
        [global::SQLite.Column("user_structure_id")]
        [global::SQLite.Indexed]
        public int UserStructureId { get; set; }

        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }
    }
}
