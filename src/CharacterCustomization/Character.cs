/*
 * Holds inspector-set character data: a multiline config, a gender picked from two options, output
 * object, avatar and skin quality.
 */
using UnityEngine;

namespace CharacterCustomization{
	public class Character : MonoBehaviour {
		[MultilineAttribute]	public string config;
		[PopupAttribute(new object[]{"Boy", "Girl"})]	public string gender = "Boy";
		public GameObject output;
		public Avatar avatar;
		
		private CharacterGenerator generator;
		public SkinQuality skinQuality;
	}
}
