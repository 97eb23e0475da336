/*
 * Wraps Unity IAP for the game: once consent is reported, it builds a product catalogue of the
 * remove-ads product plus any added products, prefixes every ID with a game prefix, and starts
 * store initialization, with this class receiving the store callbacks as the IStoreListener.
 * Purchases start in BuyProduct, their receipts are validated in ProcessPurchase, and ownership is
 * kept as counts in PlayerPrefs, keyed by a fixed prefix plus the prefixed product ID. Results
 * reach other code through the three C# events. The game prefix must be set, through
 * CreateIapGameId or SetIapGameId, before InitializePurchasing, because store IDs are built from
 * it. Subclasses supply Buy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using UnityEngine.Purchasing.Security;

namespace Common.Managers
{
    public abstract class AbstractIAPManager : Manager, IStoreListener
    {
        /// <summary>
        /// Event data for a successful purchase, wrapping the purchased store product.
        /// </summary>
        public class ProductEvent : EventArgs
        {
            private Product _product;
            public ProductEvent(Product product){
                _product = product;
            }

            public Product product
            {get { return _product; } 
            }
        }

        /// <summary>
        /// Event data for a failed purchase; reason holds the PurchaseFailureReason as text.
        /// </summary>
        public class FailEvent : EventArgs
        {
            public string reason;
            public Product product;

            public FailEvent(Product product, string reason)
            {
                this.product = product;
                this.reason = reason;
            }
        }
        
        public class InitializationEvent : EventArgs
        {
            public bool success;

            public InitializationEvent(bool success)
            {
                this.success = success;
            }
        }


        /// <summary>
        /// These are raised only through the On... helpers below, which do nothing when there are
        /// no subscribers.
        /// </summary>
        public event EventHandler<ProductEvent> onPurchaseSuccesful;
        public event EventHandler<FailEvent> onPurchaseFail;
        public event EventHandler<InitializationEvent> onInitialization;

        public void OnInitializationSuccesful()
        {
            if (onInitialization != null)
            {
                onInitialization(this, new InitializationEvent(true));
            }
        }

        public void OnInitializationFail()
        {
            if (onInitialization != null)
            {
                onInitialization(this, new InitializationEvent(false));
            }
        }

        public void OnPurchaseSuccesfull(ProductEvent eventArg)
        {
            if (onPurchaseSuccesful != null)
            {
                onPurchaseSuccesful(this, eventArg);
            }
        }

        public void OnPurchaseFail(FailEvent eventArg)
        {
            if (onPurchaseFail != null)
            {
                onPurchaseFail(this, eventArg);
            }
        }
        public bool isDirty;
        /// <summary>
        /// Stays null until OnInitialized runs; ConsumeAllProducts and RefreshCurrentProducts use
        /// it without a null check, so they need initialization to have finished.
        /// </summary>
        protected IStoreController m_storeController;


        private IExtensionProvider m_storeExtensionProvider;

        /// <summary>
        /// Ownership keys are this prefix plus a product ID, holding a count: 1 for a
        /// non-consumable, or the number of purchases for a consumable.
        /// </summary>
        private const string OWNED_IAP_PREFS_KEY = "iapowned.";

        /// <summary>
        /// Rebuilt on every InitializePurchasing call; NonSerialized so Unity does not persist it.
        /// </summary>
        [System.NonSerialized]
        public List<IAPProductInfo> productsList;
    
    
        /// <summary>
        /// When false, OnConsentSpecified only sets the prefix, and the caller must call
        /// StartInitCoroutine itself.
        /// </summary>
        public bool automaticInit = true;

        /// <summary>
        /// Prepended to every product ID; for example, gameName "Foo" and ID "noads" give the store
        /// ID "Foo.noads".
        /// </summary>
        private string iAPGameID = "";
        private const string allowConusmingPrefsKey = "allow.consuming";
        
        /// <summary>
        /// Read only when the catalogue is built or refreshed, so products added after
        /// initialization reach the store only through RefreshCurrentProducts.
        /// </summary>
        public List<IAPProductInfo> additionalData = new List<IAPProductInfo>();

        public override void Init()
        {
        }

        /// <summary>
        /// The consent value is ignored; the prefix is built first so that initialization uses it.
        /// </summary>
        public override void OnConsentSpecified(bool consentAquired)
        {
            CreateIapGameId();
            if (automaticInit)
            {
                StartInitCoroutine();
            }
        }
    
        public void StartInitCoroutine()
        {
            StartCoroutine(LateInit());
        }

        public virtual void CreateIapGameId()
        {
            iAPGameID = Get<ConnectionInfoManager>().gameName + ".";
        }

        public void SetIapGameId(string value)
        {
            iAPGameID = value;
        }

        /// <summary>
        /// Waits one frame and skips initialization if a controller already exists.
        /// </summary>
        private IEnumerator LateInit()
        {
            yield return new WaitForEndOfFrame();
            if (m_storeController == null) {
                InitializePurchasing();
            }
        }
    
        /// <summary>
        /// Expects the full store ID, since no prefix is added here; returns an empty string before
        /// initialization or when no product matches.
        /// </summary>
        public string GetProductPrice(string iap)
        {
            if(m_storeController == null)
                return "";
        
            var product = Array.Find(m_storeController.products.all, value => value.definition.id.Equals(iap));
            if (product != null)
                return product.metadata.localizedPriceString;
            else
                return "";
        }

        /// <summary>
        /// Persisted in PlayerPrefs; a missing key or a stored value of 0 reads as false.
        /// </summary>
        public bool CanConsume
        {
            get
            {
                return PlayerPrefs.HasKey(allowConusmingPrefsKey) && PlayerPrefs.GetInt(allowConusmingPrefsKey) > 0;
            }
            private set
            {
                PlayerPrefs.SetInt(allowConusmingPrefsKey, value ? 1 : 0);
            }
        }

        public void AllowConsuming()
        {
            CanConsume = true;
        }

        /// <summary>
        /// Confirms the pending purchase of every store product, turns ads back on and clears the
        /// consuming flag, so the next catalogue build registers remove-ads as non-consumable
        /// again.
        /// </summary>
        public void ConsumeAllProducts()
        {
            foreach (var product in m_storeController.products.all)
            {
                m_storeController.ConfirmPendingPurchase(product);
                Debug.Log("IAPManager: Product consumed: " + product + " " + product.transactionID);
            }
            
            BrarimexCommon.MonoBehaviourSingleton<AdUnlockHandler>.get.SetNoAds(false);
            CanConsume = false;
        }

        public string ConstructProductName(string productName)
        {
            return iAPGameID + productName;
        }

        //@method
        //Initializes Unity IAP with the configured products.
        public void InitializePurchasing()
        {
            // Prevents a second store initialization when this is called again.
            if (IsInitialized()) { return; }
        
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            productsList = ConstructIAPProducts();

            foreach (var config in productsList)
            {
                builder.AddProduct(ConstructProductName(config.ID), config.TYPE);
                // Writes back the stored count, or 0 if it is missing, so the key exists; this key
                // uses the unprefixed config ID.
                PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + config.ID, PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + config.ID, 0));
            }

            // Asynchronous: the store later calls either OnInitialized or OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Remove-ads always comes first; while consuming is allowed it is registered with the same
        /// ID as a Consumable, otherwise with its own configured type.
        /// </summary>
        private List<IAPProductInfo> ConstructIAPProducts()
        {
            List<IAPProductInfo> configs = new List<IAPProductInfo>();

            if (CanConsume)
            {
                configs.Add(new IAPProductInfo
                {
                    ID = Common.Managers.IAP.RemoveAdsIAPProduct.productInfo.ID,
                    TYPE = ProductType.Consumable
                });
            }
            else
            {
                configs.Add(Common.Managers.IAP.RemoveAdsIAPProduct.productInfo);
            }

            if (additionalData != null)
            {
                configs.AddRange(additionalData);
            }

            return configs;
        }

        public void AddProductsToIAP(List<IAPProductInfo> toAdd)
        {
            additionalData.AddRange(toAdd);
        }

    
        /// <summary>
        /// Both fields are set together in OnInitialized.
        /// </summary>
        public bool IsInitialized()
        {
            return m_storeController != null && m_storeExtensionProvider != null;
        }

        //@method
        //a method called to buy an iap product
        //@param {IAPProductInfo} productInfo - the IAP we want to buy
        protected void BuyProduct(IAPProductInfo productInfo, string payload = null)
        {
            // Failures here are only logged; no onPurchaseFail event is raised.
            if (IsInitialized())
            {
                var product = m_storeController.products.WithID(ConstructProductName(productInfo.ID));
            
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("IAPManager: Purchasing product asychronously: '{0}'", product.definition.id));
                    if (payload == null)
                    {
                        Debug.Log("Initiate without payload");
                        m_storeController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.Log("Initiate with payload: "+payload);
                        m_storeController.InitiatePurchase(product, payload);
                    }

                    // Reported with the unprefixed ID right after the purchase starts, before its
                    // outcome is known.
                    Get<StatsManager>().PaymentInit(productInfo.ID);
                }
                else
                {
                    Debug.Log("IAPManager: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("IAPManager: BuyProductID FAIL. Not initialized.");
            }
        }
    
        /// <summary>
        /// Definitions are built from the additionalData IDs as stored, without
        /// ConstructProductName, and the remove-ads product is not included.
        /// </summary>
        public void RefreshCurrentProducts(Action onSuccess, Action<InitializationFailureReason> onError)
        {
            var toRefresh = new HashSet<ProductDefinition>();
            additionalData.ForEach(data=>
            {
                toRefresh.Add(new ProductDefinition(data.ID, data.TYPE));
            });
        
            m_storeController.FetchAdditionalProducts(toRefresh, onSuccess, onError);
        }
        //@method
        //a method called to restore the purchases on Apple platforms
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("IAPManager: RestorePurchases FAIL. Not initialized.");
                return;
            }

            // Restoring is attempted only on iOS and macOS players; other platforms just log.
            if (Application.platform == RuntimePlatform.IPhonePlayer || 
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                Debug.Log("IAPManager: RestorePurchases started ...");

                var apple = m_storeExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) => {
                    Debug.Log("IAPManager: RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            else
            {
                Debug.Log("IAPManager: RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            }
        }

        /// <summary>
        /// Stores the controller and extensions, then applies ownership for each product holding a
        /// receipt before raising the success event.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_storeController = controller;
            m_storeExtensionProvider = extensions;

            foreach (var product in m_storeController.products.all)
            {
                // A consumable with a receipt has its count raised by 1 on each initialization
                // that sees that receipt.
                if (m_storeController.products.WithID(product.definition.id).hasReceipt)
                {
                    SetPlayerPrefsDependsOfProductType(product);
                }
            }

            Debug.Log("IAPManager: OnInitialized ended");
            OnInitializationSuccesful();
        }
    
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("IAPManager: OnInitializeFailed InitializationFailureReason:" + error);
            OnInitializationFail();
        }
    
        /// <summary>
        /// Checks the receipt against the Google Play and Apple tangle data and the bundle
        /// identifier; an invalid receipt unlocks nothing and raises no event.
        /// </summary>
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool validPurchase = true; 

            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), VersionDependend.applicationBundleIdentifier);
            {

                try
                {
                    validator.Validate(args.purchasedProduct.receipt);
                    Debug.Log(string.Format("IAPManager: ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

                
                }
                catch (IAPSecurityException ex) {
                    Debug.Log("IAPManager: Invalid receipt, not unlocking content! Error: " + ex.Message + " / " + ex);
                    validPurchase = false;
                }

                if (validPurchase)
                {
                    Get<OneSignalManager>().AddTag("player.paying", "paying");
                    SetPlayerPrefsDependsOfProductType(args.purchasedProduct);
                    // Strips the prefix for stats, for example "Foo.noads" becomes "noads";
                    // Replace removes every occurrence.
                    Get<StatsManager>().PaymentSuccess(args.purchasedProduct.definition.id.Replace(iAPGameID, ""));
                    
                    OnPurchaseSuccesfull(new ProductEvent(args.purchasedProduct));
                }
                // Returned even for invalid receipts, which tells Unity IAP the transaction is
                // finished, so it is not delivered again.
                return PurchaseProcessingResult.Complete;
            }
        }


        public virtual void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("IAPManager: OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
            OnPurchaseFail(new FailEvent(product, failureReason.ToString()));
        }

        /// <summary>
        /// The key uses the prefixed store ID; a non-consumable is set to 1, a consumable is raised
        /// by 1, and any other product type changes nothing.
        /// </summary>
        public void SetPlayerPrefsDependsOfProductType(Product product)
        {
            if (product.definition.type == ProductType.NonConsumable)
            {
                PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + product.definition.id, 1);
            }
            else if (product.definition.type == ProductType.Consumable)
            {
                PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + product.definition.id, 
                    PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + product.definition.id, 0) + 1);
            }
        }

        public void SetAmountOfOwnedProductInPlayerPrefs(string productId, int amount)
        {
            // Takes the unprefixed ID and adds the game prefix itself.
            PlayerPrefs.SetInt(OWNED_IAP_PREFS_KEY + ConstructProductName(productId), amount);
        }

        public int AmountOfOwnedProduct(string productId)
        {
            return PlayerPrefs.GetInt(OWNED_IAP_PREFS_KEY + ConstructProductName(productId), 0);
        }

        public int AmountOfOwnedProduct(IAPProductInfo info)
        {
            return AmountOfOwnedProduct(info.ID);
        }

        /// <summary>
        /// True when the stored count is above zero.
        /// </summary>
        public bool IsProductOwned(string productId)
        {
            return AmountOfOwnedProduct(productId) > 0;
        }
    
        public bool IsProductOwned(IAPProductInfo info)
        {
            return AmountOfOwnedProduct(info) > 0;
        }
    
        /// <summary>
        /// Public purchase entry point that subclasses implement, typically on top of BuyProduct.
        /// </summary>
        public abstract void Buy (IAPProductInfo productInfo, string source, Action<Response> OnSuccess = null, Action<string> OnFail = null);
    }
}
