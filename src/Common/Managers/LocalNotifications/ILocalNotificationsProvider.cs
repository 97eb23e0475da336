using System;

namespace Common.Managers.LocalNotifications
{
	/// <summary>
	/// A platform's local notifications: schedule (answering the notification's id), cancel, and
	/// the callback data of the notification the game was opened from.
	/// </summary>
	public interface ILocalNotificationsProvider
	{
		void Initialize();
		bool IsAuthorized();
		void CancelAllNotifications();
		void CancelNotification(int id);
		int ScheduleNotification(string callbackData, string name, string body, DateTime time, string imagePath);
		string GetOpenedWithNotificationCallbackData();
	}
}
