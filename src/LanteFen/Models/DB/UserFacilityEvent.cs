/*
 * Maps a row of user_facility_event, tying a facility event id to a placed structure through
 * UserStructureId, with a status string and float start, end and progress values. The typed
 * setters copy values in by property name and ignore all other names. An extra UpdateLock object,
 * kept out of the table, gives each instance something callers can lock on.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// An event running at a facility the player owns.
    /// </summary>
    [global::SQLite.Table("user_facility_event")]
    public class UserFacilityEvent : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserFacilityEvent()
        {
        }

        /// <summary>
        /// Takes property names, not column names: "UserStructureId" is matched, while
        /// "user_structure_id" is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserFacilityEventId":
                    UserFacilityEventId = value;
                    break;
                case "UserStructureId":
                    UserStructureId = value;
                    break;
                case "FacilityEventId":
                    FacilityEventId = value;
                    break;
            }
        }

        /// <summary>
        /// Start, end and progress are all floats, so all three arrive here. ProcessProgress has no
        /// range check, so any float value is kept.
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

        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_facility_event_id")]
        public int UserFacilityEventId { get; set; }

        /// <summary>
        /// Indexed so that events can be looked up by structure without a full table scan. The
        /// index is not unique, so nothing here stops several events from pointing at the same
        /// structure.
        /// </summary>
        [global::SQLite.Column("user_structure_id")]
        [global::SQLite.Indexed]
        public int UserStructureId { get; set; }

        [global::SQLite.Column("facility_event_id")]
        public int FacilityEventId { get; set; }

        [global::SQLite.Column("status")]
        public string Status { get; set; }

        [global::SQLite.Column("start_game_time")]
        public float StartGameTime { get; set; }

        [global::SQLite.Column("end_game_time")]
        public float EndGameTime { get; set; }

        [global::SQLite.Column("process_progress")]
        public float ProcessProgress { get; set; }

        /// <summary>
        /// Ignore keeps this out of the table. The lock object is created per instance, so two
        /// objects loaded for the same row do not share it, and locking one does not block code
        /// that holds the other.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
