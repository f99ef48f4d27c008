/*
 * Maps a row of the order_boat_noun table, splitting its columns between two setters. SetInt fills
 * the id, LevelShowFrom and the two animation ids, and SetString fills Npc, four adjectives and
 * four phrases. Every other typed setter is empty, and a name that is not listed in the right
 * setter is ignored. The adjectives and phrases are held as four numbered properties each, so each
 * one needs its own case in SetString.
 */
namespace LanteFen.Models.DB
{
	using global::EvdaFen.Data;
	using global::SQLite;
	using System;

	[Table("order_boat_noun")]
	public class OrderBoatNoun : IDataAccessObject, IDataSetter
	{
        [Column("order_boat_noun_id"), PrimaryKey, AutoIncrement]
        public int OrderBoatNounId { get; set; }

        /// <summary>
        /// Npc is stored as text rather than as an id, and it is not indexed.
        /// </summary>
        [Column("npc")]
        public string Npc { get; set; }

        [Column("level_show_from")]
        public int LevelShowFrom { get; set; }

        /// <summary>
        /// Adjective1 to Adjective4 map to adjective_1 to adjective_4; the loader must use the
        /// names without the underscore, because those are what SetString matches.
        /// </summary>
        [Column("adjective_1")]
        public string Adjective1 { get; set; }

        [Column("adjective_2")]
        public string Adjective2 { get; set; }

        [Column("adjective_3")]
        public string Adjective3 { get; set; }

        [Column("adjective_4")]
        public string Adjective4 { get; set; }

        [Column("phrase_1")]
        public string Phrase1 { get; set; }

        [Column("phrase_2")]
        public string Phrase2 { get; set; }

        [Column("phrase_3")]
        public string Phrase3 { get; set; }

        [Column("phrase_4")]
        public string Phrase4 { get; set; }

        /// <summary>
        /// FaceAnimation and BodyAnimation are separately indexed int columns that only SetInt can
        /// set.
        /// </summary>
        [Column("face_animation"), Indexed]
        public int FaceAnimation { get; set; }

        [Indexed, Column("body_animation")]
        public int BodyAnimation { get; set; }

        public virtual void SetInt(string columnName, int value)
		{
            // LevelShowFrom goes through SetInt; passing it to SetString, even as digits such as
            // "5", does not parse it and leaves it at 0.
            switch(columnName)
            {
                case "OrderBoatNounId":
                    this.OrderBoatNounId = (int)value;
                    break;
                case "LevelShowFrom":
                    this.LevelShowFrom = (int)value;
                    break;
                case "FaceAnimation":
                    this.FaceAnimation = (int)value;
                    break;
                case "BodyAnimation":
                    this.BodyAnimation = (int)value;
                    break;
            }
		}
        public virtual void SetFloat(string columnName, float value) { }
        public virtual void SetDouble(string columnName, double value) { }
        public virtual void SetBool(string columnName, bool value) { }
        public virtual void SetString(string columnName, string value)
        {
            // Each string is assigned as received, so a null or empty value overwrites whatever
            // the property held before.
            switch (columnName)
            {
                case "Npc":
                    this.Npc = (string)value;
                    break;
                case "Adjective1":
                    this.Adjective1 = (string)value;
                    break;
                case "Adjective2":
                    this.Adjective2 = (string)value;
                    break;
                case "Adjective3":
                    this.Adjective3 = (string)value;
                    break;
                case "Adjective4":
                    this.Adjective4 = (string)value;
                    break;
                case "Phrase1":
                    this.Phrase1 = (string)value;
                    break;
                case "Phrase2":
                    this.Phrase2 = (string)value;
                    break;
                case "Phrase3":
                    this.Phrase3 = (string)value;
                    break;
                case "Phrase4":
                    this.Phrase4 = (string)value;
                    break;
            }
        }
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
