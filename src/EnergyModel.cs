/*
 * Supplies energy limits, refill timing and energy prices. Maximum energy, starting energy and
 * refill time are fixed constants, while refill count, energy cost, infinite-energy cost and
 * infinite-energy time come from settings with defaults. All seven keys are registered with their
 * defaults in the description, and nothing happens on download.
 */
using Common.Managers;
using Common.Model;

public class EnergyModel : ModelModule {
	string keyMaxEnergy {get {return "energy.max";}}
	string keyRefillTime {get {return "energy.time";}}
	string keyStartEnergy {get {return "energy.start";}}
	string keyEnergyRefillCount {get {return "energy.refill.count";}}
	string keyEnergyCost {get {return "energy.cost";}}
	string keyInfiniteEnergyCost {get {return "energy.infinite.cost";}}
	string keyInfiniteEnergyTime {get {return "energy.infinite.time";}}
	/// <summary>
	/// These three return constants and never read settings, although their keys are still
	/// registered below.
	/// </summary>
	public int maxEnergy{get {return 10;}}
	public int startEnergy{get {return 10;}}
	public int refillTime{get {return 900;}}
	public int refillCount{get {return settings.GetInt(keyEnergyRefillCount,     10);}}
	public int energyCost{get {return settings.GetInt(keyEnergyCost,             200);}}
	public int infiniteEnergyCost{get {return settings.GetInt(keyInfiniteEnergyCost,    350);}}
	/// <summary>
	/// Read through GetInt and widened to float, so fractional values cannot come from settings.
	/// </summary>
	public float infiniteEnergyTime{get {return settings.GetInt(keyInfiniteEnergyTime,      21600);}}
	
    public override void FillModelDescription(ModelDescription descriptions) {
		descriptions.AddDescription(keyMaxEnergy, 10);
		descriptions.AddDescription(keyStartEnergy, 10);
        descriptions.AddDescription(keyRefillTime, 900);
		descriptions.AddDescription(keyEnergyRefillCount, 10);
		descriptions.AddDescription(keyEnergyCost, 200);
		descriptions.AddDescription(keyInfiniteEnergyCost, 350);
		descriptions.AddDescription(keyInfiniteEnergyTime, 21600);
    }

    public override void OnModelDownloaded() {}
}
