using System;
using System.Collections;
using UnityEngine;
using EvdaFen.IO;

namespace EvdaFen.Services.ScheduledNotification
{
	/// <summary>
	/// Local notifications. The pending ones are kept in the preferences with the time they are
	/// due, so they outlive the application; this platform has no notification centre to show
	/// them, so each is only logged when scheduled.
	/// </summary>
	public class ScheduledNotificationService : IScheduledNotificationService
	{
		private const string PendingKey = "scheduled_notifications";

		private readonly Preferences preferences;

		public ScheduledNotificationService(Preferences preferences)
		{
			this.preferences = preferences;
		}

		public void ScheduleNotification(int secondsFromNow, string text, string action = "")
		{
			Hashtable pending = preferences.GetHashtable(PendingKey) ?? new Hashtable();
			Hashtable notification = new Hashtable();
			notification["due"] = DateTime.UtcNow.AddSeconds(secondsFromNow).ToString("o");
			notification["text"] = text;
			notification["action"] = action;
			pending[pending.Count.ToString()] = notification;
			preferences.SetHashtable(PendingKey, pending);
			preferences.Save();

			Debug.Log("Notification in " + secondsFromNow + "s: " + text);
		}

		public void CancelNotifications()
		{
			preferences.SetHashtable(PendingKey, new Hashtable());
			preferences.Save();
		}
	}
}
