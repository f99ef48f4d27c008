/*
 * Maps user_tutorial, with one row per tutorial and its state kept as text. The IDataSetter
 * methods take values by C# property name. SetInt sets the row id, SetString sets the tutorial
 * name and state, and the other typed setters ignore their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// The state of one tutorial, named by its TutorialId.
    /// </summary>
    [global::SQLite.Table("user_tutorial")]
    public class UserTutorial : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public UserTutorial()
        {
        }

        /// <summary>
        /// Only the row id is an int; the tutorial itself is identified by the TutorialId string.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserTutorialId":
                    UserTutorialId = value;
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
        /// Both strings are stored exactly as given. A state outside the three listed values, or a
        /// misspelled enum name, is kept without complaint.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "TutorialId":
                    TutorialId = value;
                    break;
                case "State":
                    State = value;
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
        /// With AutoIncrement, SQLite numbers rows on insert. This id is separate from TutorialId,
        /// which is neither indexed nor a key in this mapping.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_tutorial_id")]
        public int UserTutorialId { get; set; }

        /// <summary>
        /// The TutorialId enum name.
        /// </summary>
        [global::SQLite.Column("tutorial_id")]
        public string TutorialId { get; set; }

        /// <summary>
        /// "locked", "started" or "finished".
        /// </summary>
        [global::SQLite.Column("state")]
        public string State { get; set; }
    }
}
