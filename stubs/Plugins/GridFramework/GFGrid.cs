// Stand-in for Grid Framework (GFGrid, GFRectGrid, GFBoolVector3): a rectangular grid in its object's space, with spacing per axis.
using System.Collections.Generic;
using UnityEngine;

public struct GFBoolVector3
{
	public bool x, y, z;

	public GFBoolVector3(bool condition)
	{
		x = y = z = condition;
	}

	public bool this[int index]
	{
		get { return index == 0 ? x : index == 1 ? y : z; }
	}
}

public abstract class GFGrid : MonoBehaviour
{
	public Vector3 renderFrom = Vector3.zero;
	public Vector3 renderTo = new Vector3(3f, 3f, 3f);

	public abstract Vector3 WorldToGrid(Vector3 worldPoint);
	public abstract Vector3 GridToWorld(Vector3 gridPoint);

	public Vector3 AlignVector3(Vector3 pos, Vector3 scale)
	{
		return AlignVector3(pos, scale, new GFBoolVector3(false));
	}

	public abstract Vector3 AlignVector3(Vector3 pos, Vector3 scale, GFBoolVector3 lockAxis);
}

public class GFRectGrid : GFGrid
{
	public Vector3 spacing = Vector3.one;

	public override Vector3 WorldToGrid(Vector3 worldPoint)
	{
		Vector3 local = transform.InverseTransformPoint(worldPoint);
		return new Vector3(local.x / spacing.x, local.y / spacing.y, local.z / spacing.z);
	}

	public override Vector3 GridToWorld(Vector3 gridPoint)
	{
		return transform.TransformPoint(Vector3.Scale(gridPoint, spacing));
	}

	// Grid coordinates of the centre of the box the point lies in.
	public Vector3 NearestBoxG(Vector3 worldPoint)
	{
		Vector3 g = WorldToGrid(worldPoint);
		return new Vector3(Mathf.Floor(g.x) + 0.5f, Mathf.Floor(g.y) + 0.5f, Mathf.Floor(g.z) + 0.5f);
	}

	// An object an even number of cells wide sits on grid lines; an odd one in the middle of a cell.
	public override Vector3 AlignVector3(Vector3 pos, Vector3 scale, GFBoolVector3 lockAxis)
	{
		Vector3 g = WorldToGrid(pos);
		Vector3 aligned = g;
		for (int i = 0; i < 3; i++)
		{
			if (lockAxis[i])
				continue;
			int cells = Mathf.Max(0, Mathf.RoundToInt(scale[i] / spacing[i]));
			aligned[i] = cells % 2 == 0 ? Mathf.Round(g[i]) : Mathf.Floor(g[i]) + 0.5f;
		}
		return GridToWorld(aligned);
	}

	// Pairs of end points of the grid lines between from and to (grid coordinates), for a line drawer.
	public List<Vector3> GetVectrosityPoints(Vector3 from, Vector3 to)
	{
		var points = new List<Vector3>();
		for (int x = Mathf.CeilToInt(from.x); x <= Mathf.FloorToInt(to.x); x++)
		{
			points.Add(GridToWorld(new Vector3(x, 0f, from.z)));
			points.Add(GridToWorld(new Vector3(x, 0f, to.z)));
		}
		for (int z = Mathf.CeilToInt(from.z); z <= Mathf.FloorToInt(to.z); z++)
		{
			points.Add(GridToWorld(new Vector3(from.x, 0f, z)));
			points.Add(GridToWorld(new Vector3(to.x, 0f, z)));
		}
		return points;
	}
}
