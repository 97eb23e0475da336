// Stand-in for the game server's settings service: the remote model (settings/GetModel), the texts
// (settings/GetTranslations) and the current app version per platform (Match/GetCurrentVersion), read
// from GameServerData/settings.json, translations/<Language>.json and versions.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    internal class Settings
    {
        private readonly JObject model;
        private readonly Dictionary<string, string> versions;
        private readonly Dictionary<string, JObject> translations = new Dictionary<string, JObject>();

        public Settings()
        {
            model = JObject.Parse(File.ReadAllText(Path.Combine(Server.DataFolder, "settings.json")));
            versions = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(Server.DataFolder, "versions.json")));
        }

        /// <summary>
        /// A setting as the game reads it (a string as is, anything else as its JSON), or null.
        /// </summary>
        public string Get(string key)
        {
            JToken value = model[key];
            if (value == null || value.Type == JTokenType.Null) return null;
            return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
        }

        public void SetSetting(string key, JToken value)
        {
            model[key] = value;
        }

        public void SetVersion(string platform, string version)
        {
            versions[platform] = version;
        }

        /// <summary>
        /// GET Match/GetCurrentVersion?platform= → the version as a JSON string; 404 for an unknown platform.
        /// </summary>
        public Reply Version(Request request)
        {
            var missing = Reply.Missing(request, "platform");
            if (missing != null) return missing;
            string version;
            if (!versions.TryGetValue(request.Arg("platform"), out version))
                return Reply.Error(404, "no version for platform " + request.Arg("platform"));
            return Reply.Json(version);
        }

        /// <summary>
        /// GET settings/GetModel?gamename&amp;playerId&amp;platform → the model (key → value);
        /// GET settings/GetTranslations?...&amp;language= → that language's texts (key → text), {} when
        /// the server has none in that language.
        /// </summary>
        public Reply Handle(string action, Request request)
        {
            var missing = Reply.Missing(request, "gamename", "playerId", "platform");
            if (missing != null) return missing;
            switch (action)
            {
                case "getmodel":
                    return Reply.Json(model);
                case "gettranslations":
                    missing = Reply.Missing(request, "language");
                    if (missing != null) return missing;
                    return Reply.Json(Translations(request.Arg("language")));
            }
            return Reply.Error(404, "no settings action " + action);
        }

        private JObject Translations(string language)
        {
            JObject texts;
            if (!translations.TryGetValue(language, out texts))
            {
                string path = Path.Combine(Server.DataFolder, "translations", Path.GetFileName(language) + ".json");
                texts = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                translations[language] = texts;
            }
            return texts;
        }
    }
}
