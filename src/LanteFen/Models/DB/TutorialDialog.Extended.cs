/*
 * Fills a TutorialDialog from loaded columns by property name, and holds a set of named string
 * constants. SetInt routes the id, CharacterId and the two animation numbers, and SetString routes
 * the dialog name, the next dialog's name, IconPath and DialogText. Every other typed setter
 * leaves the object untouched. FaceAnimation and BodyAnimation are ints, so only SetInt can reach
 * them, and the link to a following dialog is carried as a name string rather than an int id.
 */
namespace LanteFen.Models.DB
{
	public partial class TutorialDialog: EvdaFen.Data.IDataAccessObject, SQLite.IDataSetter
	{
		/// <summary>
		/// Parameterless constructor with an empty body. Properties start at their defaults (0 or
		/// null) until the setters or an object mapper assign them.
		/// </summary>
		public TutorialDialog() {
		}

		//Supress warning
		#pragma warning disable 0109

		#region SQLite.IDataSetter

		public virtual void SetInt(string columnName, int value) {
			// SetInt("FaceAnimation", 2) sets FaceAnimation to 2, while the column name
			// "face_animation" matches no case and is ignored.
			switch (columnName) {
				case "TutorialDialogId": TutorialDialogId = value; break;
				case "CharacterId": CharacterId = value; break;
				case "FaceAnimation": FaceAnimation = value; break;
				case "BodyAnimation": BodyAnimation = value; break;
			}
		}

		/// <summary>
		/// No TutorialDialog property has this type or any of the types below, so these empty
		/// setters drop every value.
		/// </summary>
		public virtual void SetFloat(string columnName, float value) {
		}

		public virtual void SetDouble(string columnName, double value) {
		}

		public virtual void SetBool(string columnName, bool value) {
		}

		public virtual void SetString(string columnName, string value) {
			switch (columnName) {
				// Values are assigned exactly as given: a null or empty NextTutorialDialogName is
				// stored unchanged, with no check here.
				case "TutorialDialogName": TutorialDialogName = value; break;
				case "NextTutorialDialogName": NextTutorialDialogName = value; break;
				case "IconPath": IconPath = value; break;
				case "DialogText": DialogText = value; break;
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

				public const string StartTutorial1 = "StartTutorial1";
				/// <summary>
				/// Each constant's value is the same text as its identifier. Because these are
				/// const, callers compile the value in directly, so changing a string requires
				/// rebuilding every assembly that uses it.
				/// </summary>
				public const string StartTutorial2 = "StartTutorial2";
				public const string StartTutorial3 = "StartTutorial3";
				public const string StartTutorial4 = "StartTutorial4";
				public const string BuildHouse1 = "BuildHouse1";
				public const string BuildHouse2 = "BuildHouse2";
				public const string BuildHouseAdd1 = "BuildHouseAdd1";
				public const string BuildHouseAdd2 = "BuildHouseAdd2";
				public const string BuildHousePanel = "BuildHousePanel";
				public const string BuildHouse3 = "BuildHouse3";
				public const string BuildHouse4 = "BuildHouse4";
				/// <summary>
				/// GuestArrival1 and GuestArrival2 sit apart in the list. Declaration order carries
				/// no meaning for const fields; only the string values matter.
				/// </summary>
				public const string GuestArrival1 = "GuestArrival1";
				public const string GuestHouseDesire1 = "GuestHouseDesire1";
				public const string GuestHouseDesire2 = "GuestHouseDesire2";
				public const string GuestHouseDesire3 = "GuestHouseDesire3";
				public const string GuestHouseDesire4 = "GuestHouseDesire4";
				public const string SecondGuestZoom1 = "SecondGuestZoom1";
				public const string Searching1 = "Searching1";
				public const string Searching2 = "Searching2";
				public const string GuestItemOrderDesire1 = "GuestItemOrderDesire1";
				public const string GuestItemOrderDesire2 = "GuestItemOrderDesire2";
				public const string GuestItemOrderDesire3 = "GuestItemOrderDesire3";
				public const string GuestItemOrderDesire4 = "GuestItemOrderDesire4";
				public const string BuildRecource1 = "BuildRecource1";
				public const string BuildRecourceZoom1 = "BuildRecourceZoom1";
				public const string BuildRecourceZoom2 = "BuildRecourceZoom2";
				public const string BuildRecourcePanel3 = "BuildRecourcePanel3";
				public const string BuildRecourceZoom4 = "BuildRecourceZoom4";
				public const string BuildRecourceZoom5 = "BuildRecourceZoom5";
				public const string BuildRecourcePanel6 = "BuildRecourcePanel6";
				public const string BuildRecourceZoom7 = "BuildRecourceZoom7";
				public const string BuildRecourceZoom8 = "BuildRecourceZoom8";
				public const string BuildRecourcePanel9 = "BuildRecourcePanel9";
				public const string BuildRecource2 = "BuildRecource2";
				public const string BuildRecource3 = "BuildRecource3";
				public const string GuestArrival2 = "GuestArrival2";
				public const string BuildFactory1 = "BuildFactory1";
				public const string BuildFactoryZoom1 = "BuildFactoryZoom1";
				public const string BuildFactoryZoom2 = "BuildFactoryZoom2";
				public const string BuildFactoryPanel = "BuildFactoryPanel";
				public const string BuildFactory2 = "BuildFactory2";
				public const string StartCraftTutorial1 = "StartCraftTutorial1";
				public const string FactoryCrafting1 = "FactoryCrafting1";
				public const string FactoryCrafting2 = "FactoryCrafting2";
				public const string FactoryCrafting3 = "FactoryCrafting3";
				public const string FactoryCrafting4 = "FactoryCrafting4";
				public const string FactoryCrafting5 = "FactoryCrafting5";
				public const string FactoryCrafting6 = "FactoryCrafting6";
				public const string FacilityEvent1 = "FacilityEvent1";
				public const string FacilityEvent2 = "FacilityEvent2";
				public const string FacilityEvent3 = "FacilityEvent3";
				public const string FacilityEvent4 = "FacilityEvent4";
				public const string FacilityEvent5 = "FacilityEvent5";
	}
}
