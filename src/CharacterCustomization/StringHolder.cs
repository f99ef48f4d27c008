/*
 * An asset type whose only data is an editable string array.
 */
using UnityEngine;

namespace CharacterCustomization{
	public class StringHolder : ScriptableObject{
		public string[] content;
	}
}
