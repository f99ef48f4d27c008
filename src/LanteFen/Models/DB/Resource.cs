/*
 * Extends Structure with int settings, grouped for scripting, that govern searching a resource: a
 * cooldown, a search period, and the energy, xp and rush-gem amounts tied to a search. Each setter
 * first passes the name and value to the Structure implementation, so base columns are filled as
 * before. SetInt then also checks the five fields declared here, while the other typed setters
 * only forward and add nothing. No Table attribute is placed on this class itself.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
    /// <summary>
    /// Resource.
    /// </summary>
    public class Resource : Structure, IDataAccessObject, IDataSetter, IEditable, IRemovable, ISearchable
    {
        #region Properties

        #region Properties for Scripting.

        /// <summary>
        /// The five script values below are plain ints with no range checks; a period or cost of 0
        /// or less is stored as given.
        /// </summary>
        [Column("cooldown_period")]
        public int CooldownPeriod { get; set; }

        [Column("resources_search_period")]
        public int ResourcesSearchPeriod { get; set; }

        [Column("search_energy")]
        public int SearchEnergy { get; set; }

        [Column("search_xp")]
        public int SearchXp { get; set; }

        [Column("search_rush_gem")]
        public int SearchRushGem { get; set; }

		#endregion

		#endregion Properties

        #region Methods
        public override void SetInt(string columnName, int value)
        {
            // The base call comes first so every name Structure handles is still set; the switch
            // below only adds this class's own five fields.
            base.SetInt(columnName, value);

            // A name known to neither the base class nor this switch leaves the object unchanged.
            switch (columnName)
            {
                case "CooldownPeriod":
                    CooldownPeriod = value;
                    break;
                case "ResourcesSearchPeriod":
                    ResourcesSearchPeriod = value;
                    break;
                case "SearchEnergy":
                    SearchEnergy = value;
                    break;
                case "SearchXp":
                    SearchXp = value;
                    break;
                case "SearchRushGem":
                    SearchRushGem = value;
                    break;
            }

        }

        /// <summary>
        /// Each remaining override only forwards to Structure; a new float, string or other non-int
        /// column on Resource would need its own case in the matching override.
        /// </summary>
        public override void SetFloat(string columnName, float value)
        {
            base.SetFloat(columnName, value);
        }

        public override void SetDouble(string columnName, double value)
        {
            base.SetDouble(columnName, value);
        }

        public override void SetBool(string columnName, bool value)
        {
            base.SetBool(columnName, value);
        }

        public override void SetString(string columnName, string value)
        {
            base.SetString(columnName, value);
        }

        public override void SetDateTime(string columnName, DateTime value)
        {
            base.SetDateTime(columnName, value);
        }

        public override void SetByte(string columnName, byte value)
        {
            base.SetByte(columnName, value);
        }

        public override void SetSByte(string columnName, sbyte value)
        {
            base.SetSByte(columnName, value);
        }

        public override void SetInt16(string columnName, short value)
        {
            base.SetInt16(columnName, value);
        }

        public override void SetUInt16(string columnName, ushort value)
        {
            base.SetUInt16(columnName, value);
        }

        public override void SetUInt32(string columnName, uint value)
        {
            base.SetUInt32(columnName, value);
        }

        public override void SetLong(string columnName, long value)
        {
            base.SetLong(columnName, value);
        }

        public override void SetDecimal(string columnName, decimal value)
        {
            base.SetDecimal(columnName, value);
        }

        public override void SetByteArray(string columnName, byte[] value)
        {
            base.SetByteArray(columnName, value);
        }

        #endregion

    } // Resource
}
