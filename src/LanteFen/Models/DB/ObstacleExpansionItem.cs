/*
 * Maps a row of the obstacle_expansion_item table. SetInt fills the id, StructureId, ItemId and
 * Tier, SetFloat fills Chance, and all other typed setters discard their value. Both StructureId
 * and ItemId are indexed, so rows can be looked up by either one.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("obstacle_expansion_item")]
	public class ObstacleExpansionItem : IDataAccessObject, IDataSetter
	{
        [PrimaryKey, Column("obstacle_expansion_item_id"), AutoIncrement]
        public int ObstacleExpansionItemId { get; set; }

        [Column("structure_id"), Indexed]
        public int StructureId { get; set; }

        [Column("item_id"), Indexed]
        public int ItemId { get; set; }

        [Column("tier")]
        public int Tier { get; set; }

        /// <summary>
        /// No bounds are applied here: any float passed to SetFloat under this name is stored
        /// unchanged.
        /// </summary>
        [Column("chance")]
        public float Chance { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // Tier shares this switch with the id columns, and a name that matches none of the
            // four cases leaves the object untouched.
            switch(columnName)
            {
                case "ObstacleExpansionItemId":
                    this.ObstacleExpansionItemId = (int)value;
                    break;
                case "StructureId":
                    this.StructureId = (int)value;
                    break;
                case "ItemId":
                    this.ItemId = (int)value;
                    break;
                case "Tier":
                    this.Tier = (int)value;
                    break;
            }
		}
        /// <summary>
        /// This is the only way to set Chance; a value sent through SetDouble is ignored and Chance
        /// stays 0.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "Chance":
                    this.Chance = (float)value;
                    break;
            }
        }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value) { }
        public virtual void SetDateTime(string columnName, DateTime value) { }
        public virtual void SetByte(string columnName, byte value) { }
        public virtual void SetSByte(string columnName, sbyte value) { }
        public virtual void SetInt16(string columnName, short value) { }
        public virtual void SetUInt16(string columnName, ushort value) { }
        public virtual void SetUInt32(string columnName, uint value) { }
        public virtual void SetLong(string columnName, long value) { }
        public virtual void SetDecimal(string columnName, decimal value) { }
        public virtual void SetByteArray(string columnName, byte[] value) { }
    }
}
