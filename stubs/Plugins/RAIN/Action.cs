// Stand-in for RAIN's behaviour-tree actions (RAIN.Action): the base class the game's custom actions derive from.
using System;

namespace RAIN.Action
{
	public enum ActionResult
	{
		SUCCESS,
		FAILURE,
		RUNNING
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RAINActionAttribute : Attribute
	{
		public string Name { get; private set; }

		public RAINActionAttribute(string name)
		{
			Name = name;
		}
	}

	public class RAINAction
	{
		public virtual void Start(RAIN.Core.AI ai)
		{
		}

		public virtual ActionResult Execute(RAIN.Core.AI ai)
		{
			return ActionResult.SUCCESS;
		}

		public virtual void Stop(RAIN.Core.AI ai)
		{
		}
	}
}
