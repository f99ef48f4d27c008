// Stand-in for HOTween (Holoville.HOTween.Core): the callback delegates and the base of tweeners and sequences, which keeps time, loops and callbacks.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}

	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal float _duration;
		internal float delay;
		internal LoopType loopType = LoopType.Restart;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallbackWParms onUpdateWParms;
		internal object[] onUpdateParms;
		internal bool started;
		internal bool killed;
		internal bool paused;
		internal bool isSequenced;
		internal float elapsed;
		internal float delayElapsed;
		internal int completedLoops;
		private bool _isComplete;

		public int loops { get; set; } = 1;
		public float duration { get { return _duration; } }
		public bool isComplete { get { return _isComplete; } }
		public bool isPaused { get { return paused; } }

		public void Play()
		{
			paused = false;
			if (_isComplete)
				Restart();
			HOTween.AddToManager(this);
		}

		public void Pause()
		{
			paused = true;
		}

		public void Kill()
		{
			killed = true;
			HOTween.RemoveFromManager(this);
		}

		public void Complete()
		{
			if (killed || loops < 0)
				return;
			Startup();
			delayElapsed = delay;
			GoTo(_duration * loops);
		}

		public void GoToAndPlay(float time)
		{
			paused = false;
			killed = false;
			Restart();
			delayElapsed = delay;
			HOTween.AddToManager(this);
			GoTo(time);
		}

		internal void Restart()
		{
			_isComplete = false;
			elapsed = 0f;
			delayElapsed = 0f;
			completedLoops = 0;
			ResetLoop();
		}

		// Advances by deltaTime; true once the component has finished (or was killed).
		internal bool Update(float deltaTime)
		{
			if (killed || _isComplete)
				return true;
			if (paused)
				return false;
			if (IsTargetDestroyed())
			{
				Kill();
				return true;
			}
			if (delayElapsed < delay)
			{
				delayElapsed += deltaTime;
				if (delayElapsed < delay)
					return false;
				deltaTime = delayElapsed - delay;
			}
			GoTo(elapsed + deltaTime);
			return _isComplete || killed;
		}

		// Moves to a time counted over all loops.
		internal void GoTo(float time)
		{
			Startup();
			if (loops >= 0 && time >= _duration * loops)
			{
				while (completedLoops < loops - 1)
					EndLoop();
				ApplyAt(LoopTime(loops - 1, _duration), loops - 1);
				elapsed = _duration * loops;
				completedLoops = loops;
				_isComplete = true;
				RaiseUpdate();
				if (onComplete != null)
					onComplete();
				if (onCompleteWParms != null)
					onCompleteWParms(new TweenEvent(this, onCompleteParms));
				if (!isSequenced)
					HOTween.RemoveFromManager(this);
				return;
			}
			int loop = _duration > 0f ? (int)(time / _duration) : 0;
			while (completedLoops < loop)
				EndLoop();
			elapsed = time;
			ApplyAt(LoopTime(loop, time - loop * _duration), loop);
			RaiseUpdate();
		}

		private void RaiseUpdate()
		{
			if (onUpdate != null)
				onUpdate();
			if (onUpdateWParms != null)
				onUpdateWParms(new TweenEvent(this, onUpdateParms));
		}

		private void EndLoop()
		{
			ApplyAt(LoopTime(completedLoops, _duration), completedLoops);
			completedLoops++;
			OnLoopEnded();
		}

		private float LoopTime(int loop, float time)
		{
			// Incremental is handled like Restart here; in HOTween an Incremental loop adds the
			// tween's change at each loop instead of starting over.
			return loopType == LoopType.Yoyo && loop % 2 == 1 ? _duration - time : time;
		}

		internal void Startup()
		{
			if (started)
				return;
			started = true;
			OnStartup();
		}

		internal abstract void OnStartup();
		internal abstract void ApplyAt(float time, int loop);
		internal virtual void OnLoopEnded() { }
		internal virtual void ResetLoop() { }
		internal virtual bool IsTargetDestroyed() { return false; }
		internal abstract void CollectTweeners(object target, bool includeNested, List<Tweener> into);
	}
}
