/*
 * Opens the compact shop with an optional ShopStartParam and sets the "more offers" label from
 * translations, with an English default. If IAP is not valid, it pops itself after the no-internet
 * dialog closes.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class SmallShop : HomeDesignState<SmallShopConnector>
    {
        string keyMoreOffers = "shop.moreoffers";

        private ShopStartParam _actionsParam;
        public override void StartState(StartParameter startParameter)
        {
            _actionsParam = startParameter as ShopStartParam;
            
            base.StartState(startParameter);
            connector.Init(_actionsParam);
            
            connector.moreOffers.text = Manager.Get<TranslationsManager>().GetText(keyMoreOffers, "MORE OFFERS");
            
            if (!UtilScript.AreIAPValid())
            {
                Manager.Get<ContentManager>().ShowNoInternetConnection((b) => Manager.Get<StateMachineManager>().PopState());
            }
        }
    }
}
