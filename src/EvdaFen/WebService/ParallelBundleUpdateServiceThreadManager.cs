using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Runs the bundle update services' callbacks on the main thread: any thread may queue them,
	/// and this behaviour runs them in queue order each frame. Instantiate it on the main thread
	/// before the services start; what is queued before waits for it.
	/// </summary>
	public class ParallelBundleUpdateServiceThreadManager : MonoBehaviour
	{
		private static ParallelBundleUpdateServiceThreadManager instance;
		private static readonly Queue<Action> queue = new Queue<Action>();
		private bool applicationStarted;

		public static void Instantiate()
		{
			if (instance == null)
			{
				GameObject go = new GameObject("ParallelBundleUpdateServiceThreadManager");
				instance = go.AddComponent<ParallelBundleUpdateServiceThreadManager>();
			}
		}

		public static void Enqueue(Action action)
		{
			lock (queue)
			{
				queue.Enqueue(action);
			}
		}

		void Update()
		{
			// The handlers work with the application that the scene's delegate sets up once it is
			// enabled, a few frames after the services start: until then what is queued waits.
			if (!applicationStarted)
			{
				ApplicationDelegate applicationDelegate = FindObjectOfType<ApplicationDelegate>();
				if (applicationDelegate != null && !applicationDelegate.IsStarted)
				{
					return;
				}
				applicationStarted = true;
			}
			while (true)
			{
				Action action;
				lock (queue)
				{
					if (queue.Count == 0)
					{
						return;
					}
					action = queue.Dequeue();
				}
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
