using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common.Utils
{
    public static class Misc
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Current Unix time in seconds, with fractions.
        /// </summary>
        public static double GetTimeStampDouble()
        {
            return (DateTime.UtcNow - epoch).TotalSeconds;
        }

        /// <summary>
        /// Unix seconds to local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTimeDouble(double timeStamp)
        {
            return epoch.AddSeconds(timeStamp).ToLocalTime();
        }

        /// <summary>
        /// Unix seconds written as text (as the server sends them) to local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTimeString(string timeStamp)
        {
            return UnixTimeStampToDateTimeDouble(double.Parse(timeStamp, CultureInfo.InvariantCulture));
        }

        public static T Random<T>(IList<T> items)
        {
            return items[UnityEngine.Random.Range(0, items.Count)];
        }
    }
}
