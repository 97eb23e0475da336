namespace SocialEngine
{
    using System;

    /// <summary>
    /// The joined community as shown on the community screen: emblem index, the leader, the player
    /// themselves, the other members, the server time of the answer and the description.
    /// </summary>
    [Serializable]
    public class CommunityData
    {
        public int avatar;
        public CommunityPlayerData leader;
        public CommunityPlayerData player;
        public CommunityPlayerData[] players;
        public DateTime activityTimestamp;
        public string description;
    }
}
