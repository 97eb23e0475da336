using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Common.Managers
{
    /// <summary>
    /// Requests to the game's servers: the address is url + "/" + path (url alone when path is
    /// empty), and args go as the query string. Requests run as coroutines on CorutineProvider.
    /// </summary>
    public static class SimpleRequestMaker
    {
        /// <summary>
        /// GET. ok gets the finished WWW; err gets its error text. Either may be null. noCache asks
        /// caches between here and the server for a fresh answer.
        /// </summary>
        public static void MakeRequest(string url, string path, Dictionary<string, object> args, Action<WWW> ok, Action<string> err, bool noCache = false)
        {
            CorutineProvider.instance.StartCoroutine(Get(BuildUrl(url, path, args), ok, err, noCache));
        }

        /// <summary>
        /// POST with body (UTF-8 text, none when null) as JSON. ok runs on any answer below 400
        /// (so a 205 reaches it); err runs on a network error or an HTTP error.
        /// </summary>
        public static void MakePost(string url, string path, Dictionary<string, object> args, string body, Action<UnityWebRequest> ok, Action<UnityWebRequest> err)
        {
            CorutineProvider.instance.StartCoroutine(Post(BuildUrl(url, path, args), body, ok, err));
        }

        internal static string BuildUrl(string url, string path, Dictionary<string, object> args)
        {
            var builder = new StringBuilder(url);
            if (!string.IsNullOrEmpty(path))
            {
                builder.Append('/').Append(path);
            }

            if (args != null && args.Count > 0)
            {
                char separator = url.Contains("?") || (path != null && path.Contains("?")) ? '&' : '?';
                foreach (var pair in args)
                {
                    builder.Append(separator).Append(WWW.EscapeURL(pair.Key)).Append('=')
                        .Append(WWW.EscapeURL(Convert.ToString(pair.Value, CultureInfo.InvariantCulture) ?? ""));
                    separator = '&';
                }
            }
            return builder.ToString();
        }

        private static IEnumerator Get(string fullUrl, Action<WWW> ok, Action<string> err, bool noCache)
        {
            var headers = new Dictionary<string, string>();
            if (noCache)
            {
                headers["Cache-Control"] = "no-cache";
            }
            var www = new WWW(fullUrl, null, headers);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                if (ok != null) ok(www);
            }
            else
            {
                if (err != null) err(www.error);
            }
        }

        private static IEnumerator Post(string fullUrl, string body, Action<UnityWebRequest> ok, Action<UnityWebRequest> err)
        {
            var request = new UnityWebRequest(fullUrl, UnityWebRequest.kHttpVerbPOST);
            request.downloadHandler = new DownloadHandlerBuffer();
            if (body != null)
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
                request.SetRequestHeader("Content-Type", "application/json");
            }
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                if (err != null) err(request);
            }
            else
            {
                if (ok != null) ok(request);
            }
        }
    }
}
