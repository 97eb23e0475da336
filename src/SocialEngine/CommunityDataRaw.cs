namespace SocialEngine
{
    using System;

    /// <summary>
    /// The GetCommunityInfo answer as it comes over the wire, every value a string: a is the emblem
    /// index, l the leader and y the player (name, avatar, last activity as unix seconds, id),
    /// p the other members flattened 4 entries each, t the server time (unix seconds), d the
    /// description.
    /// </summary>
    [Serializable]
    public class CommunityDataRaw
    {
        public string a;
        public string[] l;
        public string[] y;
        public string[] p;
        public string t;
        public string d;
    }
}
