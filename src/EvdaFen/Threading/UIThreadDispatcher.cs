using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace EvdaFen.Threading
{
	/// <summary>
	/// Runs work on the engine's main thread. Any thread may queue actions and coroutines; each
	/// frame the queued actions run and the queued coroutines are started, in queue order.
	/// </summary>
	public class UIThreadDispatcher : MonoBehaviour
	{
		/// <summary>
		/// A queued action or coroutine. A coroutine's node stays valid while it runs, so it can
		/// be stopped with RemoveTaskFromMainThread.
		/// </summary>
		public class TaskNode
		{
			internal Action Action;
			internal IEnumerator Routine;
			internal ManualResetEvent Done;
			internal bool Started;
			internal bool Finished;
			internal volatile bool Removed;
		}

		private static UIThreadDispatcher instance;

		public static Thread MainThread { get; private set; }

		public static UIThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					Instantiate();
				}
				return instance;
			}
		}

		/// <summary>
		/// Creates the dispatcher's object unless it exists. Called on the main thread at start.
		/// </summary>
		public static void Instantiate()
		{
			if (instance == null)
			{
				MainThread = Thread.CurrentThread;
				GameObject go = new GameObject("UIThreadDispatcher");
				instance = go.AddComponent<UIThreadDispatcher>();
			}
		}

		private readonly LinkedList<TaskNode> queue = new LinkedList<TaskNode>();

		private static bool IsMainThread
		{
			get { return Thread.CurrentThread == MainThread; }
		}

		private TaskNode Enqueue(TaskNode node)
		{
			lock (queue)
			{
				queue.AddLast(node);
			}
			return node;
		}

		public void EnqueueOnMainThread(Action action)
		{
			Enqueue(new TaskNode { Action = action });
		}

		public TaskNode EnqueueOnMainThread(IEnumerator routine)
		{
			return Enqueue(new TaskNode { Routine = routine });
		}

		/// <summary>
		/// Runs the action at once on the main thread, else queues it.
		/// </summary>
		public void InvokeOrEnqueueOnMainThread(Action action)
		{
			if (IsMainThread)
			{
				action();
			}
			else
			{
				EnqueueOnMainThread(action);
			}
		}

		/// <summary>
		/// Runs the action on the main thread and returns when it has run: at once on the main
		/// thread, else the calling thread waits for the next frame to run it.
		/// </summary>
		public void ExecuteOnMainThread(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}

			TaskNode node = new TaskNode { Action = action, Done = new ManualResetEvent(false) };
			Enqueue(node);
			node.Done.WaitOne();
		}

		/// <summary>
		/// Takes a task out of the queue, or stops its coroutine at its next step if it has
		/// started. False when the task has already finished or been removed.
		/// </summary>
		public bool RemoveTaskFromMainThread(TaskNode node)
		{
			lock (queue)
			{
				if (queue.Remove(node))
				{
					return true;
				}
				if (node.Started && !node.Finished && !node.Removed)
				{
					node.Removed = true;
					return true;
				}
			}
			return false;
		}

		void Update()
		{
			while (true)
			{
				TaskNode node;
				lock (queue)
				{
					if (queue.Count == 0)
					{
						break;
					}
					node = queue.First.Value;
					queue.RemoveFirst();
				}

				if (node.Routine != null)
				{
					node.Started = true;
					StartCoroutine(Run(node));
				}
				else
				{
					try
					{
						node.Action();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					finally
					{
						if (node.Done != null)
						{
							node.Done.Set();
						}
					}
				}
			}
		}

		/// <summary>
		/// Steps the task's coroutine, handing on what it yields, until it ends or is removed. A
		/// ContinueAfterSeconds is waited out here.
		/// </summary>
		private IEnumerator Run(TaskNode node)
		{
			while (!node.Removed && node.Routine.MoveNext())
			{
				ContinueAfterSeconds wait = node.Routine.Current as ContinueAfterSeconds;
				yield return wait != null ? new WaitForSeconds(wait.Seconds) : node.Routine.Current;
			}
			lock (queue)
			{
				node.Finished = true;
			}
		}

		void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}

			// Threads waiting on work that will now never run are let go.
			lock (queue)
			{
				foreach (TaskNode node in queue)
				{
					if (node.Done != null)
					{
						node.Done.Set();
					}
				}
				queue.Clear();
			}
		}
	}
}
