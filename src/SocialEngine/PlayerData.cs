namespace SocialEngine
{
    using System;

    /// <summary>
    /// The player's social profile as the server keeps it: name, avatar index and the name of the
    /// community the player belongs to (empty or null when none). Not PlayerDataManager.PlayerData.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public string name;
        public int avatar;
        public string community;
    }
}
