#pragma warning disable 618

using System;
using UnityEngine;

namespace Common.Managers.LocalNotifications
{
    public class AndroidLocalNotificationsHelper
    {
        /// <summary>
        /// Timing modes for the full overload, which defaults to Inexact.
        /// </summary>
        public enum NotificationExecuteMode
        {
            Inexact,
            Exact,
            ExactAndAllowWhileIdle
        }

        public static void SendNotification( int id, string callbackData, TimeSpan delay, string title, string message, string bigPicture = "" )
        {
            // The (int) cast truncates TotalSeconds, so 90.7 s becomes 90. The call also passes a
            // white background, sound and lights on, vibration off, no big icon and Inexact mode.
            SendNotification( id, callbackData, (int)delay.TotalSeconds, title, message, Color.white, true, false, true, "", bigPicture: bigPicture );
        }

        public static void SendNotification( int id, string callbackData, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = false,
            bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact, string bigPicture = "" )
        {

        }

        public static void SendRepeatingNotification( int id, string callbackData, long delay, long timeout, string title, string message, Color32 bgColor, bool sound = true,
            bool vibrate = false, bool lights = true, string bigIcon = "", string bigPicture = "" )
        {
        }

        public static void CancelNotification( int id )
        {
        }

        public static string GetNotificationCallbackData()
        {
            return "";
        }
    }
}
