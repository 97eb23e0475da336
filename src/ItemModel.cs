/*
 * Prices level items from per-level settings keys, falling back to a single default price string.
 */
using Common.Managers;
using Common.Model;

public class ItemModel : ModelModule {
    string keyItemDefault {get {return "currency.start";}}
    public string itemDefault {get {return settings.GetString(keyItemDefault,     "199");}}

    /// <summary>
    /// Reads "&lt;level&gt;.&lt;item&gt;.price", e.g. "Garden.Bench.price". If that value does not
    /// parse, the default string is parsed instead, which throws when it is not an integer either.
    /// </summary>
    public int GetCostOfItem(string levelName, string itemName) {
        string priceKey = string.Format("{0}.{1}.price",levelName, itemName);
        
        bool parsed = int.TryParse(settings.GetString(priceKey, itemDefault), out int result);

        if (parsed) return result;
        return int.Parse(itemDefault);
    }

    public override void FillModelDescription(ModelDescription descriptions) {
		descriptions.AddDescription(keyItemDefault,    200);
	}

    public override void OnModelDownloaded() {
       
    }
}
