/*
 * Shop entry for an in-app purchase package. Init hides the item when the package or its content
 * is null. Otherwise it runs the base ShopItem setup and builds booster icons and the currency and
 * life rows. When setColors is set it also applies colors and the badge. It then labels the button
 * with a price string and registers the click. A click starts a purchase through
 * RemoteValidationIAPManager together with a 15 second timer. Whichever of success, error or
 * timeout comes first calls onFinish, so each click's wait ends exactly once. Success also runs
 * onSuccess and GrantPackage.
 */
using Common;
using Common.Managers;
using Common.Managers.IAP;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PackageShopItem : ShopItem
{
    public Transform passiveBoosterParent;
    public Transform activeBoosterParent;
    public GameObject boosterIcon;

    public Image header;
    public Image mainBody;
    public MultipleText headerTittle;

    public Button button;

    public MultipleText buttonText;

    public TextMeshProUGUI hcText;
    public TextMeshProUGUI infiniteLifeText;

    public GameObject hcItem;
    public GameObject infiniteLifeItem;

    public TextComponentProvider activeBoostersCount;
    public TextComponentProvider passiveBoosterCount;

    public GameObject badgeObject;
    public TextMeshProUGUI badgeText;

    public GameObject priceDropObj;
    public TextMeshProUGUI priceDropText;

    /// <summary>
    /// Set after a successful purchase and cleared at each click, so it silences no later click's
    /// timeout.
    /// </summary>
    bool packageGranted = false;
    public override void Init(IAPModel.Package package, string source, System.Action onStart, System.Action onFinish, System.Action onSuccess = null, bool setColors = true)
    {
        if (package == null || package.content == null)
        {
            gameObject.SetActive(false);
            return;
        }
        // The base always receives null for onSuccess and true for setColors, whatever was passed
        // in. onSuccess is instead captured by the click handler and called from the purchase
        // success callback.
        base.Init(package, source, onStart, onFinish, null, true);
        CreateItems(package);
        if (setColors)
        {
            SetColors(package);
            SetBadge(package);
        }

        // The label comes from a MultipleText among the button's children. It is formatted from
        // the translated "BUY {0}" pattern with GetIAPInformation for the package's IAP id.
        var buttonT = button.GetComponentInChildren<MultipleText>();
        if (buttonT != null)
        {
            buttonT.SetText(string.Format(Manager.Get<TranslationsManager>().GetText("shop.buy", "BUY {0}"), GetIAPInformation(package.iapId)));
        }
        else
        {
            Debug.LogError("no button text");
        }
        button.AddClickListener(delegate
        {
            OnClick(package, onStart, onFinish, onSuccess);
        }, true);
        SetPriceDrop(package);
    }

    private void SetColors(IAPModel.Package package)
    {
        if (headerTittle != null)
            headerTittle.SetText(package.GetTitleTranslation());
        if (header != null)
            header.color = package.headerColor;
        mainBody.color = package.backgroundColor;
    }

    void OnClick(IAPModel.Package package, System.Action onStart, System.Action onFinish, System.Action onSuccess)
    {
        var manager = Manager.Get<RemoteValidationIAPManager>();
        // onStart runs once per click; the paths below guarantee at most one matching onFinish.
        onStart();
        packageGranted = false;
        // This flag belongs to one click. Either purchase callback clears it, so that click's
        // timeout then does nothing; the timeout clears it too, so a late callback does not end
        // the wait a second time.
        bool shoudFireTimer = true;
        // The timer emits once after 15 seconds and fires even after a purchase completes. By then
        // one of the flags has already turned its body into a no-op.
        Observable.Timer(System.TimeSpan.FromSeconds(15.0f)).Subscribe(l =>
        {
            if (!packageGranted &&shoudFireTimer)
            {
                shoudFireTimer = false;
                onFinish();
                Manager.Get<ContentManager>().ShowNoInternetConnection(b => { });
            }

        });
        // The product info is looked up by the package's IAP id and passed together with the
        // inherited source value.
        Manager.Get<RemoteValidationIAPManager>().Buy(manager.GetProductInfo(package.iapId), source,response=> {
            if (onSuccess != null)
            {
                onSuccess();
            }
            if (shoudFireTimer)
                onFinish();
            packageGranted = true;
            shoudFireTimer = false;
            // The flags are set before granting, so a timer that fires later does nothing.
            GrantPackage(package);
        },error=> {
            if (shoudFireTimer)
                onFinish();
            shoudFireTimer = false;
            Debug.LogError(error);
        });
    }

    void SetBadge(IAPModel.Package package)
    {
        if(badgeObject!=null)
            badgeObject.SetActive(package.badgeEnabled);
        if (badgeText != null)
        {
            badgeText.SetText(package.GetBadgeText()); 
        }
    }
    void SetPriceDrop(IAPModel.Package package)
    {
        if (priceDropObj != null)
            priceDropObj.SetActive(package.priceDropEnabled);
        if (priceDropText != null)
        {
            // Texts longer than 4 characters switch to midline-left alignment. For example, "-50%"
            // keeps the default alignment, while "-100%" is left aligned.
            if(package.GetPriceDropText().Length>4)
                priceDropText.alignment = TextAlignmentOptions.MidlineLeft;
            priceDropText.SetText(package.GetPriceDropText());
        }
    }
    void SetLifeItem(IAPModel.Package package)
    {
        // Content keys are the enum names. The INF_E value fills the "{0}h" pattern, so 24 shows
        // as "24h".
        if (package.content.ContainsKey(PackageContent.INF_E.ToString()))
        {
            var text = Manager.Get<TranslationsManager>().GetText("hours_item","{0}h");
            infiniteLifeItem.SetActive(true);
            if (infiniteLifeText)
                infiniteLifeText.SetText(string.Format(text, package.content[PackageContent.INF_E.ToString()].ToString()));
        }
        else
        {
            infiniteLifeItem.SetActive(false);
        }
    }
    void SetHCItem(IAPModel.Package package)
    {
        if (package.content.ContainsKey(PackageContent.HC.ToString()))
        {
            hcItem.SetActive(true);
            if (hcText)
                hcText.SetText(package.content[PackageContent.HC.ToString()].ToString());
        }
        else
        {
            hcItem.SetActive(false);
        }
    }
    void CreateItems(IAPModel.Package package)
    {
        // Each call returns a pair of the booster names (Key) and a total count (Value). A count
        // of 3 shows as "x3", and a count of 0 hides that group's parent.
        var activeBoosters = package.GetActiveBoosters();
        CreateBoosterItems(activeBoosters.Key, activeBoosterParent);
        activeBoostersCount.SetText(string.Format("x{0}", activeBoosters.Value));

        var passiveBoosters = package.GetPassiveBoosters();
        CreateBoosterItems(passiveBoosters.Key, passiveBoosterParent);
        passiveBoosterCount.SetText(string.Format("x{0}", passiveBoosters.Value));

        passiveBoosterParent.gameObject.SetActive(passiveBoosters.Value != 0);
        activeBoosterParent.gameObject.SetActive(activeBoosters.Value != 0);

        SetHCItem(package);
        SetLifeItem(package);
    }

    /// <summary>
    /// Each new icon is moved to first sibling, so icons appear in reverse list order. For example,
    /// ["a","b"] shows b before a, ahead of any children already there.
    /// </summary>
    void CreateBoosterItems(List<string> boosters, Transform parent)
    {
        foreach (var booster in boosters)
        {
            var item = GameObject.Instantiate(boosterIcon, parent);
            item.GetComponent<Image>().sprite = Manager.Get<BoosterManager>().GetBoosterIcon(booster);
            item.transform.localScale = Vector3.one;
            item.transform.SetAsFirstSibling();
        }
    }
}
