/*
 * Declares a push-notification contract. It covers Init, registering and unregistering, tagging
 * the device with int, string or list values, sound, vibration, light and LED settings, geo-push
 * tracking, and local notifications scheduled by a delay in seconds. Registration outcomes and
 * received pushes are declared as three string events.
 */
namespace EvdaFen.Services.PushNotification
{
	using System;
	using System.Collections.Generic;

	public interface IPushNotificationService
	{
		event Action<string>                    PushNotificationsRegisterSucceeded;
		event Action<string>                    PushNotificationsRegisterFailed;
		event Action<string>                    PushNotificationsReceived;

		void Init();
		void RegisterForPushNotifications();
		void UnregisterForPushNotifications();
		void StartTrackingGeoPushes();
		void StopTrackingGeoPushes();
		void ClearLocalNotifications();
		void SetIntTag(string tagName, int tagValue);
		void SetStringTag(string tagName, string tagValue);
		void SetListTag(string tagName, List<object> tagValues);
		void SetMultiNotificationMode();
		void SetSimpleNotificationMode();
		void SetSoundNotificationType(int soundNotificationType);
		void SetVibrateNotificationType(int vibrateNotificationType);
		void SetLightScreenOnNotification(bool lightsOn);
		void SetEnableLED(bool ledOn);
		string GetPushToken();
		string GetPushwooshHWID();
		void SendLocation(double lat, double lon);
		void ScheduleLocalNotification(string message, int seconds);
		/// <summary>
		/// Adds a userdata string to the two-argument overload.
		/// </summary>
		void ScheduleLocalNotification(string message, int seconds, string userdata);
	}
}
