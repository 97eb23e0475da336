/*
 * Serializable shape of a paged community search response.
 */
namespace SocialEngine
{
    using System;

    [Serializable]
    public class CommunityFormat
    {
        public int page;
        public string[][] result;
    }
}
