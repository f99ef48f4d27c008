// Stand-in for HOTween (Holoville.HOTween): the tween engine's entry points; running tweens advance each frame through a hidden engine object.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
	}

	public enum LoopType
	{
		Restart,
		Yoyo,
		Incremental
	}

	public enum PathType
	{
		Linear,
		Curved
	}

	[System.Flags]
	public enum Axis
	{
		None = 0,
		X = 2,
		Y = 4,
		Z = 8,
		W = 16
	}

	public class TweenEvent
	{
		public IHOTweenComponent tween { get; private set; }
		public object[] parms { get; private set; }

		internal TweenEvent(IHOTweenComponent tween, object[] parms)
		{
			this.tween = tween;
			this.parms = parms;
		}
	}

	public static class HOTween
	{
		// Like the engine's scene, the running tweens belong to one thread.
		[System.ThreadStatic]
		private static List<ABSTweenComponent> runningList;
		[System.ThreadStatic]
		private static HOTweenComponent manager;

		private static List<ABSTweenComponent> running
		{
			get { return runningList ?? (runningList = new List<ABSTweenComponent>()); }
		}

		// Runs the tweens each frame; lives on a hidden object that survives scene loads.
		internal class HOTweenComponent : MonoBehaviour
		{
			void Update()
			{
				HOTween.Update(Time.deltaTime);
			}
		}

		/// <summary>
		/// This stub ignores all three arguments: the manager is always kept across scene loads and
		/// is never renamed. In HOTween these arguments control whether the instance persists and
		/// whether it is renamed.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
		{
			EnsureManager();
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var tweener = new Tweener(target, duration, parms, false);
			AddToManager(tweener);
			return tweener;
		}

		public static Tweener To(object target, float duration, string propName, object endVal)
		{
			return To(target, duration, new TweenParms().Prop(propName, endVal));
		}

		public static Tweener From(object target, float duration, TweenParms parms)
		{
			var tweener = new Tweener(target, duration, parms, true);
			AddToManager(tweener);
			return tweener;
		}

		public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude, float period)
		{
			var tweener = new Tweener(target, duration, parms, false);
			tweener.shakeAmplitude = amplitude;
			tweener.shakePeriod = period;
			AddToManager(tweener);
			return tweener;
		}

		public static int Kill(object target)
		{
			var tweeners = GetTweenersByTarget(target, true);
			foreach (var tweener in tweeners)
				tweener.Kill();
			return tweeners.Count;
		}

		public static bool IsTweening(object target)
		{
			foreach (var tweener in GetTweenersByTarget(target, true))
			{
				if (!tweener.killed && !tweener.isComplete && !tweener.paused)
					return true;
			}
			return false;
		}

		public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens)
		{
			var result = new List<Tweener>();
			foreach (var component in running.ToArray())
				component.CollectTweeners(target, includeNestedTweens, result);
			return result;
		}

		internal static void AddToManager(ABSTweenComponent component)
		{
			if (component.isSequenced || component.killed)
				return;
			EnsureManager();
			if (!running.Contains(component))
				running.Add(component);
		}

		internal static void RemoveFromManager(ABSTweenComponent component)
		{
			running.Remove(component);
		}

		internal static void Update(float deltaTime)
		{
			foreach (var component in running.ToArray())
			{
				if (component.Update(deltaTime))
					running.Remove(component);
			}
		}

		// A manager left in a scene that was dropped (not destroyed) is replaced, with its tweens.
		private static void EnsureManager()
		{
			if (manager != null && Object.FindObjectOfType(typeof(HOTweenComponent)) == manager)
				return;
			running.Clear();
			var go = new GameObject("HOTween");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			manager = go.AddComponent<HOTweenComponent>();
		}
	}
}
