namespace SocialEngine
{
    /// <summary>
    /// The contents of the social screen. The value indexes SocialState.contents, so that array
    /// must hold the content prefabs in this order.
    /// </summary>
    public enum SocialStateContent
    {
        Help,
        SearchCommunities,
        CommunityView,
        CreateAccount,
        BestCommunities,
        CreateCommunity,
        Inbox
    }
}
