// Stand-in for the AppsFlyer SDK's AppsFlyer class and AFInAppEvents names (SDK not available): settings
// and events are only logged; init is reported done in a later frame, as the SDK finishes it later.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class AppsFlyer
{
	public static bool wasInitDone { get; private set; }

	static AppsFlyer()
	{
		EngineHost.OnReset += () => wasInitDone = false;
	}

	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer: key " + key);
	}

	public static void setCustomerUserID(string id)
	{
		Debug.Log("AppsFlyer: customer user id " + id);
	}

	public static void setAppID(string appleAppId)
	{
		Debug.Log("AppsFlyer: app id " + appleAppId);
	}

	public static void init(string key, string callbackObject)
	{
		Debug.Log("AppsFlyer: init (callbacks to " + callbackObject + ")");
		FrameQueue.NextFrame(() => wasInitDone = true);
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer: app launch");
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Debug.Log("AppsFlyer: event " + eventName + " {" + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)) + "}");
	}
}

public class AFInAppEvents
{
	public const string COMPLETE_REGISTRATION = "af_complete_registration";
	public const string CURRENCY = "af_currency";
	public const string REVENUE = "af_revenue";
	public const string QUANTITY = "af_quantity";
}
