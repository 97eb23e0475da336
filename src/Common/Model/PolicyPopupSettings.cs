namespace Common.Model
{
    /// <summary>
    /// Whether the start shows the data-policy popup ("policy.popup.enabled", off by default).
    /// </summary>
    public class PolicyPopupSettings : ModelModule
    {
        private const string keyEnabled = "policy.popup.enabled";

        public override void FillModelDescription(ModelDescription descriptions)
        {
            descriptions.AddDescription(keyEnabled, false);
        }

        public override void OnModelDownloaded()
        {
        }

        public bool GetEnabled()
        {
            return settings.GetBool(keyEnabled);
        }
    }
}
