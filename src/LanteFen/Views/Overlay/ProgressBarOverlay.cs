/*
 * Overlay that, once in Awake, shows or hides its type label, time label, icon and slider
 * according to the matching inspector flags.
 */
using UnityEngine;

namespace LanteFen.Views.Overlay
{
	public class ProgressBarOverlay : MonoBehaviour
	{
		public UILabel TypeLabel;
		
		public bool DisplayType = true;
		
		public bool DisplayTime;
		
		public UILabel TimeLabel;
		
		public bool DisplayIcon;
		
		public UISprite Icon;
		
		public bool DisplaySlider = true;
		
		public UISlider Slider;
		
		/// <summary>
		/// Each part is null-checked so unassigned references are skipped; changing a flag after
		/// Awake has no effect here.
		/// </summary>
		void Awake()
		{
			if(TypeLabel != null)
				NGUITools.SetActiveSelf(TypeLabel.gameObject, DisplayType);
			
			if(TimeLabel != null)
				NGUITools.SetActiveSelf(TimeLabel.gameObject, DisplayTime);
			
			if(Icon != null)
				NGUITools.SetActiveSelf(Icon.gameObject, DisplayIcon);
			
			if(Slider != null)
				NGUITools.SetActiveSelf(Slider.gameObject, DisplaySlider);
		}
	}
}
