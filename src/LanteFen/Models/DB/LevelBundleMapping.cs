/*
 * Maps one row of level_bundle_mapping, keyed by UserLevel, holding a NotifyLevel and two bundle
 * names as strings. SetInt assigns the two ints and SetString assigns the two strings; the
 * remaining typed setters ignore their input.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("level_bundle_mapping")]
    public class LevelBundleMapping : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public LevelBundleMapping()
        {
        }

        /// <summary>
        /// Matches property names case-sensitively: SetInt("NotifyLevel", 5) sets NotifyLevel to 5,
        /// while "notify_level" or null falls through with no change.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "NotifyLevel":
                    NotifyLevel = value;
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
        /// Stores the given reference as it is, including null.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "StructureBundleName":
                    StructureBundleName = value;
                    break;
                case "CharacterBundleName":
                    CharacterBundleName = value;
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
        /// The primary key is taken from the data, not generated, so each UserLevel has at most one
        /// mapping row; inserting a second row with the same level fails on the key.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("user_level")]
        public int UserLevel { get; set; }

        /// <summary>
        /// A plain int with no index, unlike UserLevel, which is the key.
        /// </summary>
        [global::SQLite.Column("notify_level")]
        public int NotifyLevel { get; set; }

        /// <summary>
        /// StructureBundleName and CharacterBundleName are independent columns; either can be null
        /// without affecting the other.
        /// </summary>
        [global::SQLite.Column("structure_bundle_name")]
        public string StructureBundleName { get; set; }

        [global::SQLite.Column("character_bundle_name")]
        public string CharacterBundleName { get; set; }
    }
}
