/*
 * Exposes starting balances, prices and payment types read from the downloaded settings, each with
 * a fallback default, and registers six of those defaults in the model description. Once settings
 * arrive, the starting soft currency, hard currency and clapper counts are pushed to the currency
 * manager.
 */
using Common.Managers;
using Common.Model;

public class CurrencyModel : ModelModule {
	/// <summary>
	/// Key names are fixed strings, and the public getters below re-read settings on every access,
	/// so their values follow the latest download.
	/// </summary>
	string keyStartCurrency{get {return "currency.start";}}
	string keyStartHardCurrency{get {return "hard.currency.start";}}
	string keyStartClapper {get {return "clapper.start";}}
	string keyClappCost {get { return "clapper.cost";}}

	string keyMoreMovesType {get { return "moremoves.type";}}
	string keyExtraEnergyType {get { return "extraenergy.type";}}
	
	string keyMoreMovesPrice{get {return "moremoves.price";}}
	string keyExtraEnergy{get {return "extraenergy.price";}}

	public int startCurrency => settings.GetInt(keyStartCurrency, 600);
	public int startHardCurrency => settings.GetInt(keyStartHardCurrency, 5);
	public int startClapper => settings.GetInt(keyStartClapper, 5);
	public int clapperCost => settings.GetInt(keyClappCost, 50); 

	public int moreMovesPrice => settings.GetInt(keyMoreMovesPrice, 100);
	public int extraEnergyPrice => settings.GetInt(keyExtraEnergy, 100);

	public string moreMovesType => settings.GetString(keyMoreMovesType, "HC");
	public string extraEnergyType => settings.GetString(keyExtraEnergyType, "HC");

	/// <summary>
	/// Only the exact, case-sensitive value "AD" counts; the default "HC" and any other value give
	/// false.
	/// </summary>
	public bool IsMoreMovesForAd() {
		return moreMovesType.Equals("AD");
	}

	public bool IsExtraEnergyForAd() {
		return extraEnergyType.Equals("AD");
	}

    public override void FillModelDescription(ModelDescription descriptions) {
		descriptions.AddDescription(keyStartCurrency, 600);
        descriptions.AddDescription(keyStartHardCurrency, 5);
    
		descriptions.AddDescription(keyMoreMovesPrice,100);
		descriptions.AddDescription(keyExtraEnergy, 100);

		descriptions.AddDescription(keyMoreMovesType,"HC");
		descriptions.AddDescription(keyExtraEnergyType,"HC");
	}

    /// <summary>
    /// Reads all three starting values at call time, so they reflect the settings just downloaded.
    /// </summary>
    public override void OnModelDownloaded() {
        Manager.Get<CurrencyManager>().SetStartingCurrency(startCurrency, startHardCurrency, startClapper);
    }
}
