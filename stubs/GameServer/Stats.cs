// Stand-in for the game server's analytics and support intake: Stats/AddStats keeps every stat posted,
// per player, and Stats/GetStats reads them back; Feedback/Send keeps the support messages;
// match/DebugAppsFlyerRegistration keeps which players registered.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class Stats
    {
        private readonly Dictionary<string, List<JObject>> stats = new Dictionary<string, List<JObject>>();
        private readonly List<Dictionary<string, string>> feedback = new List<Dictionary<string, string>>();
        private readonly HashSet<string> appsFlyerPlayers = new HashSet<string>();

        public List<JObject> Get(string playerId)
        {
            List<JObject> list;
            return stats.TryGetValue(playerId, out list) ? list.Select(s => (JObject)s.DeepClone()).ToList() : new List<JObject>();
        }

        public List<Dictionary<string, string>> GetFeedback()
        {
            return feedback.Select(f => new Dictionary<string, string>(f)).ToList();
        }

        /// <summary>
        /// POST Stats/AddStats?gamename&amp;playerId&amp;platform, body a JSON array of stats (objects, each
        /// with a serversideId) → "ok", 400 when the body is not that.
        /// GET Stats/GetStats?playerId= → the JSON array of that player's stats as posted, oldest first.
        /// </summary>
        public Reply Handle(string action, Request request)
        {
            switch (action)
            {
                case "addstats":
                    var missing = Reply.Missing(request, "gamename", "playerId", "platform");
                    if (missing != null) return missing;
                    JArray posted;
                    try
                    {
                        posted = JArray.Parse(request.Body);
                    }
                    catch (JsonException)
                    {
                        return Reply.Error(400, "body must be a JSON array");
                    }
                    if (posted.Any(s => s.Type != JTokenType.Object || s["serversideId"] == null || s["serversideId"].Type != JTokenType.String))
                        return Reply.Error(400, "each stat must be an object with a serversideId");
                    List<JObject> list;
                    if (!stats.TryGetValue(request.Arg("playerId"), out list))
                        stats[request.Arg("playerId")] = list = new List<JObject>();
                    list.AddRange(posted.Cast<JObject>());
                    return Reply.Text("ok");
                case "getstats":
                    missing = Reply.Missing(request, "playerId");
                    return missing ?? Reply.Json(Get(request.Arg("playerId")));
            }
            return Reply.Error(404, "no stats action " + action);
        }

        /// <summary>
        /// POST (form) Feedback/Send: platform, gamename, playerId, content, [mail] → "ok".
        /// </summary>
        public Reply Feedback(Request request)
        {
            var missing = Reply.Missing(request, "gamename", "playerId", "content");
            if (missing != null) return missing;
            var entry = new Dictionary<string, string>();
            foreach (var name in new[] { "platform", "gamename", "playerId", "content", "mail" })
                if (request.Arg(name) != null)
                    entry[name] = request.Arg(name);
            feedback.Add(entry);
            return Reply.Text("ok");
        }

        /// <summary>
        /// GET match/DebugAppsFlyerRegistration?playerId= → "ok".
        /// </summary>
        public Reply AppsFlyer(Request request)
        {
            var missing = Reply.Missing(request, "playerId");
            if (missing != null) return missing;
            appsFlyerPlayers.Add(request.Arg("playerId"));
            return Reply.Text("ok");
        }
    }
}
