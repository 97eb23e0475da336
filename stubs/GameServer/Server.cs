// Stand-in for the game's server (a game's server is not rebuilt): one HTTP listener on 127.0.0.1 that
// routes each request to its concern (settings, player data, social, IAP, files, stats, outside hosts).
// State lives in memory; every answer is computed from the requests received and the data files in
// GameServerData/ beside the server assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        internal static string DataFolder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "GameServerData"); }
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly List<string> requests = new List<string>();

        private readonly Settings settings;
        private readonly PlayerDataStore playerData = new PlayerDataStore();
        private readonly Social social;
        private readonly Iap iap = new Iap();
        private readonly Files files;
        private readonly Stats stats = new Stats();
        private readonly Outside outside = new Outside();

        public string BaseUrl { get; private set; }

        private Server(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            settings = new Settings();
            social = new Social(settings);
            files = new Files(this);
            listener.Prefixes.Add(BaseUrl + "/");
        }

        /// <summary>
        /// Starts listening on 127.0.0.1:port; port 0 takes a free port.
        /// </summary>
        public static Server Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                var server = new Server(port != 0 ? port : FreePort());
                try
                {
                    server.listener.Start();
                }
                catch (HttpListenerException)
                {
                    // Another process took the free port between the probe and the start.
                    if (port != 0 || attempt >= 5) throw;
                    continue;
                }
                new Thread(server.Listen) { IsBackground = true, Name = "GameServer" }.Start();
                return server;
            }
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// Every request received, as "METHOD /path?query", oldest first.
        /// </summary>
        public List<string> Requests
        {
            get { lock (gate) return new List<string>(requests); }
        }

        /// <summary>
        /// The stats posted for a player (each as posted), oldest first.
        /// </summary>
        public List<JObject> GetStats(string playerId)
        {
            lock (gate) return stats.Get(playerId);
        }

        /// <summary>
        /// The notifications posted to onesignal.com and not cancelled (each as posted, with its id), oldest first.
        /// </summary>
        public List<JObject> GetNotifications()
        {
            lock (gate) return outside.GetNotifications();
        }

        /// <summary>
        /// The feedback messages received, each as its form fields.
        /// </summary>
        public List<Dictionary<string, string>> GetFeedback()
        {
            lock (gate) return stats.GetFeedback();
        }

        /// <summary>
        /// A copy of the player's saved data, or null when none is kept.
        /// </summary>
        public PlayerRecord GetPlayerData(string playerId)
        {
            lock (gate) return playerData.Get(playerId);
        }

        /// <summary>
        /// A change made on the server side (as support would): the fields set in changes are kept,
        /// and the player's next save is answered 205 with the server's copy instead of being stored.
        /// </summary>
        public void PushPlayerData(string playerId, PlayerRecord changes)
        {
            lock (gate) playerData.Push(playerId, changes);
        }

        /// <summary>
        /// The payments registered by a player, with their claim state.
        /// </summary>
        public List<Payment> GetPayments(string playerId)
        {
            lock (gate) return iap.Get(playerId);
        }

        public void SetVersion(string platform, string version)
        {
            lock (gate) settings.SetVersion(platform, version);
        }

        /// <summary>
        /// Sets one remote setting; a value that is not a string is served as its JSON.
        /// </summary>
        public void SetSetting(string key, object value)
        {
            lock (gate) settings.SetSetting(key, value == null ? JValue.CreateNull() : JToken.FromObject(value));
        }

        internal string FileUrl(string path)
        {
            return BaseUrl + "/files/" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                var request = Request.Read(context.Request);
                lock (gate)
                {
                    requests.Add(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                    reply = Route(request);
                }
            }
            catch (Exception e)
            {
                reply = Reply.Error(500, e.GetType().Name + ": " + e.Message);
            }

            try
            {
                var response = context.Response;
                response.StatusCode = reply.Status;
                response.ContentType = reply.ContentType;
                foreach (var header in reply.Headers)
                    response.Headers[header.Key] = header.Value;
                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Route(Request request)
        {
            string[] s = request.Segments;
            if (s.Length == 0) return Reply.Error(404, "no route");
            string area = s[0].ToLowerInvariant();
            string action = s.Length > 1 ? s[1].ToLowerInvariant() : "";

            switch (area)
            {
                case "match":
                    if (action == "getcurrentversion") return settings.Version(request);
                    if (action == "debugappsflyerregistration") return stats.AppsFlyer(request);
                    return playerData.Handle(action, request);
                case "settings":
                    return settings.Handle(action, request);
                case "social":
                    return social.Handle(s.Length > 1 ? s[1] : "", request);
                case "game":
                    return iap.Handle(action, request);
                case "downloadfile":
                    if (action == "path") return files.Address(request);
                    break;
                case "files":
                    return files.Get(string.Join("/", s.Skip(1)));
                case "stats":
                    return stats.Handle(action, request);
                case "feedback":
                    if (action == "send") return stats.Feedback(request);
                    break;
                case "ext":
                    if (s.Length > 1) return outside.Handle(s[1].ToLowerInvariant(), "/" + string.Join("/", s.Skip(2)), request);
                    break;
                case "admin":
                    return Admin(action, request);
            }
            return Reply.Error(404, "no route " + string.Join("/", s));
        }

        /// <summary>
        /// Server-side changes for a run started alone (the same as the methods above):
        /// admin/version?platform=&amp;value=, admin/setting?key= (body: the JSON value),
        /// admin/playerdata?playerId= (body: the PlayerData fields to change); admin/feedback → the
        /// support messages kept.
        /// </summary>
        private Reply Admin(string action, Request request)
        {
            switch (action)
            {
                case "version":
                    if (string.IsNullOrEmpty(request.Arg("platform")) || string.IsNullOrEmpty(request.Arg("value")))
                        return Reply.Error(400, "platform and value needed");
                    settings.SetVersion(request.Arg("platform"), request.Arg("value"));
                    return Reply.Text("ok");
                case "setting":
                    if (string.IsNullOrEmpty(request.Arg("key"))) return Reply.Error(400, "key needed");
                    settings.SetSetting(request.Arg("key"), JToken.Parse(request.Body));
                    return Reply.Text("ok");
                case "playerdata":
                    if (string.IsNullOrEmpty(request.Arg("playerId"))) return Reply.Error(400, "playerId needed");
                    playerData.Push(request.Arg("playerId"), JsonConvert.DeserializeObject<PlayerRecord>(request.Body));
                    return Reply.Text("ok");
                case "feedback":
                    return Reply.Json(stats.GetFeedback());
            }
            return Reply.Error(404, "no admin action " + action);
        }
    }

    /// <summary>
    /// One request: its path segments and its arguments (query string and url-encoded form together).
    /// </summary>
    internal class Request
    {
        public string Method;
        public string[] Segments;
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public string Body = "";

        public string Arg(string name)
        {
            string value;
            return Args.TryGetValue(name, out value) ? value : null;
        }

        public static Request Read(HttpListenerRequest http)
        {
            var request = new Request { Method = http.HttpMethod };
            request.Segments = http.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            AddPairs(request.Args, http.Url.Query.TrimStart('?'));
            if (http.HasEntityBody)
            {
                using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
                    request.Body = reader.ReadToEnd();
                if (http.ContentType != null && http.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                    AddPairs(request.Args, request.Body);
            }
            return request;
        }

        private static void AddPairs(Dictionary<string, string> args, string text)
        {
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                args[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }
    }

    internal class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Reply Text(string text, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Reply Json(object value, int status = 200)
        {
            return new Reply { Status = status, ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
        }

        public static Reply Error(int status, string message)
        {
            return Text(message, status);
        }

        /// <summary>
        /// 400 naming the first argument that is missing or empty, or null when all are given.
        /// </summary>
        public static Reply Missing(Request request, params string[] names)
        {
            foreach (var name in names)
                if (string.IsNullOrEmpty(request.Arg(name)))
                    return Error(400, name + " missing");
            return null;
        }
    }
}
