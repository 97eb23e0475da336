using System;
using System.Collections.Generic;
using System.Globalization;

namespace Common.Utils
{
    public static class Misc
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static DateTime started;
        private static float lastRealtime = float.MaxValue;

        /// <summary>
        /// Current Unix time in seconds, with fractions: the device clock read when the engine's
        /// real-time clock (Time.realtimeSinceStartup) started, moved on with that clock, so the
        /// timers that run on it (lives, chests, offers) follow the frames the host runs.
        /// </summary>
        public static double GetTimeStampDouble()
        {
            float realtime = UnityEngine.Time.realtimeSinceStartup;
            if (realtime < lastRealtime)
            {
                started = DateTime.UtcNow.AddSeconds(-realtime);
            }
            lastRealtime = realtime;
            return (started - epoch).TotalSeconds + realtime;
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
