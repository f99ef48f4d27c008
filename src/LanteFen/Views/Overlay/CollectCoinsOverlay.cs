/*
 * Only holds inspector-assigned references to a coin-collect overlay's button and icon.
 */
using UnityEngine;

namespace LanteFen.Views.Overlay
{
	public class CollectCoinsOverlay : MonoBehaviour
	{
		public UIButton Button;
		
		public UISprite Icon;
	}
}
