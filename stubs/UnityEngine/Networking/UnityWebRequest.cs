// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (engine not available): a real HTTP request
// (HttpClient on a worker task, see WebTransfer) whose result is applied on the main thread in the next
// frame of the player loop (FrameQueue waits for it). Requests reach the server one after another, in the
// order they were sent, as over one connection. Outside hosts go to the server stand-in (OutsideUrl).
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";
		public const string kHttpVerbDELETE = "DELETE";

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		/// <summary>Seconds; 0 waits without limit.</summary>
		public int timeout { get; set; }
		/// <summary>
		/// chunkedTransfer and useHttpContinue are only stored and are never read when the request
		/// is sent, whereas Unity applies them to its transfer.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;

		/// <summary>The request sent last: the next one is sent when it is over.</summary>
		static Task<WebReply> lastSent = Task.FromResult<WebReply>(null);

		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		/// <summary>
		/// Unity reports a fraction between 0 and 1 while the body downloads. Here the value is 0
		/// until the result is applied in a later frame and then jumps to 1.
		/// </summary>
		public float downloadProgress { get { return isDone ? 1f : 0f; } }

		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> responseHeaders;
		UnityWebRequestAsyncOperation operation;
		internal string reason;

		public UnityWebRequest() : this(null, kHttpVerbGET) { }
		public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
		public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbDELETE);
		}

		/// <summary>As Unity does, the string is URL-encoded and sent as a form body.</summary>
		public static UnityWebRequest Post(string uri, string postData)
		{
			var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (!string.IsNullOrEmpty(postData))
				request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWForm.UrlEncode(postData)))
					{ contentType = "application/x-www-form-urlencoded" };
			return request;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (formData != null)
			{
				byte[] data = formData.data;
				if (data.Length > 0) request.uploadHandler = new UploadHandlerRaw(data);
				foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
			}
			return request;
		}

		public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
		{
			var form = new WWWForm();
			if (formFields != null)
				foreach (var field in formFields) form.AddField(field.Key, field.Value);
			return Post(uri, form);
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return Put(uri, Encoding.UTF8.GetBytes(bodyData));
		}

		public static string EscapeURL(string s) { return WWWForm.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WWWForm.UrlDecode(s); }

		public void SetRequestHeader(string name, string value)
		{
			requestHeaders[name] = value;
		}

		public string GetResponseHeader(string name)
		{
			string value;
			return responseHeaders != null && responseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders, StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>Starts the request; the operation is done in a later frame (at once when the host may not be contacted).</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
			operation = new UnityWebRequestAsyncOperation(this);
			if (OutsideUrl.Rewrite(url) == null)
			{
				Apply(new WebReply { networkError = OutsideUrl.UnresolvedError });
				return operation;
			}
			var headers = new Dictionary<string, string>(requestHeaders, StringComparer.OrdinalIgnoreCase);
			byte[] body = uploadHandler == null ? null : uploadHandler.data;
			if (body != null && !headers.ContainsKey("Content-Type"))
				headers["Content-Type"] = uploadHandler.contentType ?? "application/octet-stream";
			Task<WebReply> task = lastSent = lastSent.ContinueWith(sent => WebTransfer.Send(url, method, body, headers, timeout)).Unwrap();
			FrameQueue.Add(() =>
			{
				if (!task.IsCompleted) return false;
				Apply(task.IsFaulted ? new WebReply { networkError = task.Exception.GetBaseException().Message } : task.Result);
				return true;
			}, task);
			return operation;
		}

		[Obsolete("Use SendWebRequest")]
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		void Apply(WebReply reply)
		{
			if (reply.networkError != null)
			{
				isNetworkError = true;
				error = reply.networkError;
			}
			else
			{
				responseCode = reply.code;
				reason = reply.reason;
				responseHeaders = reply.headers;
				isHttpError = reply.code >= 400;
				if (isHttpError) error = "HTTP/1.1 " + reply.code + " " + reply.reason;
				if (downloadHandler != null) downloadHandler.Receive(reply.body);
			}
			isDone = true;
			operation.Finish();
		}

		/// <summary>
		/// The body is empty here, whereas Unity's Dispose releases the request's native resources
		/// and its handlers. Calling it has no effect on a request still in flight.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
