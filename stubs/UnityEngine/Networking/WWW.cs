// Stand-in for Unity's legacy UnityEngine.WWW (engine not available): a yieldable request built, as in
// Unity, on a UnityWebRequest (real HTTP, finished inside the player loop; outside hosts go to the
// server stand-in). responseHeaders carries the "STATUS" line as Unity's does.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
	/// <summary>
	/// Unity's WWW also has members such as assetBundle, bytesDownloaded, uploadProgress and
	/// LoadImageIntoTexture, and this one lacks them.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest request;

		public WWW(string url)
		{
			request = UnityWebRequest.Get(url);
			request.SendWebRequest();
		}

		public WWW(string url, WWWForm form)
		{
			request = UnityWebRequest.Post(url, form);
			request.SendWebRequest();
		}

		public WWW(string url, byte[] postData)
		{
			request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
			request.SendWebRequest();
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			request = new UnityWebRequest(url, postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST,
				new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
			if (headers != null)
				foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
			request.SendWebRequest();
		}

		public string url { get { return request.url; } }

		public bool isDone { get { return request.isDone; } }

		public override bool keepWaiting { get { return !request.isDone; } }

		/// <summary>
		/// The value is 0 before the request is done and 1 after, whereas Unity's WWW reports a
		/// fraction while downloading.
		/// </summary>
		public float progress { get { return request.downloadProgress; } }

		public string error
		{
			get
			{
				if (!request.isDone) return null;
				if (request.isNetworkError) return request.error;
				if (request.responseCode >= 400) return request.responseCode + " " + request.reason;
				return null;
			}
		}

		public byte[] bytes { get { return isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0]; } }

		public string text { get { return isDone ? request.downloadHandler.text : ""; } }
		public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

		public Dictionary<string, string> responseHeaders
		{
			get
			{
				if (!isDone) return new Dictionary<string, string>();
				var headers = request.GetResponseHeaders() ?? new Dictionary<string, string>();
				if (!request.isNetworkError) headers["STATUS"] = "HTTP/1.1 " + request.responseCode + " " + request.reason;
				return headers;
			}
		}

		public static string EscapeURL(string s) { return WWWForm.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WWWForm.UrlDecode(s); }

		public void Dispose()
		{
			request.Dispose();
		}
	}
}
