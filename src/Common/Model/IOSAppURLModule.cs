namespace Common.Model
{
    /// <summary>
    /// A studio settings module this game builds but reads nothing from.
    /// </summary>
    public class IOSAppURLModule : ModelModule
    {
        public override void FillModelDescription(ModelDescription descriptions)
        {
        }

        public override void OnModelDownloaded()
        {
        }
    }
}
