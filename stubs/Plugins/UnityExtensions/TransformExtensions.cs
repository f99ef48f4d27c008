// Stand-in for the UnityExtensions helper library's Transform extensions: move an object tree to a layer.
using UnityEngine;

namespace UnityExtensions
{
	public static class TransformExtensions
	{
		/// <summary>
		/// Puts the object and all its descendants on the layer, except the objects that are on one
		/// of the named layers, which keep theirs.
		/// </summary>
		public static void SetLayer(this Transform transform, int layer, string[] excludeLayers)
		{
			if (System.Array.IndexOf(excludeLayers, LayerMask.LayerToName(transform.gameObject.layer)) < 0)
				transform.gameObject.layer = layer;
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).SetLayer(layer, excludeLayers);
		}
	}
}
