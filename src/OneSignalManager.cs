/*
 * Wraps the OneSignal SDK. Once consent is specified, it initializes the SDK, restores saved
 * notification ids and signals onInitialized. It then polls every five seconds until a player id
 * exists. Notification work is queued as coroutines that run one at a time once the player id is
 * known, guarded by isProcessing; every queued coroutine must clear that flag. Ids of scheduled
 * notifications are stored per group in PlayerPrefs, so a later schedule or cancel for the same
 * group can delete the earlier notification.
 */
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using System.Collections;

public class OneSignalManager : Manager
{
    private const string KEY_PUSHED_NOTIFICATIONS = "onesignal.pushed.notifications";
    public string appId;
    private string userId;

    /// <summary>
    /// Maps a notification group to the id of its pending notification. It is filled in
    /// OnConsentSpecified before queue processing can begin.
    /// </summary>
    private Dictionary<string, string> groupToId;
    public bool initialized;
    private bool isProcessing = false;
    /// <summary>
    /// Filled by ScheduleNotification and CancelNotification at any time, but drained only after a
    /// player id is found.
    /// </summary>
    private Queue<IEnumerator> notificationsQueued = new Queue<IEnumerator>();

    public Action onInitialized;

    private IDisposable getUserId;
    
    public override void Init()
    {
    }

    public override void OnConsentSpecified(bool isConsentAcquired)
    {
        //GDPR
        OneSignal.SetRequiresUserPrivacyConsent(true);
        OneSignal.StartInit(appId, null)
	         .HandleNotificationOpened(HandleNotificationOpened)
        //End init and setup callbacks
	         .EndInit();

        //GDPR
        OneSignal.UserDidProvideConsent(isConsentAcquired);

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

        RestorePushedNotifications();
        
        initialized = true;
        if(onInitialized != null)
            onInitialized();

        getUserId = Observable.Interval(TimeSpan.FromSeconds(5)).Subscribe(_ =>
        {
            userId = OneSignal.GetPermissionSubscriptionState().subscriptionStatus.userId;
            if (userId.IsNOTNullOrEmpty())
            {
                // The per-frame drain starts only at this point, so Schedule has a userId to put
                // in include_player_ids.
                Observable.EveryUpdate().Subscribe(l => ProcessNotificationQueue()).AddTo(this);
                getUserId.Dispose();
            }
        });
    }

    void ProcessNotificationQueue()
    {
        if(!isProcessing && notificationsQueued.Count > 0)
        {
            // Set before the coroutine starts, so the next frame cannot start another. The
            // coroutine or its callbacks clear it.
            isProcessing = true;
            var enumerator = notificationsQueued.Dequeue();

            StartCoroutine(enumerator);
        }
    }

    public void AddTag(string key, string value)
    {
        // Calls made before initialization are dropped, not queued.
        if (initialized)
            OneSignal.SendTag(key, value);
    }

    public void RemoveTag(string key)
    {
        if (initialized)
            OneSignal.DeleteTag(key);
    }

    public void ScheduleNotification(float timeSeconds, string title, string message, string notificationGroup)
    {
        // Cancelling first removes the group's stored id. The success callback in Schedule needs
        // that, because Dictionary.Add throws on an existing key.
        notificationsQueued.Enqueue(Cancel(notificationGroup));
        notificationsQueued.Enqueue(Schedule(timeSeconds, title, message, notificationGroup));
    }

    public void CancelNotification(string notificationGroup)
    {
        notificationsQueued.Enqueue(Cancel(notificationGroup));
    }

    private void RestorePushedNotifications()
    {
        groupToId = JsonConvert.DeserializeObject<Dictionary<string, string>>(PlayerPrefs.GetString(KEY_PUSHED_NOTIFICATIONS, "{}"));
    }

    private void SavePushedNotifications()
    {
        PlayerPrefs.SetString(KEY_PUSHED_NOTIFICATIONS, JsonConvert.SerializeObject(groupToId));
    }
    
    private IEnumerator Schedule(float timeSeconds, string title, string message, string notificationGroup)
    {
        // send_after is a UTC time with a GMT suffix, formatted with the invariant culture so the
        // text does not depend on the device locale.
        var data = new Dictionary<string, object>()
        {
            { "headings", new Dictionary<string, string>(){ { "en", title } } },
            { "contents", new Dictionary<string, string>(){ { "en", message } } },
            { "include_player_ids", new List<string>(){ userId } },
            { "send_after", DateTime.UtcNow.AddSeconds(timeSeconds).ToString("yyyy-MM-dd HH:mm:ss 'GMT'", CultureInfo.InvariantCulture) },
            { "delayed_option", "last-active" },
            {
                "data", new Dictionary<string, string>()
                {
                    { "notification_group", notificationGroup}
                }
            },
            {
                "android_background_layout", new Dictionary<string, string>()
                {
                    { "image", "onesignal_bgimage_default_image" },
                    { "headings_color", "FFFFFFFF" },
                    { "contents_color", "FFFFFFFF" }
                }
            }
        };

        // Both callbacks clear isProcessing. The loop after this call keeps the coroutine alive
        // until one of them runs.
        OneSignal.PostNotification(data, (Dictionary<string, object> responseSuccess) =>
        {
            var notificationId = responseSuccess["id"].ToString();
            groupToId.Add(notificationGroup, notificationId);
            SavePushedNotifications();
            MatchStatSender.get.OnNotificationSheduled(notificationId, notificationGroup);
            isProcessing = false;
        },
        (Dictionary<string, object> responseFailure) => 
        {
            isProcessing = false;
        });

        while(isProcessing) yield return null;
    }

    private IEnumerator Cancel(string notificationGroup)
    {
        if(groupToId.ContainsKey(notificationGroup))
        {
            var notificationId = groupToId[notificationGroup];
            string urlPath = "https://onesignal.com/api/v1/notifications/" + notificationId + "?app_id=" + appId;
            using (UnityWebRequest www = new UnityWebRequest(urlPath, "DELETE"))
            {
                yield return www.Send();
                if (!www.isNetworkError)
                {
                    if(www.responseCode == 200)
                    {
                        MatchStatSender.get.OnNotificationCanceled(notificationId, notificationGroup);
                    }
                }
            }
            // The stored id is dropped whether or not the delete request succeeded. Only a 200
            // response is reported as a cancel.
            groupToId.Remove(notificationGroup);
            SavePushedNotifications();
        }
        // Also reached when the group has no stored id, so the queue moves on in that case too.
        isProcessing = false;
    }

    // Called when a notification is opened.
    private void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        // Reads the notification_group value that Schedule put in the data payload. The removal
        // from groupToId below is not saved to PlayerPrefs.
        string deeplink = result.notification.payload.additionalData["notification_group"].ToString();
        Debug.LogError(deeplink);
        MatchStatSender.get.OnNotificationClicked(result.notification.payload.notificationID, deeplink);
        if(groupToId.ContainsKey(deeplink))
        {
            groupToId.Remove(deeplink);
        }
    }
}
