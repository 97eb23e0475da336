using System;
using System.Collections;
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Common.Model
{
    /// <summary>
    /// Remote settings that are always usable: from the start, settings holds the description's
    /// defaults overlaid with the last answer kept in PlayerPrefs; a download replaces that answer.
    /// The server answers a JSON object of key to value; a string value is used as is, any other
    /// value as its JSON text.
    /// </summary>
    public class SafeModel
    {
        public enum Mode
        {
            MODEL,
            TRANSLATIONS
        }

        private const string CACHE_KEY_PREFIX = "safemodel.";

        private readonly string gameName;
        private readonly string url;
        private readonly ModelDescription description;
        private readonly Mode mode;
        private readonly bool forbiddenToLog;

        public ModelSettings settings { get; private set; }

        /// <summary>
        /// True once the last download has finished, whether it succeeded or not.
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// Why the last download failed; null while none has failed.
        /// </summary>
        public string error { get; private set; }

        public SafeModel(string gameName, string url, ModelDescription description, Mode mode, bool forbiddenToLog)
        {
            this.gameName = gameName;
            this.url = url;
            this.description = description ?? new ModelDescription();
            this.mode = mode;
            this.forbiddenToLog = forbiddenToLog;

            Dictionary<string, string> cached;
            if (!TryParse(PlayerPrefs.GetString(cacheKey, ""), out cached))
            {
                cached = new Dictionary<string, string>();
            }
            settings = Build(cached);
        }

        /// <summary>
        /// Downloads on runner's coroutines (so StopAllCoroutines on it cancels the download). On
        /// success the answer is cached, settings replaced and onDownloaded run; on failure only
        /// error is set.
        /// </summary>
        public void StartDownloadFromServer(MonoBehaviour runner, Action onDownloaded)
        {
            isDone = false;
            error = null;
            runner.StartCoroutine(Download(onDownloaded));
        }

        private IEnumerator Download(Action onDownloaded)
        {
            var www = new WWW(SimpleRequestMaker.BuildUrl(url, route, arguments));
            yield return www;

            Dictionary<string, string> answer = null;
            if (!string.IsNullOrEmpty(www.error))
            {
                error = www.error;
            }
            else if (!TryParse(www.text, out answer))
            {
                error = "not a JSON object: " + www.text;
            }
            isDone = true;

            if (error != null)
            {
                if (!forbiddenToLog)
                {
                    Debug.LogErrorFormat("SafeModel {0}: download failed: {1} ({2})", mode, error, www.url);
                }
                yield break;
            }

            PlayerPrefs.SetString(cacheKey, www.text);
            settings = Build(answer);
            onDownloaded();
        }

        private string route
        {
            get { return mode == Mode.TRANSLATIONS ? "settings/GetTranslations" : "settings/GetModel"; }
        }

        private Dictionary<string, object> arguments
        {
            get
            {
                var args = new Dictionary<string, object>
                {
                    { "gamename", gameName },
                    { "playerId", PlayerId.GetId() },
                    { "platform", FormFactory.GetPlatform() }
                };
                if (mode == Mode.TRANSLATIONS)
                {
                    args.Add("language", language);
                }
                return args;
            }
        }

        private string language
        {
            get { return Manager.Get<TranslationsManager>().currentLanguage.ToString(); }
        }

        /// <summary>
        /// Translations are kept per language.
        /// </summary>
        private string cacheKey
        {
            get { return CACHE_KEY_PREFIX + mode + (mode == Mode.TRANSLATIONS ? "." + language : ""); }
        }

        private ModelSettings Build(Dictionary<string, string> answer)
        {
            var values = new Dictionary<string, string>(description.Defaults);
            foreach (var pair in answer)
            {
                values[pair.Key] = pair.Value;
            }
            return new ModelSettings(values);
        }

        private static bool TryParse(string json, out Dictionary<string, string> values)
        {
            values = null;
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            JObject root;
            try
            {
                root = JsonConvert.DeserializeObject(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) as JObject;
            }
            catch (JsonException)
            {
                return false;
            }
            if (root == null)
            {
                return false;
            }

            values = new Dictionary<string, string>();
            foreach (var property in root.Properties())
            {
                JToken value = property.Value;
                if (value.Type == JTokenType.Null)
                {
                    continue;
                }
                if (value.Type == JTokenType.String)
                {
                    values[property.Name] = (string)value;
                }
                else if (value.Type == JTokenType.Boolean)
                {
                    values[property.Name] = (bool)value ? "true" : "false";
                }
                else
                {
                    values[property.Name] = value.ToString(Formatting.None);
                }
            }
            return true;
        }
    }
}
