/*
 * Maps a quest_structure_requirement row that names a structure, a rating and a quantity a quest
 * requires. A loader fills it one column at a time through SetInt, using property names; the
 * float, string and other typed setters store nothing. Its layout matches QuestRemoveRequirement
 * field for field, so a change made to one is not carried to the other.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores required structures for a target quest.
	/// </summary>
    [Table("quest_structure_requirement")]
    public class QuestStructureRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        [AutoIncrement, Column("quest_structure_requirement_id"), PrimaryKey]
        public int QuestStructureRequirementId { get; set; }

        [Indexed, Column("quest_id")]
        public int QuestId { get; set; }

        /// <summary>
        /// StructureId and Rating are each indexed on their own, which helps lookups keyed on
        /// either value.
        /// </summary>
        [Column("structure_id"), Indexed]
        public int StructureId { get; set; }

        [Column("rating"), Indexed]
        public int Rating { get; set; }

        /// <summary>
        /// Quantity is the only column in this table without an index.
        /// </summary>
        [Column("quantity")]
        public int Quantity { get; set; }
        #endregion

        #region Constructor
        public QuestStructureRequirement()
        {
        }
        #endregion

        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // For example, SetInt("Quantity", 3) sets Quantity to 3, but SetInt("quantity", 3)
            // matches no case, because the string comparison is case-sensitive, and changes
            // nothing.
            switch (columnName)
            {
                case ("QuestStructureRequirementId"):
                    this.QuestStructureRequirementId = value;
                    break;
                case ("QuestId"):
                    this.QuestId = value;
                    break;
                case ("StructureId"):
                    this.StructureId = value;
                    break;
                case ("Rating"):
                    this.Rating = value;
                    break;
                case ("Quantity"):
                    this.Quantity = value; 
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
        #endregion
    } 
}
