/*
 * Builds the in-app purchase catalog from downloaded settings: packages and booster packages are
 * read from consecutively indexed JSON keys, then sorted into hard-currency, bundle and small-shop
 * lists and a per-booster lookup. Package content is a key-to-amount map that GrantPackage turns
 * into hard currency, infinite energy or boosters, and each package resolves a platform-specific
 * store id. The product list for the store combines the packages held by the model manager's iap
 * instance with a fixed, platform-dependent set of special-offer ids. OnModelDownloaded rebuilds
 * every collection from scratch and only then initializes the IAP manager.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Common.Model;
using Common.Managers;
using UnityEngine.Purchasing;

public class IAPModel : ModelModule {

	/// <summary>
	/// Indexed templates: "iap.package.new.0", "iap.package.new.1" and so on are read in order
	/// until the first missing index.
	/// </summary>
	public const string IAPKEY = "iap.package.new.{0}";
	public const string BOOSTERKEY = "booster.package.{0}";
	/// <summary>
	/// Comma-separated package ids shown as shop offers; see GetOfferKeys.
	/// </summary>
	public const string OFFERKEYS = "shop.offer.keys";
	public const string SPECIAL_OFFER_KEY = "double.offer.{0}";
	public const string SPECIAL_OFFER_TIMER_KEY = "double.offer.timer";
	
	/// <summary>
	/// Each collection below is replaced with a new empty instance and refilled in
	/// OnModelDownloaded.
	/// </summary>
	public List<Package> listOfPackages = new List<Package>();
	
    public List<Package> listOfHCPackages = new List<Package>();
    public List<Package> listOfBundles = new List<Package>();
    
    public List<Package> listSmallShopHC = new List<Package>();
    public List<Package> listSmallShopBundle = new List<Package>();
    public List<BoosterPackage> boosterPackages = new List<BoosterPackage>();
    /// <summary>
    /// Maps a booster name to its enabled booster packages, in settings order.
    /// </summary>
    public Dictionary<string, List<BoosterPackage>> boosterToPackage = new Dictionary<string, List<BoosterPackage>>();
    public Dictionary<string, Package> keyToPackage = new Dictionary<string, Package>();
    public Dictionary<string, BoosterPackage> keyToBoosterPackage = new Dictionary<string, BoosterPackage>();

	[System.Serializable]
    public class BoosterPackage{
        public string booster;
        public int cost;
        public int count;
        public bool enabled = true;
        
        public BoosterPackage(string booster, int cost, int count, bool enabled){
            this.booster = booster;
            this.cost = cost;
            this.count = count;
            this.enabled = enabled;
        }
        
        public BoosterPackage() {}
    }

    /// <summary>
    /// A store package deserialized from settings JSON; content maps reward keys such as "HC",
    /// "INF_E" or a booster name to amounts.
    /// </summary>
    [System.Serializable]
	public class Package{

        public string imageName;
        public string iapIdentifier;
        public string iapIdentifierIOS;
        public bool inSmallStore;
        public Dictionary<string, object> content;
        public string color = "";
        public string bgColor = "";
        public string badgeTekstKey ="badge.mostpopular";
        public bool badgeEnabled;
		/// <summary>
		/// Colors are hex strings stored without the leading "#", e.g. "FF8800"; an empty or
		/// unparsable string gives cyan.
		/// </summary>
		public Color headerColor => ParseColor(color);
		public Color backgroundColor => ParseColor(bgColor);

		public bool priceDropEnabled = true;
		public string fakeIapIdentifier;
		public string priceDropText = "price.drop.text";
		
		Color ParseColor(string htmlColor){
			if(string.IsNullOrEmpty(htmlColor))
				return Color.cyan;

			Color temp = Color.cyan;
			return ColorUtility.TryParseHtmlString("#"+htmlColor, out temp) ? temp : Color.cyan;
		}

		/// <summary>
		/// Android and the Windows editor use iapIdentifier; every other platform uses
		/// iapIdentifierIOS.
		/// </summary>
		public string iapId {
            get{
                if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
                    return iapIdentifier;
                } else {
                    return iapIdentifierIOS;
                }
            }
        }

        public Package(string iapIdentifier, bool inSmallStore, Dictionary<string, object> content){
            // Both ids start equal, so packages built in code resolve the same id on every
            // platform.
            this.iapIdentifier = iapIdentifierIOS = iapIdentifier;
            this.inSmallStore = inSmallStore;
            this.content = content;
        }

        /// <summary>
        /// True only when the single content entry is "HC"; a bundle with HC plus boosters is
        /// false.
        /// </summary>
        public bool IsHCPackage(){
            return content.ContainsKey("HC") && content.Count == 1;
        }

        /// <summary>
        /// Takes the numeric segment of the store id. On Android the last dot segment is used, so
        /// "bundle.02" gives 2; elsewhere the second-to-last, so "bundle.04.T20" gives 4. Ids with
        /// fewer than two segments, or a non-numeric segment, give 0.
        /// </summary>
        public int GetPackageNumber(){
            string[] splited = iapId.Split('.');

            if(splited.Length < 2){
                return 0;
            }

            int value = 0;
            string tempIndex = "";
            if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
                tempIndex = splited[splited.Length - 1];
            } else {
                tempIndex = splited[splited.Length - 2];
            }

            int.TryParse(tempIndex, out value);

            return value;
        }

        public string GetImageName(){
            // Derived once and cached in imageName; on Android the HC package "hard.currency.02"
            // becomes "diamondbundle2" and "bundle.01" becomes "bundle_1".
            if(string.IsNullOrEmpty(imageName)){
                int offerNumber = GetPackageNumber();
                if(IsHCPackage()){
                    imageName = string.Format("diamondbundle{0}", offerNumber);
                } else {
                    imageName = string.Format("bundle_{0}", offerNumber);
                }
            }
            return imageName;
        }

        public Package() {}

        public string GetTitleTranslation(){
            // The translation key is the lowercased iapIdentifier, or iapId when that field is
            // null; iapId is passed as the second argument.
            return Manager.Get<TranslationsManager>().GetText(string.Format("{0}", (iapIdentifier ?? iapId).ToLower()), iapId);
        }

		public string GetPriceDropText() {
			// This placeholder is kept unless the IAP manager returns a non-empty price for
			// fakeIapIdentifier; the chosen price is passed to the translation.
			string price = "2$";

			if (!string.IsNullOrEmpty(fakeIapIdentifier)) {
				string tempP = Manager.Get<IAPManager>().GetProductPrice(fakeIapIdentifier);

				if(!string.IsNullOrEmpty(tempP))price = tempP;
			}

			return Manager.Get<TranslationsManager>().GetText(priceDropText, price);
		}

        public string GetBadgeText() {
			return Manager.Get<TranslationsManager>().GetText(badgeTekstKey, "MOST <size=-8>POPULAR</size>");
        }

        /// <summary>
        /// "HC" adds hard currency, "INF_E" passes a float to the energy manager's infinite-energy
        /// setter, and any other key is treated as a booster name. Values that fail to parse are
        /// granted as 0.
        /// </summary>
        public static void GrantPackage(Dictionary<string, object> rewards){
            foreach(KeyValuePair<string, object> item in rewards){
                switch (item.Key){
                    case "HC":
                        int hcToAdd = 0;
                        int.TryParse(item.Value.ToString(), out hcToAdd);
                        Manager.Get<CurrencyManager>().AddHardCurrency(hcToAdd);
                    break;
                    case "INF_E":
                        float timeToAdd = 0;
                        float.TryParse(item.Value.ToString(), out timeToAdd);
                        Manager.Get<EnergyManager>().SetInfiniteEnergy(timeToAdd);
                    break;
                    default:
                        int amountToAdd = 0;
                        int.TryParse(item.Value.ToString(), out amountToAdd);
                        Manager.Get<BoosterManager>().AddBooster(item.Key, amountToAdd);
                    break;
                }
            }
        }

        public void SendPackageBought() {
            int hc = 0;
            // A missing HC entry reads as 0, so bundles without hard currency still report the
            // purchase.
            int.TryParse(content.GetValue("HC", 0).ToString(), out hc);
            Singleton<MatchStatSender>.get.OnPackageBought(iapIdentifier, hc);
        }

        public KeyValuePair<List<string>, int> GetPassiveBoosters() {
            return GetBoosters(BoosterType.Passive);
        }
        public KeyValuePair<List<string>, int> GetActiveBoosters() {
            return GetBoosters(BoosterType.Active);
        }

        /// <summary>
        /// Collects every content key the booster manager classifies as the requested type. counter
        /// is overwritten on each match, so the returned count is the amount of the last matching
        /// entry in dictionary enumeration order.
        /// </summary>
        KeyValuePair<List<string>, int> GetBoosters(BoosterType boosterType) {
            
            List<string> resultKeyList = new List<string>();
            int counter = 0;

            foreach(KeyValuePair<string, object> item in content) {
                if(Manager.Get<BoosterManager>().WhatItIs(item.Key) == boosterType) {
                    resultKeyList.Add(item.Key);
                    int.TryParse(item.Value.ToString(), out counter);
                }
            }

            return new KeyValuePair<List<string>, int>(resultKeyList, counter);
        }
    }

    /// <summary>
    /// A fixed catalog of two hard-currency packs and two bundles, built fresh on each call and not
    /// read from settings.
    /// </summary>
    public List<Package> GetDefaultPackages() {
        return new List<Package>() {
            new Package("hard.currency.01",     true,   new Dictionary<string, object>(){{"HC", 15}}),
            new Package("hard.currency.02",     true,   new Dictionary<string, object>(){{"HC", 50}}),
            new Package("bundle.01", true, new Dictionary<string, object>{{"HC", 20}, {"CrossBooster", 1}, {"GloveBooster", 1},{"TornadoBooster", 1},{"TransmogrifyBooster", 1},{"ObjectSwapBooster", 1}}),
            new Package("bundle.02", false, new Dictionary<string, object>{{"HC", 50}, {"CrossBooster", 1}, {"GloveBooster", 1},{"TornadoBooster", 1},{"TransmogrifyBooster", 1},{"ObjectSwapBooster", 1}})
        };
    }

    /// <summary>
    /// Returns null, not an empty list, when no enabled booster package exists for that name.
    /// </summary>
    public List<BoosterPackage> GetBoosterOffers(string boosterName) {
        if (boosterToPackage.ContainsKey(boosterName)){
            return boosterToPackage[boosterName];
        }
        return null;
    }

    /// <summary>
    /// Lists each package id from the model manager's iap instance as a consumable product, then
    /// appends the platform's special-offer ids and logs the result.
    /// </summary>
    public List<IAPProductInfo> GetProductsInfo() {
        List<IAPProductInfo> rList = new List<IAPProductInfo>();
        foreach (Package item in Manager.Get<ModelManager>().iap.listOfPackages){
            rList.Add(new IAPProductInfo {
                ID = item.iapId,
                TYPE = ProductType.Consumable
            });
        }
        rList.AddRange(AddSpecialOfferIaps());
        Debug.Log(rList.ToStringPretty("|"));
        return rList;
    }

    public override void FillModelDescription(ModelDescription descriptions) {
        
    }

    /// <summary>
    /// Split on commas without trimming, so "a, b" yields " b", which will not match a package id.
    /// </summary>
    public string[] GetOfferKeys() {
        return settings.GetString(OFFERKEYS, "hard.currency.01,hard.currency.02,bundle.01,bundle.02").Split(',');
    }

    /// <summary>
    /// Keeps the configured order and skips keys with no parsed package.
    /// </summary>
    public List<Package> GetOfferPackages() {
        string[] keys = GetOfferKeys();
        List<Package> rList = new List<Package>();
        for (int i = 0; i < keys.Length; i++) {
            if(keyToPackage.ContainsKey(keys[i])){
                rList.Add(keyToPackage[keys[i]]);
            }
        }
        return rList;
    }

    /// <summary>
    /// Stops at the first index with no stored string, so a gap hides every later package. Entries
    /// that deserialize to null or have no id for the current platform are dropped; a repeated id
    /// keeps both list entries while the dictionary holds the last.
    /// </summary>
    void DeserializePackages(){
        int index = 0;
        while(true){
            string keyIap = string.Format(IAPKEY,index);
            if(settings.HasString(keyIap)){
                Package temp = JsonConvert.DeserializeObject<Package>(settings.GetString(keyIap));
                if(temp != null && !string.IsNullOrEmpty(temp.iapId)){
                    listOfPackages.Add(temp);
                    keyToPackage[temp.iapId] = temp;
                }
            } else {
                break;
            }
            index ++;
        }
    }

    public Package GetSpecialPackageOffer(int index) {
        // Returns null for an empty value; otherwise a new Package is deserialized on each call.
        string v = settings.GetString(string.Format(SPECIAL_OFFER_KEY,index));
		if (string.IsNullOrEmpty(v)) return null;
    	return JsonConvert.DeserializeObject<Package>(v);
    }

    /// <summary>
    /// Eighteen ids: offer.bundle.01 to 08, then fake.offer.bundle.01 to 08 at indices 8 to 15,
    /// then the two welcome bundles. "{0:00}" zero-pads, so i = 0 gives "offer.bundle.01".
    /// </summary>
    IAPProductInfo[] AddSpecialOfferIapsAndroid() {
        IAPProductInfo[] t = new IAPProductInfo[18];
       
        for (int i = 0; i < 8; i++) {
            t[i] = new IAPProductInfo();
            t[i].ID = string.Format("offer.bundle.{0:00}", i+1);
            t[i].TYPE = ProductType.Consumable;
        }

        for (int i = 0; i < 8; i++) {
            t[i+8] = new IAPProductInfo();
            t[i+8].ID = string.Format("fake.offer.bundle.{0:00}", i+1);
            t[i+8].TYPE = ProductType.Consumable;
        }
        t[16] = new IAPProductInfo();
        t[16].ID = string.Format("welcome.bundle.01", 1);
        t[16].TYPE = ProductType.Consumable;
        
        t[17] = new IAPProductInfo();
        t[17].ID = string.Format("welcome.bundle.02", 2);
        t[17].TYPE = ProductType.Consumable;
        
        return t;
    }
    
    /// <summary>
    /// Thirty fixed ids, most ending in a ".T" segment after the number, matching how
    /// GetPackageNumber reads the second-to-last segment off Android.
    /// </summary>
    IAPProductInfo[] AddSpecialOfferIapsIOS() {
        List<IAPProductInfo> rList = new List<IAPProductInfo> ();

     
        foreach (string item in new List<string>(){
			
                 "bundle.04.T20",
                 "hard.currency.04.T20",
                 "offer.bundle.05.T12",
                 "bundle.06.T60",
                 "hard.currency.06.T60",
                 "offer.bundle.07.T20",
                 "bundle.05.T50",
                 "hard.currency.05.T50",
                 "offer.bundle.06.T18",
                 "bundle.03.T10",
                 "hard.currency.03.T10",
                 "offer.bundle.04.T10",
                 "bundle.02.T5",
                 "hard.currency.02.T5",
                 "offer.bundle.03.T5",
                 "bundle.01.T2",
                 "hard.currency.01.T2",
                 "offer.bundle.01.T1",
                 "offer.bundle.08.T50",
                 "offer.bundle.02.T2",
                 "welcome.bundle.01.T1",
                 "welcome.bundle.02.T10",
                 "fake.offer.bundle.01",
                 "fake.offer.bundle.02",
                 "fake.offer.bundle.03",
                 "fake.offer.bundle.04",
                 "fake.offer.bundle.05",
                 "fake.offer.bundle.06",
                 "fake.offer.bundle.07",
                 "fake.offer.bundle.08"
                }) {
            
            IAPProductInfo t = new IAPProductInfo();
            t.ID = item;
            t.TYPE = ProductType.Consumable;
            rList.Add(t);
        }
        return rList.ToArray();
    }

    IAPProductInfo[] AddSpecialOfferIaps() {
        
        // Only Android gets the Android list; the Windows editor, which uses Android ids in iapId,
        // still receives the iOS list here.
        if(UnityEngine.Application.platform == RuntimePlatform.Android) {
            return AddSpecialOfferIapsAndroid();        
        }


        return AddSpecialOfferIapsIOS();        
    }

    public int GetSpecialOfferTime() {
        // int.Parse throws unless the stored timer string is an integer.
        return int.Parse(settings.GetString(SPECIAL_OFFER_TIMER_KEY));
    }

    /// <summary>
    /// Same consecutive-index scan as for packages, ending at the first missing index; disabled
    /// entries are kept here and filtered out when grouping.
    /// </summary>
    void DeserializeBoosterPackages(){
        int index = 0;
        while(true){
            string keyIap = string.Format(BOOSTERKEY,index);
            if(settings.HasString(keyIap)){
                BoosterPackage temp = JsonConvert.DeserializeObject<BoosterPackage>(settings.GetString(keyIap));
                boosterPackages.Add(temp);  
            } else {
                break;
            }
            index++;
        }
    }
    

    public override void OnModelDownloaded() {
        // Recreating every collection keeps a second download from duplicating entries; callers
        // holding the old lists keep the stale instances.
        listOfPackages = new List<Package>();
        listOfHCPackages = new List<Package>();
        listOfBundles = new List<Package>();
        listSmallShopHC = new List<Package>();
        listSmallShopBundle = new List<Package>();
        boosterPackages = new List<BoosterPackage>();
        boosterToPackage = new Dictionary<string, List<BoosterPackage>>();
        keyToPackage = new Dictionary<string, Package>();
        keyToBoosterPackage = new Dictionary<string, BoosterPackage>();
        
        DeserializePackages();
        DeserializeBoosterPackages();

        // Each package lands in exactly one of the HC or bundle lists, and also in the matching
        // small-shop list when inSmallStore is set.
        foreach(Package item in listOfPackages){
            if(item.IsHCPackage()){
                listOfHCPackages.Add(item);
                if(item.inSmallStore){
                    listSmallShopHC.Add(item);
                }
            } else{
                listOfBundles.Add(item);
                if(item.inSmallStore){
                    listSmallShopBundle.Add(item);
                }
            }
        }

        foreach (BoosterPackage item in boosterPackages){
            if(item.enabled){
                // Creates the booster's list the first time that name appears, then appends,
                // preserving settings order.
                boosterToPackage.AddIfNotExists(item.booster, new List<BoosterPackage>());
                boosterToPackage[item.booster].Add(item);
            }
        }
        // Runs last so the IAP manager is initialized after the catalog is complete.
        UtilScript.InitIAPManager();
    }
}
