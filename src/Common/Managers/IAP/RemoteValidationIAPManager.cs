/*
 * Buys products through the store while a remote server registers each payment and validates the
 * receipt before the purchase counts. Buy stores the caller's callbacks under the product id and
 * posts registerPayment; when that succeeds, BuyProduct starts the store purchase. ProcessPurchase
 * sends the store receipt to claimGoogleReceipt or claimAppleReceipt and leaves the transaction
 * pending. OnPurchase then confirms it, fires the stored callbacks and removes them. Every request
 * goes through the MakeRequest coroutine, which posts a form and returns a Context.
 */
using Common;
using Common.Utils;
using System.Collections;
using System.Collections.Generic;
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Common.Managers.IAP
{
    public class RemoteValidationIAPManager : AbstractIAPManager
    {
    	/// <summary>
    	/// Holds the failure handler of the most recent Buy. OnPurchaseFailed uses it, so a later
    	/// Buy replaces an earlier caller's handler.
    	/// </summary>
    	public Action<string> onFail;

        public override void Buy(IAPProductInfo productInfo, string source, Action<Response> OnSuccess = null, Action<string> OnFail = null)
        {
            // In the editor nothing is registered or bought. Success fires at once with a null
            // response and an event without a product.
            if (Application.isEditor)
            {
                if (OnSuccess != null)
                {
                    OnSuccess(null);
                }
                OnPurchaseSuccesfull(new ProductEvent(null));
                return;
            }
            onFail = OnFail;
            string productId = ConstructProductName(productInfo.ID);
            Debug.Log("RemoteValidationIAPManager.Buy() | productId: " + productId);

            // Since we only have one store controller but one manager per game
            // we need to make sure the store is ready and that the product we're trying
            // purchase is ours.
            if (m_storeController == null)
            {
                if (OnFail != null)
                {
                    OnFail("RemoteValidationIAPManager: System not ready");
                }
                // The callbacks are stored even though OnFail has already run. A later OnPurchase
                // for this product id can then still reach them.
                purchaseCallbacks[productId] = new PurchaseCallbacks
                {
                    onSuccess = OnSuccess,
                    onFailure = OnFail
                };
                return;
            }

            // For an unknown product id the call only logs. No callbacks are stored and OnFail is
            // not called.
            if (m_storeController.products.WithID(productId) == null)
            {
                Debug.LogError("RemoteValidationIAPManager.Buy() | requested product is null");
                return;
            }
            
            ProductMetadata metadata = m_storeController.products.WithID(productId).metadata;

            purchaseCallbacks[productId] = new PurchaseCallbacks
            {
                onSuccess = OnSuccess,
                onFailure = OnFail
            };

            string gameName = Manager.Get<ConnectionInfoManager>().gameName;
            // Every platform other than Android is reported as apple. The price is sent below in
            // minor units as a whole number: decimal.ToInt64 truncates, so 4.99 gives "499" and
            // 4.995 also gives "499".
            string provider = (Application.platform == RuntimePlatform.Android) ? "google" : "apple";

            // Json too simple to handle fractional values
            RegisterPayment(provider, PlayerId.GetId(), productId, decimal.ToInt64(metadata.localizedPrice * 100).ToString(), metadata.isoCurrencyCode, gameName, source, (context) => {

                // On success the registration response text goes to BuyProduct. On error it is
                // only logged, and the stored callbacks stay in place.
                if (context.error == null)
                {
                    Debug.Log("RemoteValidationIAPManager: Payment registered");
                    BuyProduct(productInfo, context.response);
                }
                else 
                {
                    Debug.LogError(context.error);
                }

            });
            
        }

        /// <summary>
        /// Calls the base handling first, then passes the failure reason's enum name to the latest
        /// Buy's handler.
        /// </summary>
        public override void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
        	base.OnPurchaseFailed(product, failureReason);

            if (onFail != null)
            {
                onFail(failureReason.ToString());
            }
        }

        public IAPProductInfo GetProductInfo(string iap)
        {
            // Matches by substring, so the first entry whose ID contains iap wins. For example,
            // "ads" would match "removeads".
            return additionalData.Find( item => item.ID.Contains(iap) );
        }

        /// <summary>
        /// Holds the result of one server request. MakeRequest sets either response or error.
        /// </summary>
        public class Context
        {
            public string response;
            public string error;
        }

        public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Product product = args.purchasedProduct;
            string gameName = Manager.Get<ConnectionInfoManager>().gameName;
            Action<Context> callback = (context) => OnPurchase(product, context);

            try
            {
                // The receipt JSON names the store and carries a payload. For Google Play the
                // payload is itself JSON holding the signed json and its signature.
                JObject receipt = JObject.Parse(product.receipt);
                string store = (string)receipt["Store"];
                string payload = (string)receipt["Payload"];

                if (store == "GooglePlay")
                {
                    JObject googlePayload = JObject.Parse(payload);
                    ClaimGoogleReceipt((string)googlePayload["json"], (string)googlePayload["signature"], gameName, callback);
                    // Pending leaves the transaction open until OnPurchase confirms it after the
                    // server replies.
                    return PurchaseProcessingResult.Pending;
                }

                if (store == "AppleAppStore")
                {
                    ClaimAppleReceipt(PlayerId.GetId(), product.definition.id, payload, product.metadata.isoCurrencyCode, gameName, callback);
                    return PurchaseProcessingResult.Pending;
                }

                Debug.LogError("RemoteValidationIAPManager: unsupported store: " + store);
            }
            catch (Exception e)
            {
                Debug.LogError("RemoteValidationIAPManager: could not read receipt: " + e.Message);
            }

            // An unsupported store or an unreadable receipt reaches OnPurchase as an error. That
            // still confirms a consumable and fires the failure callback.
            callback(new Context
            {
                response = null,
                error = "RemoteValidationIAPManager: Receipt could not be validated"
            });

            return PurchaseProcessingResult.Pending;
        }

        private void OnPurchase(Product product, Context context)
        {
            // Also we must consume product if it's our of ProductType consumble
            string productId = product.definition.id;

            // Consumables are confirmed before the result is checked, so they are finished even
            // when validation fails. Other product types are confirmed only after a successful
            // response.
            if (product.definition.type == ProductType.Consumable)
            {
            	Debug.Log("Try to consume product: " + product);
                m_storeController.ConfirmPendingPurchase(product);
            }

            if (context.error != null)
            {
                Debug.Log("Purchase error: " + context.error);

                if (purchaseCallbacks.ContainsKey(productId) && purchaseCallbacks[productId].onFailure != null)
                {
                    purchaseCallbacks[productId].onFailure(context.error);
                }
            }
            else
            {
                // A request that returned no error can still be refused by the server. The
                // decision comes from success in the body, and error_msg is forwarded on failure.
                Response response = context.response.Deserialize<Response>();
                if (response.success)
                {
                    if (purchaseCallbacks.ContainsKey(productId) && purchaseCallbacks[productId].onSuccess != null)
                    {
                        purchaseCallbacks[productId].onSuccess(response);
                    }

                    if (product.definition.type != ProductType.Consumable)
                    {
                        Debug.Log("Try to consume product: " + product);
                        m_storeController.ConfirmPendingPurchase(product);
                    }

                    SetPlayerPrefsDependsOfProductType(product);
                    OnPurchaseSuccesfull(new ProductEvent(product));
                }
                else
                {
                    Debug.Log("Purchase error: " + response.error_msg);

                    if (purchaseCallbacks.ContainsKey(productId) && purchaseCallbacks[productId].onFailure != null)
                    {
                        purchaseCallbacks[productId].onFailure(response.error_msg);
                    }
                }
            }
            
            // The entry is removed after every outcome, so each set of stored handlers fires at
            // most once.
            if (purchaseCallbacks.ContainsKey(productId))
            {
                purchaseCallbacks.Remove(productId);
            }
        }

        /// <summary>
        /// Registers the intended purchase with the server before the store purchase starts. Field
        /// names match what the registerPayment endpoint receives.
        /// </summary>
        private void RegisterPayment(string provider, string playerId, string productId, string price, string currency, string gameName, string source, Action<Context> callback)
        {
            var args = new Dictionary<string, string>()
                {
                    {"provider", provider},
                    {"playerId", playerId},
                    {"productId", productId},
                    {"price", price},
                    {"currency", currency},
                    {"gamename", gameName},
                    {"source", source}
                };
            StartCoroutine(MakeRequest("registerPayment", args, callback));
        }

        /// <summary>
        /// Sends Google's signed purchase data and signature together with this device's id.
        /// </summary>
        private void ClaimGoogleReceipt(string signedData, string signature, string gameName, Action<Context> callback)
        {
            var args = new Dictionary<string, string>()
                {
                    {"signedData", signedData},
                    {"signature", signature},
                    {"deviceId", PlayerId.GetId()},
                    {"gamename", gameName}
                };

            StartCoroutine(MakeRequest("claimGoogleReceipt", args, callback));
        }

        /// <summary>
        /// Sends the raw Apple receipt payload with the product and currency. The player id is sent
        /// as both playerId and deviceId.
        /// </summary>
        private void ClaimAppleReceipt(string playerId, string productId, string payload, string currency, string gameName, Action<Context> callback)
        {
            var args = new Dictionary<string, string>()
                {
                    {"playerId", playerId},
                    {"productId", productId},
                    {"payload", payload},
                    {"currency", currency},
                    {"gamename", gameName},
                    {"deviceId", PlayerId.GetId()}
                };

            StartCoroutine(MakeRequest("claimAppleReceipt", args, callback));
        }

        private string GetURL()
        {
            return Manager.Get<ConnectionInfoManager>().GetUrl("iap");
        }

        private IEnumerator MakeRequest(string method, Dictionary<string, string> args, Action<Context> callback)
        {
            Debug.Log("URL: " + GetURL() + "/game/" + method);
            // Starts from the shared basic form and adds each argument on top of it.
            WWWForm form = FormFactory.CreateBasicWWWForm();
            foreach (var pair in args)
            {
                // An empty value is logged but still added to the form.
                if (String.IsNullOrEmpty(pair.Value))
                {
                    Debug.LogError(String.Format("IAPManager error parsing values: value for key: {0} is empty!", pair.Key));
                }
                form.AddField(pair.Key, pair.Value);
            }

            WWW www = new WWW(GetURL() + "/game/" + method, form);
            yield return www;

            Context context = new Context();
            // A null or empty error counts as success, and the body text becomes the response.
            if (www.error == null || www.error == "")
            {
                context.response = www.text;
                Debug.Log("IAPManager Response: " + www.text);
            }
            else
            {
                context.error = www.error;
                Debug.Log("IAPManager Error: " + www.error);
            }
            callback(context);
        }

        private class PurchaseCallbacks
        {
            public Action<Response> onSuccess;
            public Action<string> onFailure;
        }

        private Dictionary<string, PurchaseCallbacks> purchaseCallbacks = new Dictionary<string, PurchaseCallbacks>();
    }
}
