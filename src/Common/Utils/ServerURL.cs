using Common.Managers;

namespace Common.Utils
{
    /// <summary>
    /// Addresses the URL changer offers. Production is the home URL set in the Inspector; a dev
    /// server is the production address with the dev suffix as its first path segment.
    /// </summary>
    public static class ServerURL
    {
        public static string GetProductionServerURL()
        {
            return Manager.Get<ConnectionInfoManager>().defaultHomeURL.TrimEnd('/');
        }

        public static string GetDevServerURL(string suffix)
        {
            string production = GetProductionServerURL();
            return string.IsNullOrEmpty(suffix) ? production : production + "/" + suffix.Trim('/');
        }
    }
}
