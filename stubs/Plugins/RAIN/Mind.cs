// Stand-in for RAIN's minds (RAIN.Minds): BasicMind runs its behaviour, a sequence of actions, each through Start, Execute and Stop.
using System;
using System.Collections.Generic;
using System.Reflection;
using RAIN.Action;

namespace RAIN.Minds
{
	public abstract class RAINMind
	{
		public RAIN.Core.AI AI { get; private set; }

		public virtual void AIInit(RAIN.Core.AI ai)
		{
			AI = ai;
		}

		public abstract void Think();

		public virtual void ResetBehavior()
		{
		}

		internal abstract RAINMind Copy();
	}

	// The behaviour is a repeating sequence: an action that is RUNNING is executed again on the next
	// Think; one that succeeds hands over to the next; a failure or the end starts again from the top.
	public class BasicMind : RAINMind
	{
		private readonly List<RAINAction> _behavior = new List<RAINAction>();
		private int _current;
		private bool _started;

		public void SetBehavior(params RAINAction[] actions)
		{
			ResetBehavior();
			_behavior.Clear();
			_behavior.AddRange(actions);
		}

		public override void Think()
		{
			if (_behavior.Count == 0)
				return;
			RAINAction action = _behavior[_current];
			if (!_started)
			{
				action.Start(AI);
				_started = true;
			}
			ActionResult result = action.Execute(AI);
			if (result == ActionResult.RUNNING)
				return;
			action.Stop(AI);
			_started = false;
			_current = result == ActionResult.SUCCESS ? (_current + 1) % _behavior.Count : 0;
		}

		// The behaviour starts again from the top with its actions made anew, so nothing an action
		// held (a body, a view) carries over.
		public override void ResetBehavior()
		{
			if (_started && _current < _behavior.Count)
				_behavior[_current].Stop(AI);
			_started = false;
			_current = 0;
			for (int i = 0; i < _behavior.Count; i++)
				_behavior[i] = MadeAnew(_behavior[i]);
		}

		// A copied rig's mind has its own actions, made as the behaviour's are.
		internal override RAINMind Copy()
		{
			BasicMind copy = new BasicMind();
			foreach (RAINAction action in _behavior)
				copy._behavior.Add(MadeAnew(action));
			return copy;
		}

		// An action is made from the behaviour with the parameters given to it (its public fields),
		// as a behaviour tree's actions are made per mind.
		static RAINAction MadeAnew(RAINAction action)
		{
			RAINAction made = (RAINAction)Activator.CreateInstance(action.GetType());
			foreach (FieldInfo field in action.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				field.SetValue(made, field.GetValue(action));
			return made;
		}
	}
}
