/*
 * Maps one row of user_structure_spot: a numbered spot of a user structure, the character in it,
 * whether it can serve, and the game time of its last serve. Values arrive through the IDataSetter
 * methods by C# property name. Ints come through SetInt, LastServeGameTime through SetFloat and
 * CanServe through SetBool, and other names and types are dropped. Each instance also carries a
 * lock object that is not stored, so code can lock on one spot object while it changes that
 * object.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// One serving spot of a user structure and the character using it.
    /// </summary>
    [global::SQLite.Table("user_structure_spot")]
    public class UserStructureSpot : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserStructureSpot()
        {
        }

        /// <summary>
        /// Sets the four int properties. Matching is ordinal and case sensitive, so "spot" would
        /// not reach Spot.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserStructureSpotId":
                    UserStructureSpotId = value;
                    break;
                case "UserStructureId":
                    UserStructureId = value;
                    break;
                case "Spot":
                    Spot = value;
                    break;
                case "UserCharacterId":
                    UserCharacterId = value;
                    break;
            }
        }

        /// <summary>
        /// LastServeGameTime is the only float. A value for it that arrives as a double goes to
        /// SetDouble and is lost.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "LastServeGameTime":
                    LastServeGameTime = value;
                    break;
            }
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// CanServe is the only bool, and any other name leaves the object unchanged.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "CanServe":
                    CanServe = value;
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
        /// With AutoIncrement, SQLite assigns the id on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_structure_spot_id")]
        public int UserStructureSpotId { get; set; }

        /// <summary>
        /// Indexed so all spots of one user structure can be read by this id.
        /// </summary>
        [global::SQLite.Column("user_structure_id")]
        [global::SQLite.Indexed]
        public int UserStructureId { get; set; }

        /// <summary>
        /// Numbered from 1.
        /// </summary>
        [global::SQLite.Column("spot")]
        public int Spot { get; set; }

        [global::SQLite.Column("user_character_id")]
        public int UserCharacterId { get; set; }

        [global::SQLite.Column("can_serve")]
        public bool CanServe { get; set; }

        [global::SQLite.Column("last_serve_game_time")]
        public float LastServeGameTime { get; set; }

        /// <summary>
        /// Marked Ignore, so sqlite-net neither creates a column for it nor tries to read or write
        /// it.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        /// <summary>
        /// Created once per instance and never replaced. Locking therefore only orders code that
        /// holds the same object, and two objects loaded for the same row have separate locks.
        /// </summary>
        private readonly object _UpdateLock = new object();
    }
}
