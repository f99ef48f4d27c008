/*
 * Fills a TimeLimitOrdersNoun by property name. SetInt takes the id and LevelShowFrom, SetString
 * takes Npc and the four adjective slots, and all other typed setters ignore their input. A value
 * sent through the wrong setter, or under a name that does not match a property exactly, is
 * dropped without error.
 */
namespace LanteFen.Models.DB
{
	public partial class TimeLimitOrdersNoun: EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		public TimeLimitOrdersNoun() {
		}

		//Supress warning
		#pragma warning disable 0109

		#region SQLite.IDataSetter

		public virtual void SetInt(string columnName, int value) {
			// SetInt("LevelShowFrom", 4) sets LevelShowFrom to 4, while SetInt("Npc", 4) matches
			// nothing, since Npc is a string.
			switch (columnName) {
				case "TimeLimitOrdersNounId": TimeLimitOrdersNounId = value; break;
				case "LevelShowFrom": LevelShowFrom = value; break;
			}
		}

		public virtual void SetFloat(string columnName, float value) {
		}

		public virtual void SetDouble(string columnName, double value) {
		}

		public virtual void SetBool(string columnName, bool value) {
		}

		public virtual void SetString(string columnName, string value) {
			// Each Adjective slot is set on its own, so any slot never passed keeps its default of
			// null.
			switch (columnName) {
				case "Npc": Npc = value; break;
				case "Adjective1": Adjective1 = value; break;
				case "Adjective2": Adjective2 = value; break;
				case "Adjective3": Adjective3 = value; break;
				case "Adjective4": Adjective4 = value; break;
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
