/*
 * Maps one row of the map_cutscene table to a plain object. A row reader creates it with the empty
 * constructor and fills it through the IDataSetter methods, of which only SetInt and SetString
 * store anything. The properties are plain auto-properties, so assigning them raises no event.
 */
namespace LanteFen.Models.DB
{
    using System;

    /// <summary>
    /// A cutscene on the map, played in MapCutsceneOrder, with the dialog group it shows.
    /// </summary>
    [global::SQLite.Table("map_cutscene")]
    public class MapCutscene : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public MapCutscene()
        {
        }

        public virtual void SetInt(string columnName, int value)
        {
            // The cases use property names, not column names, and unknown names fall through
            // silently.
            switch (columnName)
            {
                case "MapCutsceneId":
                    MapCutsceneId = value;
                    break;
                case "MapCutsceneOrder":
                    MapCutsceneOrder = value;
                    break;
                case "DialogGroupId":
                    DialogGroupId = value;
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
            // MapCutsceneName is the only string column, and a null value is stored as given.
            switch (columnName)
            {
                case "MapCutsceneName":
                    MapCutsceneName = value;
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
        /// SQLite assigns this key on insert.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("map_cutscene_id")]
        public int MapCutsceneId { get; set; }

        [global::SQLite.Column("map_cutscene_name")]
        public string MapCutsceneName { get; set; }

        /// <summary>
        /// No index or uniqueness is declared, so two cutscenes may carry the same order value.
        /// </summary>
        [global::SQLite.Column("map_cutscene_order")]
        public int MapCutsceneOrder { get; set; }

        /// <summary>
        /// Stored as a bare int with no index. It stays 0, the default, when the column is never
        /// set.
        /// </summary>
        [global::SQLite.Column("dialog_group_id")]
        public int DialogGroupId { get; set; }
    }
}
