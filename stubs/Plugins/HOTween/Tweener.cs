// Stand-in for HOTween's Tweener (Holoville.HOTween): tweens named fields or properties of a target by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		private class TweenedProp
		{
			public string name;
			public PropertyInfo property;
			public FieldInfo field;
			public object givenValue;
			public bool isRelative;
			public ABSTweenPlugin plugin;
			public object startValue;
			public object endValue;

			public object Get(object target)
			{
				return property != null ? property.GetValue(target, null) : field.GetValue(target);
			}

			public void Set(object target, object value)
			{
				if (property != null)
					property.SetValue(target, value, null);
				else
					field.SetValue(target, value);
			}
		}

		private readonly object _target;
		private readonly List<TweenedProp> _props = new List<TweenedProp>();
		private readonly EaseType _easeType;
		private readonly float _overshoot;
		internal float shakeAmplitude;
		internal float shakePeriod;

		public object target { get { return _target; } }

		internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
		{
			_target = target;
			_duration = duration;
			_easeType = parms.easeType;
			_overshoot = parms.overshootOrAmplitude;
			delay = parms.delay;
			onUpdate = parms.onUpdate;
			onUpdateWParms = parms.onUpdateWParms;
			onUpdateParms = parms.onUpdateParms;
			parms.ApplyTo(this);
			foreach (var data in parms.props)
			{
				var prop = new TweenedProp { name = data.name, givenValue = data.endValue, isRelative = data.isRelative, plugin = data.endValue as ABSTweenPlugin };
				Type type = target.GetType();
				prop.property = type.GetProperty(data.name, BindingFlags.Public | BindingFlags.Instance);
				if (prop.property == null)
					prop.field = type.GetField(data.name, BindingFlags.Public | BindingFlags.Instance);
				if (prop.property == null && prop.field == null)
				{
					// As HOTween does, a property the target lacks is left out with a warning.
					Debug.LogWarning("HOTween : Property named \"" + data.name + "\" not found on " + type.Name);
					continue;
				}
				_props.Add(prop);
			}
			if (isFrom)
			{
				// A From tween jumps to the given values now and tweens back to the current ones.
				started = true;
				foreach (var prop in _props)
				{
					prop.endValue = prop.Get(_target);
					prop.startValue = prop.isRelative ? TweenValues.Add(prop.endValue, prop.givenValue) : TweenValues.Convert(prop.givenValue, prop.endValue);
					prop.Set(_target, prop.startValue);
				}
			}
		}

		internal override void OnStartup()
		{
			foreach (var prop in _props)
			{
				prop.startValue = prop.Get(_target);
				if (prop.plugin != null)
					prop.plugin.Startup(prop.startValue, _target);
				else
					prop.endValue = prop.isRelative ? TweenValues.Add(prop.startValue, prop.givenValue) : TweenValues.Convert(prop.givenValue, prop.startValue);
			}
		}

		internal override void ApplyAt(float time, int loop)
		{
			float t = _duration > 0f ? Mathf.Clamp01(time / _duration) : 1f;
			foreach (var prop in _props)
			{
				float eased = Easing.Evaluate(prop.plugin != null && prop.plugin.easeType.HasValue ? prop.plugin.easeType.Value : _easeType, t, _overshoot);
				if (shakePeriod > 0f || shakeAmplitude > 0f)
				{
					// A shake swings about the start by the given offset, dying away to rest at the start.
					float swing = shakeAmplitude * (1f - t) * (float)Math.Sin(t * 2 * Math.PI / Math.Max(shakePeriod, 0.01f));
					prop.Set(_target, TweenValues.Lerp(prop.startValue, prop.endValue, swing));
				}
				else if (prop.plugin != null)
					prop.Set(_target, prop.plugin.Evaluate(prop.Get(_target), eased));
				else
					prop.Set(_target, TweenValues.Lerp(prop.startValue, prop.endValue, eased));
			}
		}

		internal override void OnLoopEnded()
		{
			if (loopType != LoopType.Incremental)
				return;
			// Each incremental loop carries on from where the last one ended.
			foreach (var prop in _props)
			{
				if (prop.plugin != null)
					continue;
				object change = TweenValues.Subtract(prop.endValue, prop.startValue);
				prop.startValue = prop.endValue;
				prop.endValue = TweenValues.Add(prop.endValue, change);
			}
		}

		internal override bool IsTargetDestroyed()
		{
			var unityObject = _target as UnityEngine.Object;
			return !ReferenceEquals(unityObject, null) && unityObject == null;
		}

		internal override void CollectTweeners(object target, bool includeNested, List<Tweener> into)
		{
			if (Equals(_target, target) && !killed)
				into.Add(this);
		}
	}

	internal static class TweenValues
	{
		public static object Convert(object value, object like)
		{
			if (like == null || value == null || value.GetType() == like.GetType())
				return value;
			if (like is Quaternion && value is Vector3)
				return Quaternion.Euler((Vector3)value);
			if (like is Vector2 && value is Vector3)
				return (Vector2)(Vector3)value;
			if (like is Vector3 && value is Vector2)
				return (Vector3)(Vector2)value;
			return System.Convert.ChangeType(value, like.GetType());
		}

		public static object Lerp(object a, object b, float t)
		{
			if (a is float) return (float)a + ((float)b - (float)a) * t;
			if (a is int) return (int)Math.Round((int)a + ((int)b - (int)a) * t);
			if (a is double) return (double)a + ((double)b - (double)a) * t;
			if (a is Vector2) return Vector2.LerpUnclamped((Vector2)a, (Vector2)b, t);
			if (a is Vector3) return Vector3.LerpUnclamped((Vector3)a, (Vector3)b, t);
			if (a is Vector4) { Vector4 x = (Vector4)a, y = (Vector4)b; return x + (y - x) * t; }
			if (a is Color) return Color.LerpUnclamped((Color)a, (Color)b, t);
			if (a is Quaternion)
			{
				Vector3 x = ((Quaternion)a).eulerAngles, y = ((Quaternion)b).eulerAngles;
				return Quaternion.Euler(x + new Vector3(Mathf.DeltaAngle(x.x, y.x), Mathf.DeltaAngle(x.y, y.y), Mathf.DeltaAngle(x.z, y.z)) * t);
			}
			if (a is Rect)
			{
				Rect x = (Rect)a, y = (Rect)b;
				return new Rect(x.x + (y.x - x.x) * t, x.y + (y.y - x.y) * t, x.width + (y.width - x.width) * t, x.height + (y.height - x.height) * t);
			}
			return t < 1f ? a : b;
		}

		public static object Add(object a, object b)
		{
			b = Convert(b, a is Quaternion ? (object)Vector3.zero : a);
			if (a is float) return (float)a + (float)b;
			if (a is int) return (int)a + (int)b;
			if (a is double) return (double)a + (double)b;
			if (a is Vector2) return (Vector2)a + (Vector2)b;
			if (a is Vector3) return (Vector3)a + (Vector3)b;
			if (a is Vector4) return (Vector4)a + (Vector4)b;
			if (a is Color) return (Color)a + (Color)b;
			if (a is Quaternion) return Quaternion.Euler(((Quaternion)a).eulerAngles + (Vector3)b);
			return b;
		}

		public static object Subtract(object a, object b)
		{
			if (a is float) return (float)a - (float)b;
			if (a is int) return (int)a - (int)b;
			if (a is double) return (double)a - (double)b;
			if (a is Vector2) return (Vector2)a - (Vector2)b;
			if (a is Vector3) return (Vector3)a - (Vector3)b;
			if (a is Vector4) return (Vector4)a - (Vector4)b;
			if (a is Color) return (Color)a - (Color)b;
			if (a is Quaternion) return ((Quaternion)a).eulerAngles - ((Quaternion)b).eulerAngles;
			return a;
		}
	}
}
