using UnityEngine;

namespace CharacterCustomization{
	/// <summary>
	/// Shows a string field in the inspector as a popup of the given choices.
	/// </summary>
	public class PopupAttribute : PropertyAttribute {
		public object[] list;

		public PopupAttribute(params object[] list) {
			this.list = list;
		}
	}
}
