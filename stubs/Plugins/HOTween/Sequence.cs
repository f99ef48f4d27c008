// Stand-in for HOTween's Sequence (Holoville.HOTween): tweens, intervals and callbacks laid out on one timeline.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		private class Item
		{
			public float startTime;
			public ABSTweenComponent component;
			public TweenDelegate.TweenCallback callback;
			public TweenDelegate.TweenCallbackWParms callbackWParms;
			public object[] callbackParms;
			public bool done;
		}

		private readonly List<Item> _items = new List<Item>();

		public Sequence()
			: this(new SequenceParms())
		{
		}

		public Sequence(SequenceParms parms)
		{
			parms.ApplyTo(this);
			paused = true;
		}

		public float Append(IHOTweenComponent twMember)
		{
			return Insert(_duration, twMember);
		}

		public float Insert(float time, IHOTweenComponent twMember)
		{
			var component = (ABSTweenComponent)twMember;
			HOTween.RemoveFromManager(component);
			component.isSequenced = true;
			_items.Add(new Item { startTime = time, component = component });
			float end = time + component.delay + component.duration * System.Math.Max(component.loops, 1);
			if (end > _duration)
				_duration = end;
			return _duration;
		}

		public float AppendInterval(float duration)
		{
			_duration += duration;
			return _duration;
		}

		public float AppendCallback(TweenDelegate.TweenCallback callback)
		{
			return InsertCallback(_duration, callback);
		}

		internal float InsertCallback(float time, TweenDelegate.TweenCallbackWParms callback, object[] callbackParms)
		{
			_items.Add(new Item { startTime = time, callbackWParms = callback, callbackParms = callbackParms });
			if (time > _duration)
				_duration = time;
			return _duration;
		}

		public float InsertCallback(float time, TweenDelegate.TweenCallback callback)
		{
			_items.Add(new Item { startTime = time, callback = callback });
			if (time > _duration)
				_duration = time;
			return _duration;
		}

		internal override void OnStartup()
		{
		}

		internal override void ApplyAt(float time, int loop)
		{
			foreach (var item in _items.ToArray())
			{
				if (item.done || time < item.startTime)
					continue;
				if (item.component == null)
				{
					item.done = true;
					if (item.callback != null)
						item.callback();
					if (item.callbackWParms != null)
						item.callbackWParms(new TweenEvent(this, item.callbackParms));
					continue;
				}
				var component = item.component;
				if (component.killed)
					continue;
				float local = time - item.startTime - component.delay;
				if (local < 0f)
					continue;
				component.GoTo(local);
				if (component.isComplete)
					item.done = true;
			}
		}

		internal override void OnLoopEnded()
		{
			ResetLoop();
		}

		internal override void ResetLoop()
		{
			foreach (var item in _items)
			{
				item.done = false;
				if (item.component != null && !item.component.killed && item.component.started)
				{
					item.component.Restart();
					item.component.ApplyAt(0f, 0);
				}
			}
		}

		internal override void CollectTweeners(object target, bool includeNested, List<Tweener> into)
		{
			if (!includeNested)
				return;
			foreach (var item in _items)
			{
				if (item.component != null)
					item.component.CollectTweeners(target, true, into);
			}
		}
	}
}
