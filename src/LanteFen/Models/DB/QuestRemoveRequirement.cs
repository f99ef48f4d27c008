/*
 * Maps a quest_remove_requirement row, which ties a quest to a structure id, a rating and a
 * quantity. Its columns and setters have the same shape as QuestStructureRequirement, so both
 * tables can be read the same way while staying separate. Every column is an int and is filled by
 * SetInt; the other setters ignore their input.
 */
using System;
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    /// <summary>
	/// Stores quest remove requirements.  
	/// </summary>
    [Table("quest_remove_requirement")]
    public class QuestRemoveRequirement : IDataAccessObject, IDataSetter
    {
        #region Properties
        [AutoIncrement, Column("quest_remove_requirement_id"), PrimaryKey]
        public int QuestRemoveRequirementId { get; set; }

        [Column("quest_id"), Indexed]
        public int QuestId { get; set; }

        /// <summary>
        /// StructureId and Rating each get their own single-column index rather than one combined
        /// index.
        /// </summary>
        [Column("structure_id"), Indexed]
        public int StructureId { get; set; }

        [Column("rating"), Indexed]
        public int Rating { get; set; }

        /// <summary>
        /// Not indexed and not bounded, so a zero or negative count is stored as given.
        /// </summary>
        [Column("quantity")]
        public int Quantity { get; set; }
        #endregion

        #region Constructor
        public QuestRemoveRequirement()
        {
        }
        #endregion
        #region Methods
        public virtual void SetInt(string columnName, int value)
        {
            // All five int properties have a case; a column name meant for another type, or a
            // misspelt name, is ignored without error.
            switch (columnName)
            {
                case ("QuestRemoveRequirementId"):
                    this.QuestRemoveRequirementId = value;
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
