// Stand-in for Vectrosity's VectorLine: the line's points and settings are kept on an engine object; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public List<Vector3> points3;
		public Color color;
		public Material material;
		public float lineWidth;
		public GameObject vectorObject;

		public VectorLine(string name, List<Vector3> points, Color color, Material material, float width)
		{
			points3 = points;
			this.color = color;
			this.material = material;
			lineWidth = width;
			vectorObject = new GameObject(name);
		}

		public bool active
		{
			get { return vectorObject != null && vectorObject.activeSelf; }
			set { if (vectorObject != null) vectorObject.SetActive(value); }
		}

		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null)
				return;
			if (line.vectorObject != null)
				Object.Destroy(line.vectorObject);
			line = null;
		}
	}
}
