/*
 * Maps one row of the user_structure_boost table through sqlite-net attributes and fills its
 * fields by name through the IDataSetter callbacks. A reader hands each column value to the Set
 * method for its type, together with a name. Only SetInt and SetString act, and they match the C#
 * property names rather than the snake_case names given in the Column attributes.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The boost level bought for one structure type; BoostType is "speed_up", "coin" or "xp".
    /// </summary>
    [global::SQLite.Table("user_structure_boost")]
    public class UserStructureBoost : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserStructureBoost()
        {
        }

        /// <summary>
        /// Sets the three int properties. A name with no case, including a column name such as
        /// "structure_id", falls through, and the value is dropped without error.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserStructureBoostId":
                    UserStructureBoostId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "BoostRating":
                    BoostRating = value;
                    break;
            }
        }

        /// <summary>
        /// The class has no float, double, bool or other such property, so this setter and the
        /// other empty ones discard whatever they receive.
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

        /// <summary>
        /// BoostType is the only string property. Nothing here checks it, so a value other than the
        /// three documented ones is stored as given.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "BoostType":
                    BoostType = value;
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
        /// Because of AutoIncrement, SQLite assigns the id on insert, so a new object can be
        /// inserted with the id left at 0.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_structure_boost_id")]
        public int UserStructureBoostId { get; set; }

        /// <summary>
        /// Indexed so rows can be looked up by structure. Nothing in this mapping makes a structure
        /// and boost type pair unique.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId { get; set; }

        [global::SQLite.Column("boost_type")]
        public string BoostType { get; set; }

        [global::SQLite.Column("boost_rating")]
        public int BoostRating { get; set; }
    }
}
