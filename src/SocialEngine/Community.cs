namespace SocialEngine
{
    using System;

    /// <summary>
    /// A community as listed in search results and suggestions: its name, emblem index, member count
    /// and description.
    /// </summary>
    [Serializable]
    public class Community
    {
        public string name;
        public int avatar;
        public int playerCount;
        public string description;
    }
}
