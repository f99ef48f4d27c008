/*
 * Maps one row of the SQLite "item" table onto a plain object, using sqlite-net attributes for the
 * table name, column names, key and indexes. Rows can also be filled one field at a time through
 * the typed Set methods. Each of these switches on a property name and assigns the matching
 * property. Every property can be reached from exactly one setter, the one whose parameter type
 * matches the property's type: the twelve int properties through SetInt, the two bools through
 * SetBool and the twelve strings through SetString. Setters for types that have no property here
 * accept the call and store nothing.
 */
namespace LanteFen.Models.DB
{
    using System;

    [global::SQLite.Table("item")]
    public class Item : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter
    {
        public Item()
        {
        }

        /// <summary>
        /// Compares columnName against the property names with ordinal, case-sensitive matching,
        /// not against the snake_case names in the Column attributes. So SetInt("ItemId", 7) sets
        /// ItemId to 7, while SetInt("item_id", 7) matches no case and leaves the object unchanged.
        /// A null columnName also matches nothing and throws nothing. Calling twice with the same
        /// name keeps the last value.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "ItemId":
                    ItemId = value;
                    break;
                case "BuyGem":
                    BuyGem = value;
                    break;
                case "SellCoin":
                    SellCoin = value;
                    break;
                case "UnlockLevel":
                    UnlockLevel = value;
                    break;
                case "ItemTimeNeeded":
                    ItemTimeNeeded = value;
                    break;
                case "StructureHintBuyGem":
                    StructureHintBuyGem = value;
                    break;
                case "ItemOrderSkipGem":
                    ItemOrderSkipGem = value;
                    break;
                case "ItemOrderStructureId":
                    ItemOrderStructureId = value;
                    break;
                case "ItemOrderCoin":
                    ItemOrderCoin = value;
                    break;
                case "ItemOrderGem":
                    ItemOrderGem = value;
                    break;
                case "ItemOrderXp":
                    ItemOrderXp = value;
                    break;
                case "EffortValue":
                    EffortValue = value;
                    break;
            }
        }

        /// <summary>
        /// The item table has no float column, so values passed here are dropped; a numeric value
        /// sent to SetFloat instead of SetInt never reaches its property.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Only Edible and Servable are bool; a 0 or 1 for these names sent through SetInt is
        /// ignored, because SetInt has no case for them.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "Edible":
                    Edible = value;
                    break;
                case "Servable":
                    Servable = value;
                    break;
            }
        }

        /// <summary>
        /// Assigns the reference as given, so a null value is stored as null.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "ItemType":
                    ItemType = value;
                    break;
                case "OrderNoun1":
                    OrderNoun1 = value;
                    break;
                case "OrderNoun2":
                    OrderNoun2 = value;
                    break;
                case "OrderNoun3":
                    OrderNoun3 = value;
                    break;
                case "OrderNoun4":
                    OrderNoun4 = value;
                    break;
                case "ItemName":
                    ItemName = value;
                    break;
                case "ItemDescription":
                    ItemDescription = value;
                    break;
                case "GotQuestItemText":
                    GotQuestItemText = value;
                    break;
                case "PluralName":
                    PluralName = value;
                    break;
                case "ItemSpriteName":
                    ItemSpriteName = value;
                    break;
                case "ItemIconPath":
                    ItemIconPath = value;
                    break;
                case "CraftingSfx":
                    CraftingSfx = value;
                    break;
            }
        }

        /// <summary>
        /// Date, byte, short, unsigned, long, decimal and blob values all land in empty setters
        /// like this one, since no property of those types exists.
        /// </summary>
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
        /// AutoIncrement lets SQLite generate this key when a row is inserted; filling objects by
        /// hand through SetInt("ItemId", ...) can still overwrite it in memory.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("item_id")]
        public int ItemId { get; set; }

        /// <summary>
        /// Indexed, so sqlite-net creates an index on item_type when it creates the table, and
        /// queries that filter by this column can use it.
        /// </summary>
        [global::SQLite.Column("item_type")]
        [global::SQLite.Indexed]
        public string ItemType { get; set; }

        [global::SQLite.Column("edible")]
        public bool Edible { get; set; }

        [global::SQLite.Column("servable")]
        public bool Servable { get; set; }

        /// <summary>
        /// Four separate noun columns rather than one list; each is set only by its own name,
        /// OrderNoun1 to OrderNoun4, in SetString.
        /// </summary>
        [global::SQLite.Column("order_noun_1")]
        public string OrderNoun1 { get; set; }

        [global::SQLite.Column("order_noun_2")]
        public string OrderNoun2 { get; set; }

        [global::SQLite.Column("order_noun_3")]
        public string OrderNoun3 { get; set; }

        [global::SQLite.Column("order_noun_4")]
        public string OrderNoun4 { get; set; }

        [global::SQLite.Column("buy_gem")]
        public int BuyGem { get; set; }

        [global::SQLite.Column("sell_coin")]
        public int SellCoin { get; set; }

        /// <summary>
        /// Also indexed; together with ItemType and ItemOrderStructureId, these are the only
        /// indexed non-key columns of the table.
        /// </summary>
        [global::SQLite.Column("unlock_level")]
        [global::SQLite.Indexed]
        public int UnlockLevel { get; set; }

        [global::SQLite.Column("item_name")]
        public string ItemName { get; set; }

        [global::SQLite.Column("item_description")]
        public string ItemDescription { get; set; }

        [global::SQLite.Column("item_time_needed")]
        public int ItemTimeNeeded { get; set; }

        [global::SQLite.Column("got_quest_item_text")]
        public string GotQuestItemText { get; set; }

        [global::SQLite.Column("plural_name")]
        public string PluralName { get; set; }

        [global::SQLite.Column("item_sprite_name")]
        public string ItemSpriteName { get; set; }

        [global::SQLite.Column("item_icon_path")]
        public string ItemIconPath { get; set; }

        [global::SQLite.Column("structure_hint_buy_gem")]
        public int StructureHintBuyGem { get; set; }

        [global::SQLite.Column("item_order_skip_gem")]
        public int ItemOrderSkipGem { get; set; }

        /// <summary>
        /// Indexed int column whose value is stored as given; nothing here checks it against any
        /// other table.
        /// </summary>
        [global::SQLite.Column("item_order_structure_id")]
        [global::SQLite.Indexed]
        public int ItemOrderStructureId { get; set; }

        [global::SQLite.Column("item_order_coin")]
        public int ItemOrderCoin { get; set; }

        [global::SQLite.Column("item_order_gem")]
        public int ItemOrderGem { get; set; }

        [global::SQLite.Column("item_order_xp")]
        public int ItemOrderXp { get; set; }

        [global::SQLite.Column("effort_value")]
        public int EffortValue { get; set; }

        [global::SQLite.Column("crafting_sfx")]
        public string CraftingSfx { get; set; }
    }
}
