/*
 * Supplies minigame tuning from settings: buy-moves limits and step prices, level rewards with
 * per-level overrides, default booster counts and the level cap. Reward lookups start from default
 * keys and replace them with "level.reward.<i>" or "level.reward.hc.<i>" when present. Several
 * values go through int.Parse, so a non-numeric setting throws instead of falling back.
 */
using Common.Managers;
using Common.Model;
using UnityEngine;

public class MinigameModel : ModelModule {
	string keyShowBoostersOwned{get {return "minigame.showownedboosters";}}
	string keyBuyMovementTimes{get {return "minigame.buymovement.times";}}
	string keyBuyMovementPriceSteps{get {return "minigame.buymovement.price";}}
	string keyBuyMovementMoves{get {return "minigame.buymovement.moves";}}
	
	string keyLevelReward{get {return "level.reward.{0}";}}
	string keyLevelRewardDefault{get {return "level.reward.default";}}
	string keyHCLevelReward{get {return "level.reward.hc.{0}";}}
	string keyHCLevelRewardDefault{get {return "level.reward.hc.default";}}

	string keyMinigameMaxLevel{get {return "minigame.max.level";}}

	/// <summary>
	/// Parsed from a string with "999" as default; a non-numeric stored value throws.
	/// </summary>
	public int buyMovementTimes => int.Parse(settings.GetString(keyBuyMovementTimes, "999"));
	public int maxMinigameLevel => settings.GetInt(keyMinigameMaxLevel, 250);
	public int buyMovementMoves => settings.GetInt(keyBuyMovementMoves, 5);

	/// <summary>
	/// E.g. "CrossBooster" gives "CrossBooster.default.count".
	/// </summary>
	public string BoosterCountKey(string name) {
        return string.Format("{0}.default.count", name);
    }

	public bool ShowOwnedBoosters(){
		return settings.GetBool(keyShowBoostersOwned, false);
	}

    /// <summary>
    /// Soft and hard-currency amounts granted for one level.
    /// </summary>
    public class LevelReward{
        public int soft;
        public int hard;
    
        public LevelReward(int soft, int hard){
            this.soft = soft;
            this.hard = hard;
        }
    }

	/// <summary>
	/// Both defaults are read first, so a broken default key throws even when both per-level
	/// overrides exist. Level 5 with only "level.reward.5" stored gets that soft value and the
	/// default hard reward.
	/// </summary>
	public LevelReward GetLevelReward(int i){
        int rewardSoft = GetDefaultReward();
        int rewardHC = GetDefaultHCReward();

        if(settings.HasString(string.Format(keyLevelReward, i))){
           rewardSoft = int.Parse( settings.GetString(string.Format(keyLevelReward, i)));
        }
        if(settings.HasString(string.Format(keyHCLevelReward, i))){
           rewardHC = int.Parse(settings.GetString(string.Format(keyHCLevelReward, i)));
        }

        return new LevelReward(rewardSoft, rewardHC);
    }

    public int GetSoftLevelReward(int i) {
        int rewardSoft = GetDefaultReward();
        if(settings.HasString(string.Format(keyLevelReward, i))){
           rewardSoft = int.Parse( settings.GetString(string.Format(keyLevelReward, i)));
        }
        return rewardSoft;
    }

    public int GetHCLevelReward(int i) {
        int rewardHC = GetDefaultHCReward();
        if(settings.HasString(string.Format(keyHCLevelReward, i))){
           rewardHC = int.Parse(settings.GetString(string.Format(keyHCLevelReward, i)));
        }
        return rewardHC;
    }

    /// <summary>
    /// Uses 3 when the count key is absent.
    /// </summary>
    public int GetDefaultBoosterNumber(string boosterName) {
        return int.Parse(settings.GetString(BoosterCountKey(boosterName), "3"));
    }

	/// <summary>
	/// No fallback value is passed, so this depends on the default key holding an integer.
	/// </summary>
	public int GetDefaultReward() {
		return int.Parse(settings.GetString(keyLevelRewardDefault));
	}
	
	public int GetDefaultHCReward() {
		return int.Parse(settings.GetString(keyHCLevelRewardDefault));
	}

	public override void FillModelDescription(ModelDescription descriptions) {
		descriptions.AddDescription(keyShowBoostersOwned, false);
		descriptions.AddDescription(keyMinigameMaxLevel, 250);
    }

	/// <summary>
	/// The step indexes the comma list and is clamped to the last entry: with "900,1200,1800", step
	/// 1 gives 1200 and step 7 gives 1800. A negative step is not clamped and throws.
	/// </summary>
	public int GetStepPriceMinigame(int step) {
		 string[] prices = settings.GetString(keyBuyMovementPriceSteps,"900,1200,1800").Split(',');
		 step = Mathf.Min(step, prices.Length - 1);
		return int.Parse(prices[step]);
	}

    public override void OnModelDownloaded() {}
}
