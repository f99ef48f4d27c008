/*
 * Fills a UniqueGuestDropChanceZone by property name. All five properties are ints, so only SetInt
 * assigns anything, routing the id, CharacterId and the three zone values. Every other setter,
 * including SetString, is empty and discards its input.
 */
namespace LanteFen.Models.DB
{
	public partial class UniqueGuestDropChanceZone: EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		public UniqueGuestDropChanceZone() {
		}

		//Supress warning
		#pragma warning disable 0109

		#region SQLite.IDataSetter

		public virtual void SetInt(string columnName, int value) {
			// SetInt("HighChanceZone", 10) sets HighChanceZone to 10. No range or ordering among
			// the three zone values is checked here.
			switch (columnName) {
				case "UniqueGuestDropChanceZoneId": UniqueGuestDropChanceZoneId = value; break;
				case "CharacterId": CharacterId = value; break;
				case "StartChanceZone": StartChanceZone = value; break;
				case "HighChanceZone": HighChanceZone = value; break;
				case "NoChanceZone": NoChanceZone = value; break;
			}
		}

		public virtual void SetFloat(string columnName, float value) {
		}

		public virtual void SetDouble(string columnName, double value) {
		}

		public virtual void SetBool(string columnName, bool value) {
		}

		/// <summary>
		/// This class has no string column, so a string passed under any name is ignored.
		/// </summary>
		public virtual void SetString(string columnName, string value) {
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
