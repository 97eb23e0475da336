/*
 * Extends BoosterShop so that each package adds two children under boosterParent: a booster icon
 * with its count, and a description label. One shared button and price label serve the offer. The
 * icon is drawn as enabled only when BoosterManager lists the booster among the passive boosters
 * enabled for MinigameManager's current level.
 */
using Common.Managers;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class BoosterShopWithDescription : BoosterShop
{
    public Button button;
    public BoosterDescriptionItem boosterDescription;
    public TextMeshProUGUI priceText;

    private const string diamondRichText = " <sprite=\"diamondIcon\" index=0>";

    protected override void CreatePackageItem(IBooster boosterToSell, IAPModel.BoosterPackage boosterPackage)
    {
        var go = Instantiate(boosterItemPrefab, Vector3.zero, Quaternion.identity, boosterParent);
        // Instantiating at a world position of zero need not put the child at the parent's origin,
        // so the local position is set to zero afterwards.
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<BoosterRepresentation>().Init(
            boosterToSell, boosterPackage.count, Manager.Get<BoosterManager>().GetEnabledPassiveBoosters(Manager.Get<MinigameManager>().currentData.currentLevel).Contains(boosterToSell));
        var goText = Instantiate(boosterDescription.gameObject, Vector3.zero, Quaternion.identity, boosterParent);
        goText.transform.localPosition = Vector3.zero;
        goText.GetComponent<BoosterDescriptionItem>().Init(GetBoosterDescription(boosterToSell));

        // The button and price text are shared: the last offer's listener replaces the earlier
        // ones, as its price does.
        button.AddClickListener(() => { BuyAction(boosterToSell, boosterPackage.count, boosterPackage.cost); }, true);
        priceText.text = boosterPackage.cost.ToString()+diamondRichText;
    }

    string GetBoosterDescription(IBooster booster)
    {
        // The booster's description is used as a format string, so a {0} in it is replaced by
        // booster.count.
        return string.Format(booster.GetDescription(), booster.count);
    }
}
