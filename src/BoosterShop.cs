/*
 * Popup that lists purchase packages for one booster and pays for them in hard currency. Init sets
 * the title and close handler and stores the finish callback. It then builds one item per offer
 * found under the booster's GameObject name; a null offer list leaves the popup empty. A purchase
 * with enough currency deducts the cost, adds the boosters, sends a stat and closes. Otherwise the
 * no-diamonds screen is shown and the popup stays open.
 */
using Common.Managers;
using Common.Managers.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class BoosterShop : MonoBehaviour
{
    public GameObject boosterItemPrefab;
	public Transform boosterParent;
    public Button closeButton;
    public MultipleText titleText;

    protected System.Action onFinish = null;

    public virtual void Init(IBooster boosterToSell, System.Action onFinish)
    {       
       
        // The second argument is the text used when the key has no translation.
        titleText.text = Manager.Get<TranslationsManager>().GetText("buy.boosters", "BUY BOOSTERS");

        closeButton.AddClickListener(CloseWindow);

        this.onFinish = onFinish;

        var packages = Manager.Get<ModelManager>().iap.GetBoosterOffers(boosterToSell.gameObject.name);

        if (packages == null) return;

        foreach (var bp in packages)
            CreatePackageItem(boosterToSell,bp);
    }


    protected virtual void CreatePackageItem(IBooster boosterToSell, IAPModel.BoosterPackage boosterPackage)
    {
        GameObject gm = Instantiate(boosterItemPrefab, Vector3.zero, Quaternion.identity, boosterParent);
        gm.transform.localPosition = Vector3.zero;
        // Each lambda captures its own package's count and cost, so every item buys exactly the
        // package it displays.
        gm.GetComponent<BoosterShopItem>().InitBooster(boosterToSell, () => { BuyAction(boosterToSell, boosterPackage.count, boosterPackage.cost);},
            boosterPackage.count, boosterPackage.cost);
    }

    protected void BuyAction(IBooster boosterToSell, int boosterCount, int boosterCost) {

        // Currency is checked before spending, so the booster is only granted when the cost can be
        // covered.
        if (Manager.Get<CurrencyManager>().HaveEnoughHardCurrency(boosterCost)) {

            Manager.Get<CurrencyManager>().TryToBuyHardCurrency(boosterCost, false);
            Manager.Get<BoosterManager>().AddBooster(boosterToSell.gameObject.name, boosterCount);
            
            SendBoosterBoughtStat(boosterToSell.gameObject.name, boosterCount, boosterCost);

            CloseWindow();
        } else
            Manager.Get<ContentManager>().ShowNoDiamonds(null,
                new global::States.ShopStartParam(Manager.Get<Common.Managers.StateMachineManager>().PopState),true);
    }

    private void SendBoosterBoughtStat(string boosterName, int boosterAmount, int cost) {
        // Stat data comes from the current Minigame state when there is one, otherwise from the
        // static level design info.
        var minigame = Manager.Get<Common.Managers.StateMachineManager>().currentState as global::States.Minigame;
        
        StatInformation statInformation = null;
        
        if (minigame == null) {
            statInformation = LevelDesign.GetStatInfoStatic();
        }
        else {
            statInformation = minigame.GetStatInfo();
        }
        
        Singleton<MatchStatSender>.get.BoosterBought(
            statInformation.roomName,
            statInformation.designName,
            statInformation.desingNumber,
            statInformation.movesMax,
            statInformation.movesCurrent,
            statInformation.adShown,
            boosterName,
            boosterAmount,
            cost
        );
    }

    public void CloseWindow()
    {
        // The callback runs before Destroy, whether the popup closes after a purchase or from the
        // close button.
        if (onFinish != null)
            onFinish();

        Destroy(gameObject);
    }
}
