// Stand-in for the game server's social service (social/<Action>): players, communities with a
// leader and members, community chat with energy (life) requests and answers, and a per-player inbox.
// Other players see a player only by a member id ("hasz") that the server gives each player.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
    internal class Social
    {
        private const int PageSize = 10;

        private class Player
        {
            public string id;
            public string memberId = Guid.NewGuid().ToString("N");
            public string name;
            public string avatar;
            public string community = "";
            public long lastActive;
        }

        private class Community
        {
            public string name;
            public string emblem;
            public string description;
            public string lang;
            public string leader;
            public List<string> members = new List<string>();
            public List<ChatLine> chat = new List<ChatLine>();
            public List<int> answeredRequests = new List<int>();
        }

        private class ChatLine
        {
            public int id;
            public string p;
            public string m;
            public string t;
        }

        private class InboxMessage
        {
            public int id;
            public string p;
            public string m;
            public string t;
            public int c;
        }

        private readonly Settings settings;
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Community> communities = new Dictionary<string, Community>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<InboxMessage>> inboxes = new Dictionary<string, List<InboxMessage>>();
        private int nextMessageId = 1;

        public Social(Settings settings)
        {
            this.settings = settings;
        }

        private static long Now
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        public Reply Handle(string action, Request request)
        {
            var missing = Reply.Missing(request, "gamename");
            if (missing != null) return missing;

            Player caller = null;
            string playerId = request.Arg("playerId");
            if (!string.IsNullOrEmpty(playerId) && players.TryGetValue(playerId, out caller))
                caller.lastActive = Now;

            switch (action)
            {
                case "GetPlayerData":
                    if (caller == null) return Reply.Error(404, "unknown player");
                    return Reply.Json(new Dictionary<string, string> { { "n", caller.name }, { "a", caller.avatar }, { "c", caller.community } });
                case "SetPlayer":
                    return SetPlayer(request, caller);
                case "JoinCommunity":
                    return Join(request, caller);
                case "CreateCommunity":
                    return Create(request, caller);
                case "GetCommunityChat":
                    return Chat(request);
                case "PostToCommunityChat":
                    return Post(request, caller, request.Arg("tag") ?? "") ?? Reply.Text("ok");
                case "RequestEnergy":
                    return Post(request, caller, "eReq") ?? Reply.Text((nextMessageId - 1).ToString());
                case "RespondToEnergy":
                    return Respond(request);
                case "GetSearchCommunity":
                    return Search(request);
                case "GetCommunityInfo":
                    return Info(request, caller);
                case "GetPlayerInbox":
                    missing = Reply.Missing(request, "playerId");
                    return missing ?? Reply.Json(Inbox(playerId));
                case "RemoveInboxMessage":
                    return RemoveInbox(request);
                case "WriteToInbox":
                    missing = Reply.Missing(request, "playerId", "author");
                    if (missing != null) return missing;
                    Inbox(playerId).Add(new InboxMessage { id = nextMessageId++, p = request.Arg("author"), m = request.Arg("message") ?? "", t = "" });
                    return Reply.Text("ok");
                case "RemoveFromCommunity":
                    if (caller == null || caller.community != request.Arg("name") || caller.community == "")
                        return Reply.Error(404, "not a member of that community");
                    Leave(caller);
                    return Reply.Text("ok");
                case "KickFromCommunity":
                    return Kick(request, caller);
                case "GetCommunitiesToJoin":
                    return Suggest(request);
                case "SetDescription":
                    Community described;
                    if (!communities.TryGetValue(request.Arg("communityName") ?? "", out described)) return Reply.Error(404, "unknown community");
                    described.description = request.Arg("desc") ?? "";
                    return Reply.Text("ok");
                case "GetCommunitesCount":
                    return Reply.Text(communities.Count.ToString());
            }
            return Reply.Error(404, "no social action " + action);
        }

        private Reply SetPlayer(Request request, Player caller)
        {
            var missing = Reply.Missing(request, "playerId", "name", "avatarId");
            if (missing != null) return missing;
            int avatar;
            if (!int.TryParse(request.Arg("avatarId"), out avatar)) return Reply.Error(400, "avatarId must be an integer");
            if (caller == null)
            {
                caller = new Player { id = request.Arg("playerId"), lastActive = Now };
                players[caller.id] = caller;
            }
            caller.name = request.Arg("name");
            caller.avatar = avatar.ToString();
            return Reply.Text("ok");
        }

        private Reply Join(Request request, Player caller)
        {
            if (caller == null) return Reply.Error(404, "unknown player");
            Community community;
            if (!communities.TryGetValue(request.Arg("name") ?? "", out community)) return Reply.Error(404, "unknown community");
            if (community.members.Contains(caller.id)) return Reply.Text("ok");
            int max;
            if (!int.TryParse(settings.Get("social.community.max.members"), out max)) max = 30;
            if (community.members.Count >= max) return Reply.Error(428, "community full");
            Leave(caller);
            community.members.Add(caller.id);
            caller.community = community.name;
            return Reply.Text("ok");
        }

        private Reply Create(Request request, Player caller)
        {
            if (caller == null) return Reply.Error(404, "unknown player");
            var missing = Reply.Missing(request, "name", "avatarId");
            if (missing != null) return missing;
            int emblem;
            if (!int.TryParse(request.Arg("avatarId"), out emblem)) return Reply.Error(400, "avatarId must be an integer");
            if (communities.ContainsKey(request.Arg("name"))) return Reply.Error(406, "community exists");
            Leave(caller);
            var community = new Community
            {
                name = request.Arg("name"),
                emblem = emblem.ToString(),
                description = request.Arg("description") ?? "",
                lang = request.Arg("lang") ?? "",
                leader = caller.id
            };
            community.members.Add(caller.id);
            communities[community.name] = community;
            caller.community = community.name;
            return Reply.Text("ok");
        }

        /// <summary>
        /// Takes the player out of their community; a leader who leaves hands over to the longest
        /// member, and an empty community is gone.
        /// </summary>
        private void Leave(Player player)
        {
            Community community;
            if (player.community != "" && communities.TryGetValue(player.community, out community))
            {
                community.members.Remove(player.id);
                if (community.members.Count == 0)
                    communities.Remove(community.name);
                else if (community.leader == player.id)
                    community.leader = community.members[0];
            }
            player.community = "";
        }

        private Reply Chat(Request request)
        {
            Community community;
            if (!communities.TryGetValue(request.Arg("communityName") ?? "", out community)) return Reply.Error(404, "unknown community");
            var lines = community.chat.AsEnumerable().Reverse().Select(line => JsonConvert.SerializeObject(line)).ToArray();
            var answered = community.answeredRequests.Select(id => id.ToString()).ToArray();
            return Reply.Json(new[] { lines, answered });
        }

        /// <summary>
        /// Adds a chat line from the caller to a community they belong to; null when added (the line
        /// then has the last message id), else the refusal.
        /// </summary>
        private Reply Post(Request request, Player caller, string tag)
        {
            Community community;
            if (!communities.TryGetValue(request.Arg("name") ?? "", out community)) return Reply.Error(404, "unknown community");
            if (caller == null || !community.members.Contains(caller.id)) return Reply.Error(403, "not a member");
            community.chat.Add(new ChatLine { id = nextMessageId++, p = caller.memberId, m = request.Arg("message") ?? "", t = tag });
            return null;
        }

        /// <summary>
        /// A life given for an energy request: counted on the request, and an inbox message from the
        /// giver (by name) for the player who asked.
        /// </summary>
        private Reply Respond(Request request)
        {
            var missing = Reply.Missing(request, "playerName", "name", "msgId");
            if (missing != null) return missing;
            Community community;
            if (!communities.TryGetValue(request.Arg("name"), out community)) return Reply.Error(404, "unknown community");
            int msgId;
            int.TryParse(request.Arg("msgId"), out msgId);
            var asked = community.chat.FirstOrDefault(line => line.id == msgId && line.t == "eReq");
            if (asked == null) return Reply.Error(404, "no energy request " + request.Arg("msgId"));
            var requester = players.Values.FirstOrDefault(p => p.memberId == asked.p);
            if (requester == null) return Reply.Error(404, "the requester is gone");
            community.answeredRequests.Add(msgId);
            Inbox(requester.id).Add(new InboxMessage { id = nextMessageId++, p = request.Arg("playerName"), m = "", t = "life", c = 1 });
            return Reply.Text("ok");
        }

        private Reply Search(Request request)
        {
            int page;
            int.TryParse(request.Arg("page"), out page);
            string pattern = request.Arg("searchPattern") ?? "";
            var found = communities.Values
                .Where(c => c.name.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(c => c.name, StringComparer.OrdinalIgnoreCase)
                .ToList();
            var rows = found.Skip(page * PageSize).Take(PageSize).Select(Row).ToArray();
            int next = (page + 1) * PageSize < found.Count ? page + 1 : 0;
            return Reply.Json(new Dictionary<string, object> { { "page", next }, { "result", rows } });
        }

        /// <summary>
        /// Up to 10 communities with room, those in the asked language first, the fullest first.
        /// </summary>
        private Reply Suggest(Request request)
        {
            int max;
            if (!int.TryParse(settings.Get("social.community.max.members"), out max)) max = 30;
            string lang = request.Arg("lang") ?? "";
            var rows = communities.Values
                .Where(c => c.members.Count < max)
                .OrderBy(c => c.lang == lang ? 0 : 1)
                .ThenByDescending(c => c.members.Count)
                .Take(10)
                .Select(Row)
                .ToArray();
            return Reply.Json(rows);
        }

        private static string[] Row(Community community)
        {
            return new[] { community.name, community.emblem, community.members.Count.ToString(), community.description };
        }

        private Reply Info(Request request, Player caller)
        {
            Community community;
            if (!communities.TryGetValue(request.Arg("communityName") ?? "", out community)) return Reply.Error(404, "unknown community");
            var others = community.members
                .Where(id => id != community.leader && (caller == null || id != caller.id))
                .SelectMany(id => Card(players[id]))
                .ToArray();
            return Reply.Json(new Dictionary<string, object>
            {
                { "a", community.emblem },
                { "l", Card(players[community.leader]) },
                { "y", caller != null ? Card(caller) : new[] { "", "0", "", "" } },
                { "p", others },
                { "t", Now.ToString() },
                { "d", community.description }
            });
        }

        private static string[] Card(Player player)
        {
            return new[] { player.name, player.avatar, player.lastActive.ToString(), player.memberId };
        }

        private Reply Kick(Request request, Player caller)
        {
            var missing = Reply.Missing(request, "name", "hasz");
            if (missing != null) return missing;
            Community community;
            if (!communities.TryGetValue(request.Arg("name"), out community)) return Reply.Error(404, "unknown community");
            if (caller == null || community.leader != caller.id) return Reply.Error(403, "only the leader may kick");
            var kicked = players.Values.FirstOrDefault(p => p.memberId == request.Arg("hasz") && community.members.Contains(p.id));
            if (kicked == null) return Reply.Error(404, "not a member");
            Leave(kicked);
            return Reply.Text("ok");
        }

        private Reply RemoveInbox(Request request)
        {
            var missing = Reply.Missing(request, "playerId", "msgId");
            if (missing != null) return missing;
            int msgId;
            int.TryParse(request.Arg("msgId"), out msgId);
            if (Inbox(request.Arg("playerId")).RemoveAll(m => m.id == msgId) == 0) return Reply.Error(404, "no such message");
            return Reply.Text("ok");
        }

        private List<InboxMessage> Inbox(string playerId)
        {
            List<InboxMessage> inbox;
            if (!inboxes.TryGetValue(playerId, out inbox))
                inboxes[playerId] = inbox = new List<InboxMessage>();
            return inbox;
        }
    }
}
