/*
 * Connects the game to the Facebook SDK. It initializes the SDK with the configured app ID,
 * reports app activation, optionally logs in to obtain a player ID, and sends purchase and
 * ad-attempt events as analytics. Init must run first, and it subscribes OnIAP to the IAP
 * manager's success event when logIAP is set. The userID field is filled later by the login
 * callback and read by GetPlayerID. Returning from a pause re-reports activation, or retries
 * initialization if the SDK is not yet initialized.
 */
using System.Collections.Generic;
using Facebook.Unity;

using UnityEngine;
using UnityEngine.Purchasing;

namespace Common.Managers
{
    public class FacebookManager : Manager
    {
        private string userID = "";

        public string appID;
        public bool attemptToLogin;
        public bool logIAP;

        public override void Init()
        {
            // An empty app ID skips both SDK setup and the purchase subscription, so no Facebook
            // events are sent.
            if (string.IsNullOrEmpty(appID))
            {
                Debug.LogWarning("Facebook App ID empty!");
                return;
            }
            TryToInit();
            if (logIAP) Get<AbstractIAPManager>().onPurchaseSuccesful += OnIAP;
        }

        private void TryToInit()
        {
            // ActivateApp and the login run only inside the init-completion callback, because both
            // need an initialized SDK.
            FB.Init(appID, null, true, true, true, false, true, null, "en_US", null, () =>
            {
                FB.ActivateApp();
                if (attemptToLogin) FB.LogInWithReadPermissions(new List<string>() {"public_profile"}, result =>
                {
                    // A failed or empty login result leaves userID empty, except in the editor,
                    // where a fixed placeholder ID is set.
                    if (result != null && result.AccessToken != null)
                    {
                        userID = result.AccessToken.UserId;
                    }
                    else if (Application.isEditor)
                    {
                        userID = "debugFacebookID";
                    }
                });
            });
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Acts only on resume, when pauseStatus is false, not when the app is being paused.
            if (!pauseStatus)
            {
                if (FB.IsInitialized) FB.ActivateApp();
                else TryToInit();
            }
        }

        public void LogIAP()
        {
        }

        public void OnIAP(object sender, AbstractIAPManager.ProductEvent productEvent)
        {
            Debug.Log("FB LogPurchase");
            var product = productEvent.product;
            // Purchase events without a product are ignored.
            if (product == null) return;
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["id"] = product.definition.id;
            // The price is converted from decimal to double to float to fit LogPurchase. The
            // product id is attached as a parameter.
            FB.LogPurchase((float)(double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, parameters);
        }

        public void LogAdAttempt(string type, string network)
        {
            // Starts initialization if needed; the event below is sent in either case.
            if (!FB.IsInitialized) TryToInit();
            Debug.LogWarning("Facebook App Init 3: " + FB.IsInitialized + " logged: " + FB.IsLoggedIn);
            var parameters = new Dictionary<string, object>();
            parameters["type"] = type;
            parameters["network"] = network;
            FB.LogAppEvent("AdAttempt", 1, parameters);
        }

        public string GetPlayerID()
        {
            // Callers always get a non-empty string.
            if (!string.IsNullOrEmpty(userID)) return userID;
            return "not-logged-in";
        }
    }
}
