// Stand-in for the advertising-id tracking component that sits beside the AppsFlyer SDK (not available):
// nothing is sent to the tracking address; the calls are only logged.
using UnityEngine;

public class AdvertisingIdTracking : MonoBehaviour
{
	public void init(string gameName, string url)
	{
		Debug.Log("AdvertisingIdTracking: " + gameName + " would report to " + url + " (not sent)");
	}

	public void trackUserId(string userId)
	{
		Debug.Log("AdvertisingIdTracking: user " + userId);
	}
}
