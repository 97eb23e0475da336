using Common.Managers;
using Common.Model;

/// <summary>
/// FillModelDescription registers nothing here, so the defaults passed to GetString are what apply
/// when a key is absent.
/// </summary>
public class OfferpackModel : ModelModule
{
    private string offerpackTimeBetween => "offerpack.timebetweenpopups";
    private string offerpackLosesBetween => "offerpack.losesbetweenpopups";
    private string offerpackWinsBetween => "offerpack.winsbetweenpopups";
    private string timeToResetGenericks => "offerpack.resetgenericks";
    private string allowedStateNames => "offerpack.allowedstates";
    private string offerpackmodelName => "offerpack.modelname";

    public int GetHoursToResetGenericks()
    {
        // int.Parse throws FormatException if the server sends a non-integer for any of these
        // numeric keys.
        return int.Parse(settings.GetString(timeToResetGenericks, "167"));
    }

    public int GetTimeBetween()
    {
        return int.Parse(settings.GetString(offerpackTimeBetween, "100"));
    }

    public int GetLosesBetween()
    {
        return int.Parse(settings.GetString(offerpackLosesBetween, "1"));
    }

    public int GetWinsBetween()
    {
        return int.Parse(settings.GetString(offerpackWinsBetween, "1000"));
    }

    public string GetOfferpackModelName()
    {
        return settings.GetString(offerpackmodelName, "offerpacks.json");
    }

    public string[] GetAllowedStates()
    {
        // Split on commas without trimming, so "Gameplay, LevelChooser" gives " LevelChooser" with
        // a leading space.
        return settings.GetString(allowedStateNames, "Gameplay,LevelChooser").Split(',');
    }

    public override void FillModelDescription(ModelDescription descriptions)
    {
    }

    public override void OnModelDownloaded()
    {
        // Pushes the allowed states to OfferpackManager on every download.
        Manager.Get<OfferpackManager>().SetAllowedStates(GetAllowedStates());
    }
}
