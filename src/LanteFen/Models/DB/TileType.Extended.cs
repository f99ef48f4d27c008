/*
 * Fills a TileType from loaded column values by name. SetInt routes the id, BuildCoin and
 * UnlockLevel, and SetString routes the name and sprite name onto the properties declared in the
 * Scripted part. Every other typed setter ignores its input. Names are matched against the C#
 * property names, not the snake_case Column names.
 */
namespace LanteFen.Models.DB
{
	public partial class TileType: EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		/// <summary>
		/// Id of the land tile type, the tiles a structure may stand on (StructureController takes
		/// the same id for "land").
		/// </summary>
		public const int Occupied = 2;

		public TileType() {
		}

		//Supress warning
		#pragma warning disable 0109

		#region SQLite.IDataSetter

		public virtual void SetInt(string columnName, int value) {
			// The match is exact and case-sensitive: SetInt("UnlockLevel", 5) sets UnlockLevel to
			// 5, while "unlock_level" or an unknown name falls through and leaves the object
			// unchanged.
			switch (columnName) {
				case "TileTypeId": TileTypeId = value; break;
				case "BuildCoin": BuildCoin = value; break;
				case "UnlockLevel": UnlockLevel = value; break;
			}
		}

		/// <summary>
		/// TileType has no float, double, bool or other such typed property, so this and the empty
		/// setters below discard every call.
		/// </summary>
		public virtual void SetFloat(string columnName, float value) {
		}

		public virtual void SetDouble(string columnName, double value) {
		}

		public virtual void SetBool(string columnName, bool value) {
		}

		public virtual void SetString(string columnName, string value) {
			switch (columnName) {
				case "TileTypeName": TileTypeName = value; break;
				case "TileTypeSpriteName": TileTypeSpriteName = value; break;
			}
		}

		public virtual void SetDateTime(string columnName, System.DateTime value) {
		}

		public virtual void SetByte(string columnName, byte value) {
		}

		public virtual void SetSByte(string columnName, sbyte value) {
		}


		public virtual void SetInt16(string columnName, System.Int16 value) {
		}

		public virtual void SetUInt16(string columnName, System.UInt16 value) {
		}

		public virtual void SetUInt32(string columnName, System.UInt32 value) {
		}


		public virtual void SetLong(string columnName, long value) {
		}


		public virtual void SetDecimal(string columnName, decimal value) {
		}

		public virtual void SetByteArray(string columnName, byte[] value) {
		}

		#endregion

		//Restore warning
		#pragma warning restore 0109
	}
}
