/*
 * Reports exceptions that reach the app domain uncaught as "crash" events to StatisticLogger, and
 * drops them while no logger is set. Awake publishes the instance and subscribes; OnDestroy
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.Diagnostics
{
	/// <summary>
	/// A scene object that reports exceptions nothing caught to the statistics as "crash" events.
	/// </summary>
	public class EvdaFenCrashReporter : MonoBehaviour
	{
		public static EvdaFenCrashReporter Instance { get; private set; }

		public static bool HasInstance
		{
			get { return Instance != null; }
		}

		public IEventLoggable StatisticLogger { get; set; }

		void Awake()
		{
			Instance = this;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		void OnDestroy()
		{
			AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
			// Clears Instance only while it still points here, so an older reporter being
			// destroyed never clears a newer one's registration.
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// Read once so the null check and the call use the same logger.
			IEventLoggable logger = StatisticLogger;
			if (logger != null)
			{
				logger.LogEvent("crash", new Dictionary<string, object>
				{
					{ "message", e.ExceptionObject.ToString() },
					{ "terminating", e.IsTerminating }
				});
			}
		}
	}
}
