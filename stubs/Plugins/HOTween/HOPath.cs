// Stand-in for HOTween's path component (Holoville.HOTween.Path.HOPath): the waypoints drawn in the editor, made into a path plug-in.
using System.Collections.Generic;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Path
{
	public class HOPath : MonoBehaviour
	{
		public List<Vector3> nodes = new List<Vector3>();
		public PathType pathType = PathType.Curved;

		public PlugVector3Path MakePlugVector3Path()
		{
			return new PlugVector3Path(nodes.ToArray(), EaseType.Linear, false, pathType);
		}
	}
}
