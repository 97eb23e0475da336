// Stand-in helper for Unity's networking (no outside contact allowed): keeps every request on this
// machine. A loopback URL is used as is; any other host is sent to the server stand-in named by the
// GAME_OUTSIDE_URL setting as {GAME_OUTSIDE_URL}/ext/{host}{path and query}; with no setting the
// request must fail (null).
using System;

namespace UnityEngine.Networking
{
	internal static class OutsideUrl
	{
		internal const string UnresolvedError = "Cannot resolve destination host";

		/// <summary>The URL to contact, or null when the original host may not be contacted.</summary>
		internal static string Rewrite(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
				return null;
			if (uri.IsLoopback)
				return url;
			string outside = Environment.GetEnvironmentVariable("GAME_OUTSIDE_URL");
			if (string.IsNullOrEmpty(outside))
				return null;
			return outside.TrimEnd('/') + "/ext/" + uri.Host + uri.PathAndQuery;
		}
	}
}
