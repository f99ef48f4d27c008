// Stand-in for the UnityExtensions helper library's LayerMask extensions: add or remove named layers.
using UnityEngine;

namespace UnityExtensions
{
	public static class LayerMaskExtensions
	{
		public static LayerMask AddToMask(this LayerMask original, params string[] layerNames)
		{
			return original | LayerMask.GetMask(layerNames);
		}

		public static LayerMask RemoveFromMask(this LayerMask original, params string[] layerNames)
		{
			return original & ~LayerMask.GetMask(layerNames);
		}
	}
}
