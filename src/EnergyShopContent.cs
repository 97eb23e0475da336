/*
 * Builds the energy shop page by widening its parent to a fixed width and setting up two buy
 * buttons paid in hard currency, one that refills energy and one that grants infinite energy. Each
 * button's callback tries the purchase, reports it to match stats, applies the energy change and
 * asks the connector to refresh its energy timers. A failed purchase opens the no-diamonds dialog
 * instead. The refill button is shown only while energy is below its maximum.
 */
using Common.Managers;
using UnityEngine;

public class EnergyShopContent : ShopContent
{
    public float                size = 230f;
    public LifeShopItem         infinity;
    public LifeShopItem         refill;

    public override void Init(BookmarkShopConnector connector)
    {
        base.Init(connector);
        transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);

        refill.Initialize(Manager.Get<TranslationsManager>().GetText("shop.energy.refiil", "REFILL"), Manager.Get<ModelManager>().energy.energyCost.ToString(),
            delegate
            {
                if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(Manager.Get<ModelManager>().energy.energyCost))
                {
                    // The last stat value is computed before AddEnergy runs, so it is the energy
                    // the refill adds over the current amount: refillCount 5 with 2 current gives
                    // 3.
                    Singleton<MatchStatSender>.get.OnPackageBought("energy_refill_hc",
                        -Manager.Get<ModelManager>().energy.energyCost,
                        Manager.Get<ModelManager>().energy.refillCount - Manager.Get<EnergyManager>().currentEnergy.Value);
                    Manager.Get<EnergyManager>().AddEnergy(Manager.Get<ModelManager>().energy.refillCount);
                    connector.UpdateEnergyTimers();
                    // Once bought, the refill button stays hidden until Init runs again.
                    refill.gameObject.SetActive(false);
                }
                else
                {
                    Manager.Get<ContentManager>().ShowNoDiamonds(delegate (bool value) { }, null);
                }
            });

        // infiniteEnergyTime is read as a number of seconds.
        System.TimeSpan t = System.TimeSpan.FromSeconds(Manager.Get<ModelManager>().energy.infiniteEnergyTime);
        // The whole length in hours is shown, e.g. 7200 seconds shows 2 and 37.5 hours 37.5.
        string customTimeToString = string.Format(Manager.Get<TranslationsManager>().GetText("shop.energy.infinity", "{0}hrs"), t.TotalHours);
        infinity.Initialize(customTimeToString, Manager.Get<ModelManager>().energy.infiniteEnergyCost.ToString(),
            delegate
            {
                if (Manager.Get<CurrencyManager>().TryToBuyHardCurrency(Manager.Get<ModelManager>().energy.infiniteEnergyCost))
                {
                    Singleton<MatchStatSender>.get.OnPackageBought("energy_infinity_hc", -Manager.Get<ModelManager>().energy.infiniteEnergyCost,
                        Manager.Get<ModelManager>().energy.refillCount - Manager.Get<EnergyManager>().currentEnergy.Value);
                    // Unlike refill, the infinity button stays visible after a purchase.
                    Manager.Get<EnergyManager>().SetInfiniteEnergy();
                    connector.UpdateEnergyTimers();
                }
                else
                {
                    Manager.Get<ContentManager>().ShowNoDiamonds(delegate (bool value) { }, null);
                }
            });

        refill.gameObject.SetActive(!Manager.Get<EnergyManager>().isEnergyMax());
    }
}
