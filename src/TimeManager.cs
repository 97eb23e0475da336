/*
 * Keeps a server-derived current time by reading the HTTP Date header of a web request. Init
 * starts a request and polls every 80 seconds; between replies GetCurrentTime adds elapsed
 * unscaled time to the last value. hasRequestEnded prevents overlapping polls.
 */
using Common.Managers;
using Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;

public class TimeManager : Manager {
	public DateTime? now;
	float lastRecived;

	public override void Init() {
		lastRecived = Time.unscaledTime;
		// A poll is skipped while an earlier request is still pending.
		Observable.Interval(TimeSpan.FromSeconds(80)).Subscribe((l) => {
			if(hasRequestEnded) {
				UpdateTime();
			}
		});
		UpdateTime();
	}

	bool hasRequestEnded = true;

	public void UpdateTime(Action<DateTime> onRequestEnd = null) {
		// Calls made directly, such as BeSureTime, start a request even if one is pending.
		hasRequestEnded = false;
		var url = "https://google.com";
		StartCoroutine(GetRequest(url, onRequestEnd));
		Debug.LogError(now);
	}

	IEnumerator GetRequest(string uri, Action<DateTime> onRequestEnd = null) {
		using(UnityWebRequest webRequest = UnityWebRequest.Get(uri)) {
			yield return webRequest.SendWebRequest();

			// The last URL segment is used only as a label in the error log.
			string[] pages = uri.Split('/');
			int page = pages.Length - 1;

			if(webRequest.isNetworkError) {
				Debug.LogError(pages[page] + ": Error: " + webRequest.error);
			} else {
				// Only network errors fail here; any other response goes to parsing the Date
				// header, which is read as GMT.
				now = TimeZone.CurrentTimeZone.ToUniversalTime(DateTime.ParseExact(webRequest.GetResponseHeader("date"), "ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal));
				// lastRecived anchors the elapsed-time extrapolation to the time just received.
				lastRecived = Time.unscaledTime;
				onRequestEnd?.Invoke(now.Value);
			}
			// Reset after both success and network error, so polling keeps going.
			hasRequestEnded = true;
		}
	}

	public void BeSureTime(Action<DateTime> action) {
		UpdateTime(action);
	}

	public DateTime GetCurrentTime() {
		if(now.HasValue) {
			// If the header time was received 30 unscaled seconds ago, this returns that time plus
			// 30 seconds.
			return now.Value.Add(TimeSpan.FromSeconds(Time.unscaledTime - lastRecived));
		}

		// Before any reply arrives, the device's local clock is used.
		return DateTime.Now;
	}

	public double GetCurrentTimestamp() {
		return GetCurrentTime().ConvertToTimestamp();
	}
}
