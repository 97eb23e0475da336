/*
 * Chest settings are stored as JSON strings under three keys and deserialized again on every
 * getter call. A chest's ChestContent first maps placeholder booster keys to concrete booster ids
 * in PrepareContent. GrantChest then pays each entry to the currency, energy or booster manager
 * and reports the claim to MatchStatSender. When the model finishes downloading, OnModelDownloaded
 * hands off to UtilScript.TryToInitChest.
 */
using System.Collections.Generic;
using Common.Managers;
using Common.Model;
using Newtonsoft.Json;
using Stores;

public class ChestModel : ModelModule
{
    public const string levelChestKey = "level.chest";
    public const string boosterChestKey = "booster.chest";
    public const string eventChestKey = "event.chest";

    public BasicChestModel GetLevelChest()
    {
        return GetChestModel<BasicChestModel>(levelChestKey);
    }

    public BoosterChestModel GetBoosterChest()
    {
        return GetChestModel<BoosterChestModel>(boosterChestKey);
    }

    public BasicChestModel GetEventChest()
    {
        return GetChestModel<BasicChestModel>(eventChestKey);
    }

    /// <summary>
    /// Reads the raw string from the inherited settings store; an absent or empty value returns
    /// default(T), which is null for both chest classes, so callers must check for null.
    /// </summary>
    T GetChestModel<T>(string key)
    {
        var data = settings.GetString(key);
        if (string.IsNullOrEmpty(data))
            return default(T);
        return JsonConvert.DeserializeObject<T>(data);
    }

    public override void FillModelDescription(ModelDescription descriptions)
    {
    }

    public override void OnModelDownloaded()
    {
        UtilScript.TryToInitChest();
    }

    public class BasicChestModel
    {
        public int minigameLevelRequired;
        public int[] _stepsNeeded;
        public int stepsNeeded;
        public bool showContent;
        public ChestContent content;
        public ChestContent[] modelContent;

        /// <summary>
        /// Configs may give an array or a single stepsNeeded value; without an array the single
        /// value is wrapped and cached, so stepsNeeded 5 yields [5] on this and every later call.
        /// </summary>
        public int[] GetStepsNeeded()
        {
            if (_stepsNeeded == null)
                _stepsNeeded = new[] {stepsNeeded};

            return _stepsNeeded;
        }
    }

    public class BoosterChestModel : BasicChestModel
    {
        public int cooldowntime;
        public int timeActive;
    }

    public class ChestContent
    {
        public const string random_booster = "random_booster";
        public const string least_booster = "least_booster";
        public const string most_booster = "most_booster";

        /// <summary>
        /// Set by PrepareContent; realContent stays null until then.
        /// </summary>
        public bool contentPrepared = false;
        public int reqMinigameLev = 0;

        public Dictionary<string, object> content;
        public List<KeyValuePair<string, object>> realContent;

        public ChestContent(Dictionary<string, object> content)
        {
            this.content = content;
        }
        
        public ChestContent()
        {
        }

        /// <summary>
        /// Must run before GrantChest, which reads realContent. Each placeholder key is swapped for
        /// a booster id that BoosterManager picks at that moment, and the amount is kept; other
        /// keys pass through unchanged. Two placeholders may resolve to the same id, and the pair
        /// list keeps both entries.
        /// </summary>
        public void PrepareContent()
        {
            contentPrepared = true;
            realContent = new List<KeyValuePair<string, object>>();

            foreach (var c in content)
            {
                if (c.Key.Equals(random_booster))
                    realContent.Add(new KeyValuePair<string, object>(Manager.Get<BoosterManager>().GetRandomBooster(),
                        c.Value));
                else if (c.Key.Equals(least_booster))
                    realContent.Add(new KeyValuePair<string, object>(Manager.Get<BoosterManager>().GetLeastUsedBooster(),
                        c.Value));
                else if (c.Key.Equals(most_booster))
                    realContent.Add(new KeyValuePair<string, object>(Manager.Get<BoosterManager>().GetMostUsedBooster(),
                        c.Value));
                else
                    realContent.Add(new KeyValuePair<string, object>(c.Key,
                            c.Value));
            }
        }

        /// <summary>
        /// HC and SC amounts go to CurrencyManager, INF_E sets infinite energy, and any other key
        /// is added as a booster of that id. Convert accepts whichever boxed numeric type the
        /// values hold. hcVal and scVal keep only the last HC or SC entry for the report.
        /// </summary>
        public void GrantChest(string chestType)
        {
            int hcVal = 0;
            int scVal = 0;
            for (var i = 0; i < realContent.Count; i++)
            {
                KeyValuePair<string, object> c = realContent[i];
                if (c.Key.Equals("HC"))
                {
                    Manager.Get<CurrencyManager>().AddHardCurrency(System.Convert.ToInt32(c.Value));
                    hcVal = System.Convert.ToInt32(c.Value);
                }
                else if (c.Key.Equals("SC"))
                {
                    Manager.Get<CurrencyManager>().AddCurrency(System.Convert.ToInt32(c.Value));
                    scVal = System.Convert.ToInt32(c.Value);
                }
                else if (c.Key.Equals("INF_E"))
                {
                    Manager.Get<EnergyManager>().SetInfiniteEnergy(System.Convert.ToSingle(content["INF_E"]));
                }
                else
                    Manager.Get<BoosterManager>().AddBooster(c.Key, System.Convert.ToInt32(c.Value));
            }


            Singleton<MatchStatSender>.get.OnChestClaimed(chestType, JsonConvert.SerializeObject(realContent), scVal, hcVal);
        }
    }
}
