using System;
using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// This install's player id: made once and kept in PlayerPrefs, so it is lost with them.
    /// </summary>
    public static class PlayerId
    {
        private const string PLAYER_ID_KEY = "player.id";

        public static string GetId()
        {
            string id = PlayerPrefs.GetString(PLAYER_ID_KEY, "");
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(PLAYER_ID_KEY, id);
            }
            return id;
        }

        /// <summary>
        /// The id the player's saved data is kept under on the server: the player id.
        /// </summary>
        public static string GetDataId()
        {
            return GetId();
        }
    }
}
