using System;
using Common.Managers.IAP;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shop tile for a premium-currency pack. It shows the amount and localized price, and runs a
/// purchase with a 15-second fallback.
/// </summary>
public class HCShopItem : ShopItem
{
    public TextMeshProUGUI hcCount;

    public MultipleText priceText;

    public Button buyButton;

    public override void Init(IAPModel.Package package, string source, Action onStart, Action onFinish, Action onSuccess = null, bool setColors = true)
    {
        base.Init(package, source, onStart, onFinish);

        if(hcCount)
        {
            hcCount.SetText(string.Format("{0}", package.content["HC"]));
        }
        
        if(priceText)
        {
            priceText.SetText(string.Format(Common.Managers.Manager.Get<Common.Managers.TranslationsManager>().GetText("shop.buy", "BUY {0}"), GetIAPInformation(package.iapId)));
        }

        var remoteIAPManager = Common.Managers.Manager.Get<Common.Managers.IAP.RemoteValidationIAPManager>();

        // Shared by every click on this tile. Set by a successful purchase and cleared at each
        // click, so it silences no later click's timeout.
        var packageGranted = false;

        buyButton.AddClickListener(() =>
        {
            onStart();
            packageGranted = false;

            // Per click. Cleared by either callback so that a late timer does not call onFinish a
            // second time, and by the timer so that a late callback does not.
            var shoudFireTimer = true;

            // If neither callback arrives within 15 seconds, the purchase UI is closed and the
            // no-internet dialog is shown.
            Observable.Timer(TimeSpan.FromSeconds(15)).Subscribe(l=>
            {
                if(!packageGranted && shoudFireTimer)
                {
                    shoudFireTimer = false;
                    onFinish();
                    Common.Managers.Manager.Get<ContentManager>().ShowNoInternetConnection(b=>{});
                }
            });

            Common.Managers.Manager.Get<Common.Managers.IAP.RemoteValidationIAPManager>().Buy(remoteIAPManager.GetProductInfo(package.iapId), source, response=>
            {
                if (shoudFireTimer)
                    onFinish();
                // Set before granting so a timer firing afterwards stays silent.
                packageGranted = true;
                shoudFireTimer = false;
                GrantPackage(package);
            }, error=>
            {
                if (shoudFireTimer)
                    onFinish();
                shoudFireTimer = false;
                Debug.LogError(error);
            });
        });
    }
}
