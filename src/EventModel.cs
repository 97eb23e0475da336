/*
 * Reads the event-day price and live-ops values from settings with defaults; only the price key
 * and the live-ops level key are registered in the description.
 */
using Common.Managers;
using Common.Model;

public class EventModel : ModelModule {
    string keyEventDayPrice{get {return "event.day.price";}}
    string keyLiveOpsModelName{get{return "live.ops.model.name";}}
    string keyLiveOpsEnabled {get{return "live.ops.level.enabled";}}
    public int eventDayPrice{get{return settings.GetInt(keyEventDayPrice, 2000);}}

    public string GetLiveOpsModelName() {
        // Falls back to "liveops.json" when the key is absent.
        return settings.GetString(keyLiveOpsModelName, "liveops.json");
    }

    /// <summary>
    /// Returns an integer from settings, 24 when the key is absent.
    /// </summary>
    public int GetLiveOpsLevelEnabled() {
        return settings.GetInt(keyLiveOpsEnabled,24);
    }

    public override void FillModelDescription(ModelDescription descriptions) {
        descriptions.AddDescription(keyEventDayPrice, 2000);
        descriptions.AddDescription(keyLiveOpsEnabled, 24);
    }

    public override void OnModelDownloaded() {}
}
