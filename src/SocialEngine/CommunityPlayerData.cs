namespace SocialEngine
{
    using System;

    /// <summary>
    /// One member of a community: name, avatar index, time of the last activity and the member id
    /// the server knows the member by.
    /// </summary>
    [Serializable]
    public class CommunityPlayerData
    {
        public string name;
        public int avatar;
        public DateTime lastActivity;
        public string id;
    }
}
