/*
 * Implements the local notifications interface with no effect. It reports not authorized,
 * schedules nothing and returns -1, and gives empty callback data.
 */
using System;
using UnityEngine;

namespace Common.Managers.LocalNotifications
{

	public class iOSNotificationsProvider: ILocalNotificationsProvider
	{
		public void Initialize()
		{
		}

		public bool IsAuthorized()
		{
			return false;
		}

		public void CancelAllNotifications()
		{
		}

		public void CancelNotification(int id)
		{
		}

		public int ScheduleNotification(string callbackData, string name, string body, DateTime time, string imagePath)
		{
			return -1;
		}

		public string GetOpenedWithNotificationCallbackData()
		{
			return "";
		}

	}
}
