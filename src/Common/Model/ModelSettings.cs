using System.Collections.Generic;
using System.Globalization;

namespace Common.Model
{
    /// <summary>
    /// Settings values by key, all held as text. A key is present when the server (or the cached
    /// answer) gave it or the model description has a default for it; the getters answer their
    /// fallback for an absent key or a value of the wrong form.
    /// </summary>
    public class ModelSettings
    {
        private readonly Dictionary<string, string> values;

        public ModelSettings(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public bool HasString(string key)
        {
            return key != null && values.ContainsKey(key);
        }

        public string GetString(string key, string defaultValue = null)
        {
            string value;
            return key != null && values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return int.TryParse(GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>
        /// "true"/"false" in any case, or a whole number (nonzero is true).
        /// </summary>
        public bool GetBool(string key, bool defaultValue = false)
        {
            string text = GetString(key);
            bool value;
            if (bool.TryParse(text, out value))
            {
                return value;
            }
            int number;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number != 0 : defaultValue;
        }
    }
}
