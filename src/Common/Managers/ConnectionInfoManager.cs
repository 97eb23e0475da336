using UnityEngine;

namespace Common.Managers
{
    /// <summary>
    /// Server addresses by key ("model", "data", "iap", "files", ...). Every key answers the home
    /// URL unless the URL changer saved an address for it; "main" replaces the home URL itself.
    /// Saved addresses persist in PlayerPrefs. Answers carry no trailing slash.
    /// </summary>
    public class ConnectionInfoManager : Manager
    {
        public string gameName;
        public string homeURL;

        private const string MAIN_KEY = "main";
        private const string SAVE_PREFIX = "connection.url.";

        private string inspectorHomeURL;

        public override void Init()
        {
            inspectorHomeURL = homeURL;
            homeURL = PlayerPrefs.GetString(SAVE_PREFIX + MAIN_KEY, homeURL);
        }

        /// <summary>
        /// The Inspector value, before any saved "main" address replaced it.
        /// </summary>
        public string defaultHomeURL
        {
            get { return inspectorHomeURL ?? homeURL; }
        }

        public string GetUrl(string key)
        {
            string url = PlayerPrefs.GetString(SAVE_PREFIX + key, homeURL);
            return (url ?? "").TrimEnd('/');
        }

        public void SaveKey(string url, string key)
        {
            PlayerPrefs.SetString(SAVE_PREFIX + key, url);
            if (key == MAIN_KEY)
            {
                homeURL = url;
            }
        }

        /// <summary>
        /// Drops the saved "main" address; the home URL goes back to the Inspector value.
        /// </summary>
        public void ClearMainSave()
        {
            PlayerPrefs.DeleteKey(SAVE_PREFIX + MAIN_KEY);
            homeURL = defaultHomeURL;
        }
    }
}
