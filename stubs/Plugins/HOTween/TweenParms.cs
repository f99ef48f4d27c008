// Stand-in for HOTween's tween settings (Holoville.HOTween.TweenParms, SequenceParms).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public abstract class ABSTweenParms<T> where T : ABSTweenParms<T>
	{
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		public T Loops(int loops)
		{
			this.loops = loops;
			return (T)this;
		}

		public T Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return (T)this;
		}

		public T OnComplete(TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return (T)this;
		}


		internal void ApplyTo(ABSTweenComponent component)
		{
			component.loops = loops;
			component.loopType = loopType;
			component.onComplete = onComplete;
			component.onCompleteWParms = onCompleteWParms;
			component.onCompleteParms = onCompleteParms;
		}
	}

	public class TweenParms : ABSTweenParms<TweenParms>
	{
		internal class PropData
		{
			public string name;
			public object endValue;
			public bool isRelative;
		}

		internal readonly List<PropData> props = new List<PropData>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float overshootOrAmplitude = 1.70158f;
		internal float delay;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallbackWParms onUpdateWParms;
		internal object[] onUpdateParms;

		public TweenParms Prop(string propName, object endVal)
		{
			return Prop(propName, endVal, false);
		}

		public TweenParms Prop(string propName, object endVal, bool isRelative)
		{
			props.Add(new PropData { name = propName, endValue = endVal, isRelative = isRelative });
			return this;
		}

		public TweenParms Prop(string propName, ABSTweenPlugin plugin)
		{
			props.Add(new PropData { name = propName, endValue = plugin, isRelative = plugin.isRelative });
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms Ease(EaseType easeType, float overshoot)
		{
			this.easeType = easeType;
			overshootOrAmplitude = overshoot;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback function)
		{
			onUpdate = function;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}
	}

	public class SequenceParms : ABSTweenParms<SequenceParms>
	{
	}
}

// The callbacks that take a TweenEvent are extensions, so a parameterless anonymous method
// (delegate { ... }) binds to the plain callback first, as Unity's compiler binds it; they live in
// the global namespace so code naming HOTween's types in full sees them too.
public static class TweenCallbackExtensions
{
	public static T OnComplete<T>(this T parms, Holoville.HOTween.Core.TweenDelegate.TweenCallbackWParms function, params object[] funcParms) where T : Holoville.HOTween.ABSTweenParms<T>
	{
		parms.onCompleteWParms = function;
		parms.onCompleteParms = funcParms;
		return parms;
	}

	public static Holoville.HOTween.TweenParms OnUpdate(this Holoville.HOTween.TweenParms parms, Holoville.HOTween.Core.TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
	{
		parms.onUpdateWParms = function;
		parms.onUpdateParms = funcParms;
		return parms;
	}

	public static float AppendCallback(this Holoville.HOTween.Sequence sequence, Holoville.HOTween.Core.TweenDelegate.TweenCallbackWParms callback, params object[] callbackParms)
	{
		return sequence.InsertCallback(sequence.duration, callback, callbackParms);
	}
}
