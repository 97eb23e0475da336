// Stand-in for the OneSignal push SDK's OneSignal class (SDK not available): init chains record the
// handlers, tags are kept in memory, the subscription gets a local user id once init ends, and a posted
// notification goes with the app's id to the service's REST route (onesignal.com/api/v1/notifications:
// the server stand-in, which keeps it), whose answer reaches the handlers in a later frame. Nothing is
// pushed; an opened notification reaches the handler only through OpenNotification (a test's own call).
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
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

	static UnityBuilder builder;
	static string userId;
	static string appId;

	static OneSignal()
	{
		EngineHost.OnReset += () => { builder = null; userId = null; appId = null; Tags.Clear(); inFocusDisplayType = OSInFocusDisplayOption.InAppAlert; };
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
		appId = appID;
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
		var notification = new Dictionary<string, object>(data);
		if (!notification.ContainsKey("app_id"))
			notification["app_id"] = appId;
		var request = new UnityWebRequest("https://onesignal.com/api/v1/notifications", UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(),
			new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(notification))) { contentType = "application/json" });
		request.SendWebRequest().completed += operation =>
		{
			if (request.responseCode == 200)
			{
				var response = JsonConvert.DeserializeObject<Dictionary<string, object>>(request.downloadHandler.text);
				Debug.Log("OneSignal: notification posted (not delivered), id " + response["id"] + ", send_after " + data["send_after"]);
				if (inOnPostNotificationSuccess != null)
					inOnPostNotificationSuccess(response);
			}
			else
			{
				Debug.Log("OneSignal: notification not posted: " + request.error);
				if (inOnPostNotificationFailure != null)
					inOnPostNotificationFailure(new Dictionary<string, object> { { "error", request.error } });
			}
		};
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
