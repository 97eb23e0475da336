using Common.Managers;
using Common.Model;

public class PassiveBoostersModel : ModelModule
{
    private string keyPassiveBooster = "passive.boosters";

    public int GetCount(string name)
    {
        // The key is "passive.boosters.<name>", e.g. "bomb" reads "passive.boosters.bomb". The
        // count defaults to 3.
        return int.Parse(settings.GetString(string.Format("{0}.{1}", keyPassiveBooster, name), "3"));
    }

    public override void FillModelDescription(ModelDescription descriptions)
    {
    }

    public override void OnModelDownloaded()
    {
    }
}
