// Stand-in for the outside hosts the game names (no run contacts them): requests for them arrive as
// /ext/<host><path> (the engine stand-in's GAME_OUTSIDE_URL rewrite). google.com answers a page whose
// Date header is this machine's clock (the game reads the time from it); onesignal.com answers the
// REST notifications API (create, list, cancel) from the notifications posted here.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class Outside
    {
        private readonly List<JObject> notifications = new List<JObject>();

        public List<JObject> GetNotifications()
        {
            return notifications.Select(n => (JObject)n.DeepClone()).ToList();
        }

        public Reply Handle(string host, string path, Request request)
        {
            if (host == "google.com" || host == "www.google.com")
            {
                var page = Reply.Text("<html><body>Search</body></html>");
                page.ContentType = "text/html; charset=utf-8";
                page.Headers["Date"] = DateTime.UtcNow.ToString("r");
                return page;
            }
            if (host == "onesignal.com" && path.StartsWith("/api/v1/notifications", StringComparison.Ordinal))
                return OneSignal(path.Substring("/api/v1/notifications".Length).Trim('/'), request);
            return Reply.Error(404, "no outside route " + host + path);
        }

        /// <summary>
        /// POST /api/v1/notifications (JSON: app_id, include_player_ids, headings, contents, send_after,
        /// data...) → {"id","recipients"}; GET /api/v1/notifications?app_id= → {"total_count",
        /// "notifications"}; DELETE /api/v1/notifications/&lt;id&gt;?app_id= → {"success":true}, 400
        /// {"errors":[...]} for a notification this app never posted.
        /// </summary>
        private Reply OneSignal(string id, Request request)
        {
            if (request.Method == "POST" && id == "")
            {
                JObject notification;
                try
                {
                    notification = JObject.Parse(request.Body);
                }
                catch (JsonException)
                {
                    return Errors("body must be a JSON object");
                }
                if (string.IsNullOrEmpty((string)notification["app_id"]))
                    return Errors("app_id not found");
                var players = notification["include_player_ids"] as JArray;
                notification["id"] = Guid.NewGuid().ToString();
                notifications.Add(notification);
                return Reply.Json(new Dictionary<string, object> { { "id", (string)notification["id"] }, { "recipients", players == null ? 0 : players.Count } });
            }

            string appId = request.Arg("app_id");
            if (string.IsNullOrEmpty(appId)) return Errors("app_id not found");
            if (request.Method == "GET" && id == "")
            {
                var mine = notifications.Where(n => (string)n["app_id"] == appId).ToList();
                return Reply.Json(new Dictionary<string, object> { { "total_count", mine.Count }, { "notifications", mine } });
            }
            if (request.Method == "DELETE" && id != "")
            {
                int removed = notifications.RemoveAll(n => (string)n["id"] == id && (string)n["app_id"] == appId);
                return removed == 0 ? Errors("Notification not found") : Reply.Json(new Dictionary<string, object> { { "success", true } });
            }
            return Reply.Error(404, "no OneSignal route");
        }

        private static Reply Errors(string message)
        {
            return Reply.Json(new Dictionary<string, object> { { "errors", new[] { message } } }, 400);
        }
    }
}
