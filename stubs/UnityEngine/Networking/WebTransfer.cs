// Stand-in helper for Unity's web transport (engine not available): one real HTTP exchange through
// HttpClient on a worker task, to the address OutsideUrl allows. Redirects are followed here, each one
// through OutsideUrl again, so no request leaves this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class WebReply
	{
		public long code;
		public string reason;
		public Dictionary<string, string> headers;
		public byte[] body;
		/// <summary>Set when no HTTP answer came (Unity's network error).</summary>
		public string networkError;
	}

	internal static class WebTransfer
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false, UseCookies = false })
		{
			Timeout = Timeout.InfiniteTimeSpan
		};

		internal static async Task<WebReply> Send(string url, string method, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
		{
			using (var cancel = new CancellationTokenSource())
			{
				if (timeoutSeconds > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
				try
				{
					for (int redirects = 0; ; redirects++)
					{
						string target = OutsideUrl.Rewrite(url);
						if (target == null) return new WebReply { networkError = OutsideUrl.UnresolvedError };
						using (var request = new HttpRequestMessage(new HttpMethod(method), target))
						{
							if (body != null) request.Content = new ByteArrayContent(body);
							foreach (var h in headers)
								if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
								{
									if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
									request.Content.Headers.Remove(h.Key);
									request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
								}
							using (var response = await client.SendAsync(request, cancel.Token))
							{
								int code = (int)response.StatusCode;
								// Redirects stop after 32, Unity's default redirectLimit, and this
								// stub offers no way to change that limit. Past it, the 3xx reply
								// itself is returned as the result.
								if (code >= 300 && code < 400 && response.Headers.Location != null && redirects < 32)
								{
									url = new Uri(new Uri(url), response.Headers.Location).ToString();
									if (code != 307 && code != 308) { method = "GET"; body = null; }
									continue;
								}
								var reply = new WebReply
								{
									code = code,
									reason = response.ReasonPhrase,
									headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
									body = await response.Content.ReadAsByteArrayAsync(cancel.Token)
								};
								foreach (var h in response.Headers.Concat(response.Content.Headers))
									reply.headers[h.Key] = string.Join(", ", h.Value);
								return reply;
							}
						}
					}
				}
				catch (OperationCanceledException) { return new WebReply { networkError = "Request timeout" }; }
				catch (HttpRequestException e)
				{
					return new WebReply { networkError = e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
						? OutsideUrl.UnresolvedError : "Cannot connect to destination host" };
				}
			}
		}
	}
}
