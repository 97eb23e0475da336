namespace SocialEngine
{
    using System;

    /// <summary>
    /// Callbacks the social screen hands to its contents and panel: block and unblock input while a
    /// request runs. isInternetUnreachable returns true when there is no connection (after telling
    /// the player so), so callers stop when it is true.
    /// </summary>
    public class CommonMethods
    {
        public Action block;
        public Action unblock;
        public Func<bool> isInternetUnreachable;
    }
}
