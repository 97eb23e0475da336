namespace Common.Model
{
    /// <summary>
    /// One part of the remote settings: it names its keys with defaults, reads them through
    /// settings, and reacts when a model arrives.
    /// </summary>
    public abstract class ModelModule
    {
        protected ModelSettings settings;

        public abstract void FillModelDescription(ModelDescription descriptions);

        public abstract void OnModelDownloaded();

        public void AssignSettings(ModelSettings settings)
        {
            this.settings = settings;
        }
    }
}
