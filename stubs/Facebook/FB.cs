// Stand-in for the Facebook SDK's Facebook.Unity.FB (SDK not available): Init calls back initialized in a
// later frame; nobody is logged in, a login answers cancelled; app events and purchases are only logged.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
	}

	class LoginResult : ILoginResult
	{
		/// <summary>
		/// Besides Cancelled, Error is null and AccessToken is null, so a caller that checks only
		/// Error reads a login that gives no token.
		/// </summary>
		public string Error { get { return null; } }
		public bool Cancelled { get { return true; } }
		public AccessToken AccessToken { get { return null; } }
	}

	public static class FB
	{
		static FB() { EngineHost.OnReset += () => IsInitialized = false; }

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }

		/// <summary>
		/// Only appId and onInitComplete have any effect in this stub. onHideUnity and the other
		/// settings are ignored, whereas the SDK passes them on to its platform.
		/// </summary>
		public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true,
			bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
			HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			if (string.IsNullOrEmpty(appId))
			{
				Debug.LogError("FB.Init: appId cannot be null or empty!");
				return;
			}
			FrameQueue.NextFrame(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp()
		{
			Debug.Log("FB.ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FrameQueue.NextFrame(() => { if (callback != null) callback(new LoginResult()); });
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogAppEvent " + logEvent + " " + valueToSum + Describe(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Debug.Log("FB.LogPurchase " + logPurchase + " " + currency + Describe(parameters));
		}

		static string Describe(Dictionary<string, object> parameters)
		{
			if (parameters == null) return "";
			var parts = new List<string>();
			foreach (var p in parameters) parts.Add(p.Key + "=" + p.Value);
			return " {" + string.Join(", ", parts) + "}";
		}
	}
}
