/*
 * Maps a row of the structure table: type, names, description, working text, footprint size on the
 * X and Z axes, a tag, and four flags for spawning, building, moving and removing. A computed
 * StructureNameForAsset property, kept out of the table, derives a compact form of the name.
 * Name-based loading is split over SetInt for the id and sizes, SetBool for the four flags and
 * SetString for the six text fields. The other typed setters ignore their input.
 */
using SQLite;
using System;
using EvdaFen.Data;

namespace LanteFen.Models.DB
{
	
	[Table("structure")]
	public class Structure : IDataAccessObject {
		/// <summary>
		/// String constants with lowercase snake_case values. Nothing in this class checks
		/// StructureType or any other field against them.
		/// </summary>
		public const string House = "house";
		public const string Resource = "resource";
		public const string Facility = "facility";
		public const string Factory = "factory";
		public const string Landmark = "landmark";
		public const string Pier = "pier";
		public const string Obstacle = "obstacle";
		public const string ImoStructure = "imo_structure";
		public const string Market = "market";
		public const string Casino = "casino";
		public const string Decoration = "decoration";
		public const string OrderBoard = "order_board";
		[AutoIncrement, Column("structure_id"), PrimaryKey]
		public int StructureId { get; set; }
		[Column("structure_type"), Indexed]
		public string StructureType { get; set; }
		[Column("structure_name")]
		public string StructureName { get; set; }
		[Column("structure_description")]
		public string StructureDescription { get; set; }
		[Column("display_name")]
		public string DisplayName { get; set; }
		[Column("working_text")]
		public string WorkingText { get; set; }
		[Column("structure_size_x")]
		public int StructureSizeX { get; set; }
		[Column("structure_size_z")]
		public int StructureSizeZ { get; set; }
		[Column("structure_tag"), Indexed]
		public string StructureTag { get; set; }
		/// <summary>
		/// The three NotAllow flags are phrased negatively, so for them false means the action is
		/// permitted, while AllowSpawn is phrased positively. An object that is never given values
		/// holds false for all four.
		/// </summary>
		[Column("allow_spawn")]
		public bool AllowSpawn { get; set; }
		[Column("not_allow_build")]
		public bool NotAllowBuild { get; set; }
		[Column("not_allow_move")]
		public bool NotAllowMove { get; set; }
		[Column("not_allow_remove")]
		public bool NotAllowRemove { get; set; }

		/// <summary>
		/// Marked Ignore, so SQLite-net neither creates nor reads a column for it, and it is worked
		/// out again on every get.
		/// </summary>
		[Ignore]
		public string StructureNameForAsset {
			get {
				// remove space and single quotation
				return this.StructureName.Replace (" ", string.Empty).Replace ("'", string.Empty);
			}
		}
		
		public virtual void SetInt(string columnName, int value) {
			switch (columnName) {
				case "StructureId":
					StructureId = value;
					break;
				case "StructureSizeX":
					StructureSizeX = value;
					break;
				case "StructureSizeZ":
					StructureSizeZ = value;
					break;
			}
		}
		
		public virtual void SetFloat(string columnName, float value) {
		}
		
		public virtual void SetDouble(string columnName, double value) {
		}
		
		public virtual void SetBool(string columnName, bool value) {
			// Only these four names are flags. A bool sent for any other name, or with different
			// capitalisation, is ignored.
			switch (columnName) {
				case "AllowSpawn":
					AllowSpawn = value;
					break;
				case "NotAllowBuild":
					NotAllowBuild = value;
					break;
				case "NotAllowMove":
					NotAllowMove = value;
					break;
				case "NotAllowRemove":
					NotAllowRemove = value;
					break;
			}
		}
		
		public virtual void SetString(string columnName, string value) {
			switch (columnName) {
				case "StructureType":
					StructureType = value;
					break;
				case "StructureName":
					StructureName = value;
					break;
				case "StructureDescription":
					StructureDescription = value;
					break;
				case "DisplayName":
					DisplayName = value;
					break;
				case "WorkingText":
					WorkingText = value;
					break;
				case "StructureTag":
					StructureTag = value;
					break;
			}
		}
		
		public virtual void SetDateTime(string columnName, DateTime value) {
		}
		
		public virtual void SetByte(string columnName, byte value) {
		}
		
		public virtual void SetSByte(string columnName, sbyte value) {
		}
		
		public virtual void SetInt16(string columnName, short value) {
		}
		
		public virtual void SetUInt16(string columnName, ushort value) {
		}
		
		public virtual void SetUInt32(string columnName, uint value) {
		}
		
		public virtual void SetLong(string columnName, long value) {
		}
		
		public virtual void SetDecimal(string columnName, decimal value) {
		}
		
		public virtual void SetByteArray(string columnName, byte[] value) {
		}
	}
}
