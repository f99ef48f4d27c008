// Stand-in for the A* Pathfinding Project (AstarPath, Pathfinding.*): no graph, the whole ground is open: a path is the straight line from start to end.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
	[System.ThreadStatic]
	public static AstarPath active;

	void Awake()
	{
		active = this;
	}

	void OnDestroy()
	{
		if (active == this)
			active = null;
	}

	// Graph updates and safe updates have no pathfinding threads to wait for, so they run at once.
	public static void RegisterSafeUpdate(OnVoidDelegate callback)
	{
		RegisterSafeUpdate(callback, false);
	}

	public static void RegisterSafeUpdate(OnVoidDelegate callback, bool threadSafe)
	{
		if (callback != null)
			callback();
	}

	/// <summary>
	/// Unlike the library, which queues the path for its pathfinding threads and calls back after
	/// StartPath has returned, this stub computes the path and runs its callback at once.
	/// </summary>
	public static void StartPath(Path p, bool pushToFront)
	{
		if (active == null)
		{
			Debug.LogError("There is no AstarPath object in the scene");
			return;
		}
		p.Calculate();
		if (p.callback != null)
			p.callback(p);
	}

	/// <summary>
	/// Scan, FlushGraphUpdates and UpdateGraphs are empty here, where the library scans its graphs
	/// and queues graph updates and applies them.
	/// </summary>
	public void Scan()
	{
	}

	public void FlushGraphUpdates()
	{
	}

	public void UpdateGraphs(GraphUpdateObject ob)
	{
	}
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);
	public delegate void OnVoidDelegate();

	public enum PathLog
	{
		None,
		Normal,
		Heavy,
		InGame,
		OnlyErrors
	}

	public struct Int3
	{
		public const int Precision = 1000;
		public int x, y, z;

		public Int3(Vector3 position)
		{
			x = (int)System.Math.Round(position.x * Precision);
			y = (int)System.Math.Round(position.y * Precision);
			z = (int)System.Math.Round(position.z * Precision);
		}

		public static explicit operator Vector3(Int3 ob)
		{
			return new Vector3(ob.x / (float)Precision, ob.y / (float)Precision, ob.z / (float)Precision);
		}
	}

	public class GraphNode
	{
		public Int3 position;
	}

	public class Path
	{
		private readonly List<object> _claimed = new List<object>();

		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
		public string errorLog = "";
		public OnPathDelegate callback;

		internal virtual void Calculate()
		{
		}

		public void Claim(object o)
		{
			_claimed.Add(o);
		}

		public void Release(object o)
		{
			_claimed.Remove(o);
		}

		public string DebugString(PathLog logMode)
		{
			return (error ? "Path Failed : " + errorLog : "Path Completed : ") + " Path Length " + vectorPath.Count;
		}
	}

	public class ABPath : Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			return new ABPath { startPoint = start, endPoint = end, callback = callback };
		}

		// The waypoints run from the start point to the end point.
		internal override void Calculate()
		{
			vectorPath.Clear();
			vectorPath.Add(startPoint);
			vectorPath.Add(endPoint);
		}
	}

	public class ConstantPath : Path
	{
		public Vector3 originalStartPoint;
		public int maxGScore;
		public List<GraphNode> allNodes = new List<GraphNode>();

		public static ConstantPath Construct(Vector3 start, int maxGScore, OnPathDelegate callback)
		{
			return new ConstantPath { originalStartPoint = start, maxGScore = maxGScore, callback = callback };
		}

		// Without a graph the only node known to be reachable is the start's own.
		internal override void Calculate()
		{
			allNodes.Clear();
			allNodes.Add(new GraphNode { position = new Int3(originalStartPoint) });
		}
	}

	public class Seeker : MonoBehaviour
	{
		Path mPending;

		/// <summary>
		/// Because StartPath is synchronous, IsDone is already true when Seeker.StartPath returns,
		/// unless no AstarPath is active; in the library it stays false until the path comes back.
		/// </summary>
		public bool IsDone()
		{
			return mPending == null;
		}

		public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
		{
			ABPath p = ABPath.Construct(start, end, null);
			p.callback = delegate(Path done)
			{
				mPending = null;
				if (callback != null)
					callback(done);
			};
			mPending = p;
			AstarPath.StartPath(p, false);
			return p;
		}
	}

	public class GraphUpdateShape
	{
		public Vector3[] points;
		public bool convex;

		public Bounds GetBounds()
		{
			if (points == null || points.Length == 0)
				return new Bounds();
			Bounds b = new Bounds(points[0], Vector3.zero);
			for (int i = 1; i < points.Length; i++)
				b.Encapsulate(points[i]);
			return b;
		}
	}

	public class GraphUpdateObject
	{
		public Bounds bounds;
		public GraphUpdateShape shape;
		public bool updatePhysics = true;
		public bool resetPenaltyOnPhysics = true;
		public bool updateErosion = true;
		public bool modifyWalkability;
		public bool setWalkability;
		public int addPenalty;

		public GraphUpdateObject()
		{
		}

		public GraphUpdateObject(Bounds b)
		{
			bounds = b;
		}
	}
}
