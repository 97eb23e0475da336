using System.Collections.Generic;
using System.Globalization;

namespace Common.Model
{
    /// <summary>
    /// The settings keys the modules know, each with the value used until the server gives one.
    /// </summary>
    public class ModelDescription
    {
        private readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        internal IDictionary<string, string> Defaults
        {
            get { return defaults; }
        }

        public void AddDescription(string key, string defaultValue)
        {
            defaults[key] = defaultValue;
        }

        public void AddDescription(string key, int defaultValue)
        {
            defaults[key] = defaultValue.ToString(CultureInfo.InvariantCulture);
        }

        public void AddDescription(string key, bool defaultValue)
        {
            defaults[key] = defaultValue ? "true" : "false";
        }
    }
}
