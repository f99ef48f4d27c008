/*
 * Schedules a notification a number of seconds from now, with text and an optional action that
 * defaults to empty, and cancels notifications.
 */
namespace EvdaFen.Services.ScheduledNotification
{
	public interface IScheduledNotificationService
	{
		void ScheduleNotification(int secondsFromNow, string text, string action = "");
		void CancelNotifications();
	}
}
