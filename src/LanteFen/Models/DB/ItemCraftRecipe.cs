/*
 * Maps one row of item_craft_recipe, keyed directly by ItemId, holding int crafting values and one
 * text column, ItemCraftText. SetInt fills the seven int properties and SetString fills the single
 * string; the other typed setters store nothing.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("item_craft_recipe")]
    public class ItemCraftRecipe : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public ItemCraftRecipe()
        {
        }

        /// <summary>
        /// Compares columnName against property names with ordinal, case-sensitive matching.
        /// SetInt("CraftPeriod", 300) sets CraftPeriod to 300, but "craft_period" matches nothing
        /// and the call does nothing. Repeated calls overwrite, so the last one wins.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "ItemId":
                    ItemId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "Quantity":
                    Quantity = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "CraftPeriod":
                    CraftPeriod = value;
                    break;
                case "RushGem":
                    RushGem = value;
                    break;
                case "EarnXp":
                    EarnXp = value;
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
        /// ItemCraftText is the only string property; any other name, including "item_craft_text",
        /// is ignored.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "ItemCraftText":
                    ItemCraftText = value;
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
        /// A primary key without AutoIncrement, so the key comes from the data and the table holds
        /// at most one recipe row per ItemId; SQLite rejects a second insert with the same ItemId.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Indexed, like UnlockLevel, so queries by structure or by level can use an index created
        /// with the table.
        /// </summary>
        [global::SQLite.Indexed]
        [global::SQLite.Column("structure_id")]
        public int StructureId { get; set; }

        [global::SQLite.Column("quantity")]
        public int Quantity { get; set; }

        [global::SQLite.Column("unlock_level")]
        [global::SQLite.Indexed]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// CraftPeriod, RushGem and EarnXp are plain ints stored as given, with no range check in
        /// this class.
        /// </summary>
        [global::SQLite.Column("craft_period")]
        public int CraftPeriod { get; set; }

        [global::SQLite.Column("rush_gem")]
        public int RushGem { get; set; }

        [global::SQLite.Column("earn_xp")]
        public int EarnXp { get; set; }

        [global::SQLite.Column("item_craft_text")]
        public string ItemCraftText { get; set; }
    }
}
