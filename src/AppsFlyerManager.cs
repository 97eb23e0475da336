/*
 * Reports the app launch, a one-time registration and each successful in-app purchase to the
 * AppsFlyer SDK, and starts advertising-id tracking. Init configures the SDK, hooks OnIAP to the
 * IAP manager's purchase event and sets endInit. Update then polls each frame until both endInit
 * and the SDK's wasInitDone are true, and sends the launch event once per run through the static
 * wasLaunchSend flag. Registration is guarded across sessions by a PlayerPrefs flag instead of
 * memory.
 */
using Common.Managers;
using Common.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerManager : Manager
{
    /// <summary>
    /// PlayerPrefs key that reads 0 until the registration event has been sent and 1 afterwards.
    /// </summary>
    public const string REGISTRATION_SEND = "registration_send_apps_flyer";
    /// <summary>
    /// Static and in memory only, so it resets when the app restarts and the launch is reported
    /// again in each new run.
    /// </summary>
    public static bool wasLaunchSend = false;
    /// <summary>
    /// Set at the end of RealInit, so Update never sends the launch before the SDK is configured
    /// and the purchase handler is attached.
    /// </summary>
    public static bool endInit = false;
    AdvertisingIdTracking tracking;
    public override void Init()
    {
        RealInit("YOUR_APPSFLYER_DEV_KEY");
        InitSendingAdvertisingId();
    }
    public void RealInit(string sdkKey)
    {
        AppsFlyer.setAppsFlyerKey(sdkKey);
        AppsFlyer.setCustomerUserID(PlayerId.GetId());
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.init(sdkKey, "AppsFlyerTrackerCallbacks");

        // Every purchase the IAP manager reports as successful becomes an af_purchase event
        // through OnIAP.
        Get<AbstractIAPManager>().onPurchaseSuccesful += OnIAP;
        AppsFlyer.setCustomerUserID(PlayerId.GetId());
        endInit = true;
    }
    private void Update()
    {
        // Once the launch is sent, the first condition short-circuits and the SDK flag is no
        // longer read.
        if (wasLaunchSend is false && endInit && AppsFlyer.wasInitDone)
        {
            SendLaunch();
        }
    }
    public void InitSendingAdvertisingId()
    {
        // The tracker is added as a component on this manager's GameObject.
        tracking = gameObject.AddComponent<AdvertisingIdTracking>();
        tracking.init(Get<ConnectionInfoManager>().gameName, "https://tracking.example/advertising");
        tracking.trackUserId(PlayerId.GetId());
        Debug.LogFormat("Track user AdvertisingId: {0}", PlayerId.GetId());
    }
    public void SendLaunch()
    {
        if (wasLaunchSend is false)
        {
            Debug.Log("SEND: af_launch");
            AppsFlyer.setCustomerUserID(PlayerId.GetId());
            AppsFlyer.trackAppLaunch();
            wasLaunchSend = true;
        }
    }
    public void SendRegistration()
    {
        // A missing key defaults to 0, so a fresh install enters this branch; storing 1 below
        // keeps later calls out of it.
        if (PlayerPrefs.GetInt(REGISTRATION_SEND, 0) == 0)
        {
            Debug.Log("SEND: af_complete_registration");
            AppsFlyer.setCustomerUserID(PlayerId.GetId());
            AppsFlyer.trackRichEvent(AFInAppEvents.COMPLETE_REGISTRATION, new Dictionary<string, string>());
            PlayerPrefs.SetInt(REGISTRATION_SEND, 1);
            // Also reports the registration with the player id to the server behind the
            // "appsflyer" url; both callbacks are null, so the outcome is not handled.
            SimpleRequestMaker.MakeRequest(
                Get<ConnectionInfoManager>().GetUrl("appsflyer"),
                "match/DebugAppsFlyerRegistration",
                new Dictionary<string, object>()
                {
                    {"playerId", PlayerId.GetId() }
                }, null, null, false);
        }
        else
        {
           Debug.LogError("AppsFlyer: af_complete_registration");
        }
    }
    public void OnIAP(object sender, AbstractIAPManager.ProductEvent productEvent)
    {
        var product = productEvent.product;
        // A purchase event without a product is logged and not reported.
        if (product == null)
        {
            Debug.Log("AppsFlyer LogPurchase -- eventnull");
            return;
        }
        Debug.Log(product.definition.id);
        var currancyData = new Dictionary<string, string>();
        currancyData.Add(AFInAppEvents.CURRENCY, product.metadata.isoCurrencyCode);
        // Revenue is written with two decimals, e.g. a localizedPrice of 4.5 becomes "4.50".
        currancyData.Add(AFInAppEvents.REVENUE, string.Format("{0:0.00}", product.metadata.localizedPrice));
        // Each purchase event is reported as one unit.
        currancyData.Add(AFInAppEvents.QUANTITY, "1");
        AppsFlyer.trackRichEvent("af_purchase", currancyData);
        Debug.Log("AppsFlyer LogPurchase -- event send");
    }
}
