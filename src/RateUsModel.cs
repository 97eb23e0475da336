using Common.Managers;
using Common.Model;

public class RateUsModel : ModelModule
{
    private string keyRateUsFirstTime = "rate.us.first.time";
    private string keyRateUsMaxShown = "rate.us.max.shown";
    private string keyRateUsGamesBetween = "rate.us.games.between";

    public override void FillModelDescription(ModelDescription descriptions)
    {
        // These registered values differ from the getters below, which return the caller's
        // defaultValue when the key is absent.
        descriptions.AddDescription(keyRateUsFirstTime, 5);
        descriptions.AddDescription(keyRateUsMaxShown, 99);
        descriptions.AddDescription(keyRateUsGamesBetween, 5);
    }

    public override void OnModelDownloaded()
    {
    }

    public int GetFirstTime(int defaultValue)
    {
        return settings.GetInt(keyRateUsFirstTime, defaultValue);
    }

    internal int GetMaxShown(int defaultValue)
    {
        return settings.GetInt(keyRateUsMaxShown, defaultValue);
    }

    internal int GetGamesBetween(int defaultValue)
    {
        return settings.GetInt(keyRateUsGamesBetween, defaultValue);
    }
}
