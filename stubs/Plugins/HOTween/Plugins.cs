// Stand-in for HOTween's plug-ins (Holoville.HOTween.Plugins): tween one axis of a Vector3, or move a Vector3 along a path.
using System.Collections.Generic;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		internal EaseType? easeType;
		internal bool isRelative;

		internal abstract void Startup(object startValue, object target);

		// The value for eased progress t, given the property's current value.
		internal abstract object Evaluate(object current, float t);
	}
}

namespace Holoville.HOTween.Plugins
{
	public abstract class PlugVector3Axis : ABSTweenPlugin
	{
		private readonly float _end;
		private float _from;
		private float _to;

		protected PlugVector3Axis(float end, EaseType? easeType, bool isRelative)
		{
			_end = end;
			this.easeType = easeType;
			this.isRelative = isRelative;
		}

		protected abstract float GetAxis(Vector3 v);
		protected abstract Vector3 SetAxis(Vector3 v, float value);

		internal override void Startup(object startValue, object target)
		{
			_from = GetAxis((Vector3)startValue);
			_to = isRelative ? _from + _end : _end;
		}

		internal override object Evaluate(object current, float t)
		{
			return SetAxis((Vector3)current, _from + (_to - _from) * t);
		}
	}

	public class PlugVector3X : PlugVector3Axis
	{
		public PlugVector3X(float end) : base(end, null, false) { }
		public PlugVector3X(float end, bool isRelative) : base(end, null, isRelative) { }
		public PlugVector3X(float end, EaseType easeType) : base(end, easeType, false) { }
		public PlugVector3X(float end, EaseType easeType, bool isRelative) : base(end, easeType, isRelative) { }

		protected override float GetAxis(Vector3 v) { return v.x; }
		protected override Vector3 SetAxis(Vector3 v, float value) { v.x = value; return v; }
	}

	public class PlugVector3Y : PlugVector3Axis
	{
		public PlugVector3Y(float end) : base(end, null, false) { }
		public PlugVector3Y(float end, bool isRelative) : base(end, null, isRelative) { }
		public PlugVector3Y(float end, EaseType easeType) : base(end, easeType, false) { }
		public PlugVector3Y(float end, EaseType easeType, bool isRelative) : base(end, easeType, isRelative) { }

		protected override float GetAxis(Vector3 v) { return v.y; }
		protected override Vector3 SetAxis(Vector3 v, float value) { v.y = value; return v; }
	}

	// The path starts from the property's value when the tween starts, then runs through the given points.
	public class PlugVector3Path : ABSTweenPlugin
	{
		private readonly Vector3[] _points;
		private readonly PathType _pathType;
		private Vector3[] _path;
		private Transform _orientTarget;
		private bool _orient;
		private float _lookAhead = 0.0001f;
		private Axis _lockRotationAxis;

		public PlugVector3Path(Vector3[] path, EaseType easeType, bool isRelative, PathType pathType)
		{
			_points = path;
			this.easeType = easeType;
			this.isRelative = isRelative;
			_pathType = pathType;
		}

		public PlugVector3Path OrientToPath()
		{
			return OrientToPath(true, 0.0001f, Axis.None);
		}

		public PlugVector3Path OrientToPath(float lookAhead)
		{
			return OrientToPath(true, lookAhead, Axis.None);
		}

		public PlugVector3Path OrientToPath(bool orient, float lookAhead, Axis lockRotationAxis)
		{
			_orient = orient;
			_lookAhead = Mathf.Clamp(lookAhead, 0.0001f, 0.9999f);
			_lockRotationAxis = lockRotationAxis;
			return this;
		}

		internal override void Startup(object startValue, object target)
		{
			var start = (Vector3)startValue;
			var path = new List<Vector3> { start };
			foreach (var point in _points)
				path.Add(isRelative ? start + point : point);
			_path = path.ToArray();
			_orientTarget = target as Transform;
		}

		internal override object Evaluate(object current, float t)
		{
			Vector3 position = PointAt(t);
			if (_orient && _orientTarget != null)
			{
				Vector3 ahead = PointAt(Mathf.Min(t + _lookAhead, 1f));
				Vector3 direction = ahead - position;
				if (t + _lookAhead > 1f)
					direction = position - PointAt(Mathf.Max(t - _lookAhead, 0f));
				if (direction.sqrMagnitude > 0f)
				{
					Vector3 euler = Quaternion.LookRotation(direction).eulerAngles;
					Vector3 now = _orientTarget.eulerAngles;
					if ((_lockRotationAxis & Axis.X) != 0) euler.x = now.x;
					if ((_lockRotationAxis & Axis.Y) != 0) euler.y = now.y;
					if ((_lockRotationAxis & Axis.Z) != 0) euler.z = now.z;
					_orientTarget.rotation = Quaternion.Euler(euler);
				}
			}
			return position;
		}

		private Vector3 PointAt(float t)
		{
			int segments = _path.Length - 1;
			if (segments < 1)
				return _path[0];
			// Every segment gets an equal share of t whatever its length, so speed changes between
			// segments; HOTween's path plugin moves at constant speed along the whole length.
			float scaled = Mathf.Clamp01(t) * segments;
			int i = Mathf.Min((int)scaled, segments - 1);
			float u = scaled - i;
			if (_pathType == PathType.Linear)
				return Vector3.LerpUnclamped(_path[i], _path[i + 1], u);
			// Catmull-Rom through the points, the ends repeated.
			Vector3 p0 = _path[Mathf.Max(i - 1, 0)], p1 = _path[i], p2 = _path[i + 1], p3 = _path[Mathf.Min(i + 2, segments)];
			return 0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (-p0 + 3f * p1 - 3f * p2 + p3) * (u * u * u));
		}
	}
}
