// Stand-in for SmartThreadPool (Amib.Threading): a small pool of worker threads that really runs queued work.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Amib.Threading
{
	public class STPStartInfo
	{
		public int IdleTimeout { get; set; } = 60000;
		public int MaxWorkerThreads { get; set; } = 25;
		public int MinWorkerThreads { get; set; } = 0;
		public ThreadPriority ThreadPriority { get; set; } = ThreadPriority.Normal;
	}

	public class SmartThreadPool
	{
		private readonly STPStartInfo _startInfo;
		private readonly Queue<Action> _queue = new Queue<Action>();
		private int _workers;
		private int _idle;

		public SmartThreadPool(STPStartInfo startInfo)
		{
			_startInfo = startInfo;
		}

		/// <summary>
		/// Unlike SmartThreadPool, which returns an IWorkItemResult holding the item's exception,
		/// this returns nothing and writes any exception to standard error.
		/// </summary>
		public void QueueWorkItem(Action work)
		{
			lock (_queue)
			{
				_queue.Enqueue(work);
				if (_idle > 0)
				{
					Monitor.Pulse(_queue);
					return;
				}
				if (_workers >= Math.Max(1, _startInfo.MaxWorkerThreads))
					return;
				_workers++;
			}
			var thread = new Thread(Work) { IsBackground = true, Priority = _startInfo.ThreadPriority, Name = "SmartThreadPool" };
			thread.Start();
		}

		private void Work()
		{
			while (true)
			{
				Action work;
				lock (_queue)
				{
					while (_queue.Count == 0)
					{
						_idle++;
						bool woken = Monitor.Wait(_queue, _startInfo.IdleTimeout);
						_idle--;
						if (!woken && _queue.Count == 0 && _workers > _startInfo.MinWorkerThreads)
						{
							_workers--;
							return;
						}
					}
					work = _queue.Dequeue();
				}
				try
				{
					work();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
				}
			}
		}
	}
}
