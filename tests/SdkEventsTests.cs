/*
 * Waits for the home screen and an initialized store, then checks the launch log lines. It then
 * sets the store to pay the next purchase and buys one pack through RemoteValidationIAPManager.
 * Once the callback fires, it reads both purchase events from EngineHost.Logs.
 */
using Common.Managers;
using Common.Managers.IAP;
using States;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The Facebook and AppsFlyer events of the start (launch) and of a paid purchase, through their
/// stand-ins' log.
/// </summary>
public class SdkEventsTests : StartedGame
{
	[Fact]
	public void TheLaunchAndAPaidPurchaseReachFacebookAndAppsFlyer()
	{
		// The price string, currency code and 4.99 amount given here are the values both purchase
		// log lines below must carry.
		FakeStore.Metadata["hard.currency.01"] = new ProductMetadata("$4.99", "Diamonds", "", "USD", 4.99m);
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser && Manager.Get<IAPManager>().IsInitialized()), "no home screen");
		Assert.Contains("FB.ActivateApp", EngineHost.Logs);
		Assert.Contains("AppsFlyer: app launch", EngineHost.Logs);

		FakeStore.PayNextPurchase = true;
		var iap = Manager.Get<RemoteValidationIAPManager>();
		bool paid = false;
		// The callback only raises a flag, and RunUntil drives play until it flips, so completion
		// is never assumed at the call.
		iap.Buy(iap.GetProductInfo("hard.currency.01"), "test", response => paid = true);
		Assert.True(CommonScene.RunUntil(() => paid), "the purchase did not go through");
		Assert.Contains("AppsFlyer: event af_purchase {af_currency=USD, af_revenue=4.99, af_quantity=1}", EngineHost.Logs);
		Assert.Contains("FB.LogPurchase 4.99 USD {id=hard.currency.01}", EngineHost.Logs);
	}
}
