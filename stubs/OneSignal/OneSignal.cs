// Stand-in for the OneSignal push SDK's OneSignal class (SDK not available): init chains record the
// handlers, tags are kept in memory, the subscription gets a local user id once init ends, and a posted
// notification is kept (Posted) and succeeds in a later frame with a new local id. Nothing is pushed; an
// opened notification reaches the handler only through OpenNotification (a test's own call).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class OneSignal
{
	public enum OSInFocusDisplayOption
	{
		None,
		InAppAlert,
		Notification
	}

	public delegate void NotificationOpened(OSNotificationOpenedResult result);
	public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
	public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

	public class UnityBuilder
	{
		internal NotificationOpened notificationOpenedDelegate;

		public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
		{
			notificationOpenedDelegate = inNotificationOpenedDelegate;
			return this;
		}

		public void EndInit()
		{
			builder = this;
			userId = Guid.NewGuid().ToString();
			Debug.Log("OneSignal: init ended, local user id " + userId);
		}
	}

	public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

	/// <summary>The tags sent so far (what the service would hold for this user).</summary>
	public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();

	/// <summary>The notifications posted so far, as posted (what the service would hold to send).</summary>
	public static readonly List<Dictionary<string, object>> Posted = new List<Dictionary<string, object>>();

	static UnityBuilder builder;
	static string userId;

	static OneSignal()
	{
		EngineHost.OnReset += () => { builder = null; userId = null; Tags.Clear(); Posted.Clear(); inFocusDisplayType = OSInFocusDisplayOption.InAppAlert; };
	}

	public static void SetRequiresUserPrivacyConsent(bool required)
	{
		Debug.Log("OneSignal: requires privacy consent " + required);
	}

	public static void UserDidProvideConsent(bool consent)
	{
		Debug.Log("OneSignal: consent " + consent);
	}

	public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
	{
		return new UnityBuilder();
	}

	public static void SendTag(string tagName, string tagValue)
	{
		Tags[tagName] = tagValue;
	}

	public static void DeleteTag(string key)
	{
		Tags.Remove(key);
	}

	public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
	{
		return new OSPermissionSubscriptionState
		{
			subscriptionStatus = new OSSubscriptionState { userId = userId, subscribed = userId != null }
		};
	}

	public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess, OnPostNotificationFailure inOnPostNotificationFailure)
	{
		string id = Guid.NewGuid().ToString();
		Posted.Add(data);
		Debug.Log("OneSignal: notification posted (not delivered), id " + id + ", send_after " + data["send_after"]);
		FrameQueue.NextFrame(() =>
		{
			if (inOnPostNotificationSuccess != null)
				inOnPostNotificationSuccess(new Dictionary<string, object> { { "id", id }, { "recipients", 1 } });
		});
	}

	/// <summary>Test hook: the player opened <paramref name="result"/>; runs the handler given at init.</summary>
	public static void OpenNotification(OSNotificationOpenedResult result)
	{
		if (builder != null && builder.notificationOpenedDelegate != null)
			builder.notificationOpenedDelegate(result);
	}
}

public class OSPermissionSubscriptionState
{
	public OSSubscriptionState subscriptionStatus;
}

public class OSSubscriptionState
{
	public bool subscribed;
	public string userId;
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
	public string notificationID;
	public Dictionary<string, object> additionalData;
}
