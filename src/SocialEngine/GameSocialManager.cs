/*
 * Client for a social service. Each request method calls one endpoint under controllerUrl at the
 * address ConnectionInfoManager resolves, sends the game name and usually the playerId read in
 * Init, and reports back through callbacks. Most methods call onWait synchronously before the
 * request starts. On success they parse the response text, either JSON or a plain integer, into
 * Community, CommunityData, Message or ChatMessage objects and pass them to onFinish. Query calls
 * hand onError a string. Post calls hand it the request's error text, or for JoinCommunity and
 * CreateCommunity the UnityWebRequest itself. Seen inbox and chat messages are kept locally in
 * PlayerPrefs as JSON.
 */
namespace SocialEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Common.Managers;
    using Common.Utils;
    using Newtonsoft.Json;
    using UnityEngine;
    using UnityEngine.Networking;

    public class GameSocialManager : Manager
    {
        /// <summary>
        /// Chat entry read from JSON in UpdateChat, where c is set to how many ids in the unread
        /// list equal this entry's id, and stays 0 when none do.
        /// </summary>
        public class ChatMessage 
        {
            public int id;
            public string p;
            public string m;
            public string t;
            public int c;
        }
        
        public Sprite[] accountSprites;
        public Sprite[] emblemsSprites;

        /// <summary>
        /// Used twice per request: to resolve the base address through ConnectionInfoManager and as
        /// the prefix of every endpoint path.
        /// </summary>
        public string controllerUrl = "social";
        public PlayerData playerData;
        public CommunityData communityData;
        /// <summary>
        /// Set in Init; every request that sends playerId depends on Init having run first.
        /// </summary>
        string playerId;
        public TextAsset communityNames;
        public TextAsset playerNames;
        /// <summary>
        /// Each read deserializes a new list from PlayerPrefs, and a missing key gives an empty
        /// list, so changing the returned list stores nothing until the whole list is assigned
        /// back.
        /// </summary>
        public List<Message> seenInboxMessages {
            get {
                return JsonConvert.DeserializeObject<List<Message>>(PlayerPrefs.GetString("social.seen.inbox.messages", "[]"));

            }
            set {

                PlayerPrefs.SetString(("social.seen.inbox.messages"), JsonConvert.SerializeObject(value));
            }
        }
        /// <summary>
        /// Works like seenInboxMessages: a fresh array on each read, and only assignment writes to
        /// PlayerPrefs.
        /// </summary>
        public ChatMessage[] seenCommunityMessages {
            get {
                return JsonConvert.DeserializeObject<ChatMessage[]>(PlayerPrefs.GetString("social.seen.community.messages", "[]"));
            }
            set {
                PlayerPrefs.SetString(("social.seen.community.messages"), JsonConvert.SerializeObject(value));
            }
        }

        /// <summary>
        /// Active once the current minigame level reaches levelUnlocked, e.g. levelUnlocked 10 is
        /// active from level 10 on.
        /// </summary>
        public bool IsSocialActive() {
            return Manager.Get<ModelManager>().social.levelUnlocked <= Manager.Get<MinigameManager>().currentData.currentLevel;
        }
        /// <summary>
        /// True only in the window between the two thresholds, e.g. preUnlocked 5 and unlocked 10
        /// give true for levels 5 to 9 and false from 10.
        /// </summary>
        public bool IsSocialPreUnlocked() {
            return Manager.Get<ModelManager>().social.levelPreUnlocked <= Manager.Get<MinigameManager>().currentData.currentLevel && !IsSocialActive();
        }

        /// <summary>
        /// Splits on every comma without trimming, so spaces next to commas stay in the names and
        /// an empty asset yields one empty string.
        /// </summary>
        public string[] GetNames() {
            return Regex.Split(playerNames.text, ",");
        }

        public string[] GetCommunityNames() {
            return Regex.Split(communityNames.text, ",");
        }

        public override void Init()
        {
            // The id must be read before GetMyInfo, because that request sends it.
            playerId = PlayerId.GetId();
            this.GetMyInfo(() => { }, OnGetInitialPlayerData, (e) => { Debug.LogError(e); });
        }

        void OnGetInitialPlayerData(PlayerData playerData) {
            this.playerData = playerData;
        }

        /// <summary>
        /// Resolved again on every access, so it follows any change ConnectionInfoManager makes.
        /// </summary>
        private string url
        { 
            get
            {
                return Manager.Get<ConnectionInfoManager>().GetUrl(controllerUrl);
            }
        }

        public void ClearData()
        {
        }

        public void GetMyInfo(Action onWait, Action<PlayerData> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetPlayerData",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId},
                },
                (www) => {
                    // The response is a flat string map; a missing "n", "a" or "c" key or a
                    // non-numeric "a" throws inside this callback and onFinish is not called.
                    var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);
                    onFinish(new PlayerData{name = parsed["n"], avatar = int.Parse(parsed["a"]), community = parsed["c"]});
                },
                error => onError(error)
                , false);
        }
        
        public void SetPlayer(string playerName, int avatar, Action onWait, Action onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/SetPlayer",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId},
                    { "name", playerName},
                    { "avatarId", avatar},

                },
                null,
                www => {
                  onFinish();
                },
                error => onError(error.error));
        }

        /// <summary>
        /// On success onFinish receives the same Community object that was passed in, since the
        /// response body is not read.
        /// </summary>
        public void JoinCommunity(Community community, Action onWait, Action<Community> onFinish, Action<UnityWebRequest> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/JoinCommunity",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId},
                    { "name", community.name},

                },
                null,
                www => {
                    onFinish(community);
                },
                error => onError(error));
        }

        public void CreateCommunity(string communityName, string description, int avatar, Action onWait, Action<Community> onFinish, Action<UnityWebRequest> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/CreateCommunity",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId},
                    { "name", communityName},
                    { "description", description},
                    { "avatarId", avatar},
                    { "lang", Manager.Get<TranslationsManager>().currentLanguage},


                },
                null,
                www => {
                    // The result is built locally from the sent values with playerCount 1, not
                    // from the response, and the description is not copied into it.
                    onFinish(new Community{avatar = avatar, name = communityName, playerCount = 1});
                },
                error => 
                {
                    onError(error);
                });
        }
        
        /// <summary>
        /// Returns without a request or callback when either name is empty; playerName is only
        /// checked, not sent.
        /// </summary>
        public void UpdateChat(string playerName, string communityName, Action<ChatMessage[]> onUpdate)
        {
            if(string.IsNullOrEmpty(communityName) || string.IsNullOrEmpty(playerName)) {
                return;
            }
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetCommunityChat",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},              
                    { "communityName", communityName},

                },
                www => 
                {
                    // Expects a two-element array of string arrays: the first holds one
                    // JSON-encoded ChatMessage per string, and the second holds id strings that
                    // mark unread entries.
                    var parsed = JsonConvert.DeserializeObject<string[][]>(www.text);
                    var messages = new ChatMessage[parsed[0].Length];
                    for(int i = 0; i < messages.Length; i++) {
                        var msg = JsonConvert.DeserializeObject<ChatMessage>(parsed[0][i]);
                        // Copies only id, m, p and t, so c starts at 0 whatever the JSON held and
                        // is then raised by the unread loop below.
                        messages[i] =  new ChatMessage
                        { 
                            id = msg.id, 
                            m = msg.m, 
                            p = msg.p, 
                            t = msg.t

                        };
                    }
                    var unreadMessges = parsed[1];
                    foreach(var umsg in unreadMessges) {
                        // Each unread id must parse as an integer; an id with no matching message
                        // is skipped, and a repeated id raises c once more.
                        var msg = messages.FirstOrDefault((item) => item.id == int.Parse(umsg));
                        if(msg != null) 
                            msg.c = msg.c + 1;
                    }
                    onUpdate(messages);
                },
                error => Debug.LogError(error),
                false
                );
        }

        public void PostToChat(string communityName, string message, string tag, int avatar, Action onFinish)
        {
            // An empty community name returns without posting and without calling onFinish.
            if(string.IsNullOrEmpty(communityName)) {
                return;
            }
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/PostToCommunityChat",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId},
                    { "name", communityName},
                    { "message", message},
                    { "tag", tag},
                },
                null,
                www => {
                    onFinish();
                    // The stats report runs only after a successful post and after onFinish.
                    Singleton<SocialStatSender>.Get.OnMessegeSend(communityName, avatar, message);
                },
                error => Debug.LogError(error));
        }

        public void GetCommunities(string searchPattern, int page, Action onWait, Action<Community[], int> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetSearchCommunity",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "searchPattern", searchPattern},
                    { "page", page}
                },
                (www) => {
                    // Each result row is positional: name, avatar, player count and description,
                    // with the numeric cells parsed as integers.
                    var parsed = JsonConvert.DeserializeObject<CommunityFormat>(www.text);
                    var communities = new Community[parsed.result.Length];
                    for(int i = 0; i < parsed.result.Length; ++i) {
                        communities[i] = new Community{name = parsed.result[i][0], avatar = int.Parse(parsed.result[i][1]), playerCount = int.Parse(parsed.result[i][2]), description = parsed.result[i][3]};

                    }
                    // Passes on the page the server returned rather than the one requested.
                    onFinish(communities, parsed.page);
                },
                error => onError(error),
                false
                );
        }

        public void GetCommunity(string communityName, Action onWait, Action<CommunityData> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetCommunityInfo",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "communityName", communityName},
                    { "playerId", playerId},
                },
                (www) => {
                    var info = ParseCommunityData(www.text);
                    onFinish(info);
                },
                error => onError(error)
                , false);
        }

        /// <summary>
        /// Turns the raw community response into CommunityData, filling empty strings with
        /// fallbacks: "" for member names, "0" for leader and player names and ids, "0" for
        /// avatars, and the time captured at the start of parsing for timestamps.
        /// </summary>
        CommunityData ParseCommunityData(string text) {
            // Captured once, so every missing timestamp in one response gets the same value.
            var now = DateTime.Now;
            var deserialized = JsonConvert.DeserializeObject<CommunityDataRaw>(text);
            // Members come in groups of four strings: name, avatar, activity timestamp and id.
            // Integer division drops an incomplete tail, e.g. 10 strings give 2 members and ignore
            // the last 2.
            var players = new CommunityPlayerData[deserialized.p.Length / 4];
            // The i + 3 bound stops at the last complete group, matching the array size above.
            for(int i = 0 ; i + 3 < deserialized.p.Length; i += 4 ) {


                players[i/4] = new CommunityPlayerData {
                    name = deserialized.p[i].IsNOTNullOrEmpty() ? deserialized.p[i] : "",
                    avatar = int.Parse(deserialized.p[i + 1].IsNOTNullOrEmpty() ? deserialized.p[i + 1] : "0" ),
                    lastActivity = deserialized.p[i + 2].IsNOTNullOrEmpty() ? Misc.UnixTimeStampToDateTimeString(deserialized.p[i + 2]) : now,
                    id = deserialized.p[i + 3].IsNOTNullOrEmpty() ? deserialized.p[i + 3] : "0"
                };
            }

            // l and y are read by index 0 to 3 in the same order as a member group, so each needs
            // at least four entries, and a non-numeric a throws.
            return new CommunityData
            {
                avatar = int.Parse(deserialized.a),
                leader = new CommunityPlayerData {
                    name = deserialized.l[0].IsNOTNullOrEmpty() ? deserialized.l[0] : "0",
                    avatar = int.Parse(deserialized.l[1].IsNOTNullOrEmpty() ? deserialized.l[1] : "0" ),
                    lastActivity = deserialized.l[2].IsNOTNullOrEmpty() ? Misc.UnixTimeStampToDateTimeString(deserialized.l[2]) : now,
                    id = deserialized.l[3].IsNOTNullOrEmpty() ? deserialized.l[3] : "0"
                },
                player = new CommunityPlayerData {
                    name = deserialized.y[0].IsNOTNullOrEmpty() ? deserialized.y[0] : "0",
                    avatar = int.Parse(deserialized.y[1].IsNOTNullOrEmpty() ? deserialized.y[1] : "0" ),
                    lastActivity = deserialized.y[2].IsNOTNullOrEmpty() ? Misc.UnixTimeStampToDateTimeString(deserialized.y[2]) : now,
                    id = deserialized.y[3].IsNOTNullOrEmpty() ? deserialized.y[3] : "0"
                },
                players = players,
                activityTimestamp = deserialized.t.IsNOTNullOrEmpty() ? Misc.UnixTimeStampToDateTimeString(deserialized.t) : now,
                description = deserialized.d,
            };
        }

        public void RequestEnergy(string message, string communityName, Action onWait, Action<int> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/RequestEnergy",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                    { "name", communityName},                 
                    { "message", message},
                },
                null,
                www => {
                    // The response body is the plain integer message id, which RespondEnergy takes
                    // later as msgId.
                    var msgId = www.downloadHandler.text;
                    onFinish(int.Parse(msgId));
                },
                error => onError(error.error));
        }

        public void RespondEnergy(int msgId, string playerName, string communityName, Action onWait, Action onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/RespondToEnergy",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerName", playerName},
                    { "name", communityName},
                    { "msgId", msgId},

                },
                null,
                www => {
                    // onFinish may be null here, unlike in the other methods.
                    if(onFinish != null)
                        onFinish();
                },
                error => onError(error.error));
        }

        public void GetInbox(Action onWait, Action<List<Message>> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetPlayerInbox",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                },
                (www) => {
                    // The body deserializes directly into Message objects, so the JSON keys must
                    // match the fields id, p, m, t and c.
                    var msgs = JsonConvert.DeserializeObject<List<Message>>(www.text);
                    onFinish(msgs);
                },
                error => onError(error)
                , false);
        }

        public void RemoveFromCommunity(string communityName, Action onWait, Action onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/RemoveFromCommunity",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                    { "name", communityName },
                },
                null,
                www => {
                    onFinish();
                },
                error => onError(error.error));
        }

        /// <summary>
        /// The id is sent under the "hasz" key and handed back to onFinish on success.
        /// </summary>
        public void KickFromCommunity(string id, string communityName, Action onWait, Action<string> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/KickFromCommunity",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                    { "name", communityName },
                    { "hasz", id}
                },
                null,
                www => {
                    onFinish(id);
                },
                error => onError(error.error));
        }

        public void GetCommunitiesToJoin(string lang, Action onWait, Action<Community[]> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetCommunitiesToJoin",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "lang", lang},
                },
                (www) => {
                    // Same positional row layout as GetCommunities, but the rows form the
                    // top-level array, with no page wrapper.
                    var parsed = JsonConvert.DeserializeObject<string[][]>(www.text);
                    var communities = new Community[parsed.Length];
                    for(int i = 0; i < parsed.Length; ++i) {
                        communities[i] = new Community{name = parsed[i][0], avatar = int.Parse(parsed[i][1]), playerCount = int.Parse(parsed[i][2]), description = parsed[i][3]};
                    }
                    onFinish(communities);
                },
                error => onError(error)
                , false);
        }

        public void SetDescription(string communityName, string description, Action block, Action<string> onFinish, Action<string> onErrorChangeDescription)
        {
            block();
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/SetDescription", 
            new Dictionary<string, object> 
            {
                { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                { "desc", description },
                {"communityName", communityName}
            },
            null,
            www =>
            {
                // Reports the description that was sent, not anything read from the response.
                onFinish(description);
            }
            ,(error => onErrorChangeDescription(error.error)));
        }

        public void GetCommunitiesCount(Action onWait, Action<int> onFinish, Action<string> onError)
        {
            onWait();
            SimpleRequestMaker.MakeRequest(url, $"{controllerUrl}/GetCommunitesCount",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                },
                (www) => {
                    // The body must be a bare integer, or int.Parse throws and onFinish is not
                    // called.
                    onFinish(int.Parse(www.text));
                },
                error => onError(error)
                , false);
        }

        /// <summary>
        /// Sends the request without waiting on a result: success does nothing and failure is only
        /// logged.
        /// </summary>
        public void RemoveFromInbox(int id)
        {
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/RemoveInboxMessage",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                    { "msgId", id},
                },
                null,
                www => {
                },
                error => {Debug.LogError(error);});
        }
        
        /// <summary>
        /// Posts a message to this player's own inbox, with the author taken from a translation
        /// key; no result reaches the caller, and failure is only logged.
        /// </summary>
        public void WriteToInbox(string message)
        {
            SimpleRequestMaker.MakePost(url, $"{controllerUrl}/WriteToInbox",
                new Dictionary<string, object> {
                    { "gamename", Manager.Get<ConnectionInfoManager>().gameName},
                    { "playerId", playerId },
                    { "author", Manager.Get<TranslationsManager>().GetText("social.first.message.sender", "Harvey")},
                    { "message",  message},
                },
                null,
                www => {
                },
                error => Debug.LogError(error));
        }
    }
}
