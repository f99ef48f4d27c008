/*
 * Starts a new thread of its own for each call rather than using a pool. The thread's priority
 * follows the work item's priority.
 */
using System;
using System.Threading;

namespace EvdaFen.Threading
{
	/// <summary>
	/// Runs work on a background thread of its own, named and at the given priority.
	/// </summary>
	public static class ThreadService
	{
		public static Thread StartThread(string name, Action work, WorkItemPriority priority)
		{
			Thread thread = new Thread(() => work());
			// Background, so a thread still running does not keep the process alive at exit.
			thread.IsBackground = true;
			if (!string.IsNullOrEmpty(name))
			{
				thread.Name = name;
			}
			thread.Priority = ToThreadPriority(priority);
			thread.Start();
			return thread;
		}

		private static ThreadPriority ToThreadPriority(WorkItemPriority priority)
		{
			switch (priority)
			{
			case WorkItemPriority.Lowest:
				return ThreadPriority.Lowest;
			case WorkItemPriority.BelowNormal:
				return ThreadPriority.BelowNormal;
			case WorkItemPriority.AboveNormal:
				return ThreadPriority.AboveNormal;
			case WorkItemPriority.Highest:
				return ThreadPriority.Highest;
			// Any value not listed above runs at normal priority.
			default:
				return ThreadPriority.Normal;
			}
		}
	}
}
