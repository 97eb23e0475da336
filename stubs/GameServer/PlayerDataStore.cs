// Stand-in for the game server's cloud save (match/...): one record per player id, set by the game's
// save requests and read back whole by getfullplayerdata. A change made on the server side
// (PushPlayerData) wins: the player's next save is not stored but answered 205 with the server's copy,
// which the game then applies over its local data.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// A player's saved data, in the shape of the game's PlayerDataManager.PlayerData (all strings;
    /// null when never saved).
    /// </summary>
    public class PlayerRecord
    {
        public string sc;
        public string hc;
        public string boosters;
        public string levels;
        public string minigame_progress;
        public string tutorial;
        public string events;

        public PlayerRecord Copy()
        {
            return (PlayerRecord)MemberwiseClone();
        }
    }

    internal class PlayerDataStore
    {
        private readonly Dictionary<string, PlayerRecord> records = new Dictionary<string, PlayerRecord>();
        private readonly HashSet<string> serverCopyWins = new HashSet<string>();

        public PlayerRecord Get(string playerId)
        {
            PlayerRecord record;
            return records.TryGetValue(playerId, out record) ? record.Copy() : null;
        }

        public void Push(string playerId, PlayerRecord changes)
        {
            var record = Record(playerId);
            if (changes.sc != null) record.sc = changes.sc;
            if (changes.hc != null) record.hc = changes.hc;
            if (changes.boosters != null) record.boosters = changes.boosters;
            if (changes.levels != null) record.levels = changes.levels;
            if (changes.minigame_progress != null) record.minigame_progress = changes.minigame_progress;
            if (changes.tutorial != null) record.tutorial = changes.tutorial;
            if (changes.events != null) record.events = changes.events;
            serverCopyWins.Add(playerId);
        }

        /// <summary>
        /// GET match/getfullplayerdata → the record (fields null for a player never saved);
        /// GET match/ClearPlayer → forgets the player;
        /// GET match/setfullcurrency?hc&amp;sc, setcurrency?value&amp;type=hc|sc, setminigameprogress?value,
        /// settutorialfinished?value, setevents?value; POST match/setLevelsPost, setBoostersPost (JSON body)
        /// → 200 "ok" once stored, 205 + the record when the server's copy must replace the player's,
        /// 400 for a value that is not of the field's kind.
        /// </summary>
        public Reply Handle(string action, Request request)
        {
            var missing = Reply.Missing(request, "gamename", "playerId");
            if (missing != null) return missing;
            string id = request.Arg("playerId");
            string value = request.Arg("value");
            int number;
            bool flag;

            switch (action)
            {
                case "getfullplayerdata":
                    serverCopyWins.Remove(id);
                    return Reply.Json(Get(id) ?? new PlayerRecord());
                case "clearplayer":
                    records.Remove(id);
                    serverCopyWins.Remove(id);
                    return Reply.Text("ok");
                case "setfullcurrency":
                    int hc, sc;
                    if (!int.TryParse(request.Arg("hc"), out hc) || !int.TryParse(request.Arg("sc"), out sc))
                        return Reply.Error(400, "hc and sc must be integers");
                    return Save(id, r => { r.hc = hc.ToString(); r.sc = sc.ToString(); });
                case "setcurrency":
                    if (!int.TryParse(value, out number)) return Reply.Error(400, "value must be an integer");
                    if (request.Arg("type") == "hc") return Save(id, r => r.hc = number.ToString());
                    if (request.Arg("type") == "sc") return Save(id, r => r.sc = number.ToString());
                    return Reply.Error(400, "type must be hc or sc");
                case "setminigameprogress":
                    if (!int.TryParse(value, out number)) return Reply.Error(400, "value must be an integer");
                    return Save(id, r => r.minigame_progress = number.ToString());
                case "settutorialfinished":
                    if (!bool.TryParse(value, out flag)) return Reply.Error(400, "value must be true or false");
                    return Save(id, r => r.tutorial = flag ? "true" : "false");
                case "setevents":
                    if (!IsJson(value, JTokenType.Array)) return Reply.Error(400, "value must be a JSON array");
                    return Save(id, r => r.events = value);
                case "setlevelspost":
                    if (!IsJson(request.Body, JTokenType.Object)) return Reply.Error(400, "body must be a JSON object");
                    return Save(id, r => r.levels = JsonNullToNull(request.Body));
                case "setboosterspost":
                    if (!IsJson(request.Body, JTokenType.Object)) return Reply.Error(400, "body must be a JSON object");
                    return Save(id, r => r.boosters = JsonNullToNull(request.Body));
            }
            return Reply.Error(404, "no player data action " + action);
        }

        private Reply Save(string playerId, System.Action<PlayerRecord> apply)
        {
            if (serverCopyWins.Remove(playerId))
                return Reply.Json(records[playerId], 205);
            apply(Record(playerId));
            return Reply.Text("ok");
        }

        private PlayerRecord Record(string playerId)
        {
            PlayerRecord record;
            if (!records.TryGetValue(playerId, out record))
                records[playerId] = record = new PlayerRecord();
            return record;
        }

        /// <summary>
        /// True for JSON of the given kind or JSON null (the game sends "null" for data it never loaded).
        /// </summary>
        private static bool IsJson(string text, JTokenType kind)
        {
            if (string.IsNullOrEmpty(text)) return false;
            try
            {
                var token = JToken.Parse(text);
                return token.Type == kind || token.Type == JTokenType.Null;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static string JsonNullToNull(string text)
        {
            return JToken.Parse(text).Type == JTokenType.Null ? null : text;
        }
    }
}
