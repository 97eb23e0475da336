/*
 * Answers whether a named diorama is enabled by lowercasing the name into
 * "diorama.<name>.enabled", so "Kitchen" reads "diorama.kitchen.enabled"; an absent key gives
 * true.
 */
using Common.Managers;
using Common.Model;

public class DioramasModel : ModelModule {
	string keyDioramaEnabled {get {return "diorama.{0}.enabled";}}
	public bool IsDioramaEnabled(string name) {
        return settings.GetBool(string.Format(keyDioramaEnabled,name.ToLower()), true);
    }

    public override void FillModelDescription(ModelDescription descriptions) {}
    public override void OnModelDownloaded() {}
}
