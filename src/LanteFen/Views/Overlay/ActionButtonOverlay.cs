/*
 * Only holds inspector-assigned references to an overlay's button and icon sprite.
 */
using UnityEngine;

namespace LanteFen.Views.Overlay
{
	public class ActionButtonOverlay : MonoBehaviour
	{
		public UIButton Button;
		
		public UISprite Icon;
	}
}
