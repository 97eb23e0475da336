/*
 * Opens the shop as a pushed state when in-app purchases are valid, and otherwise shows the
 * connection-error popup. On start it keeps the optional shop parameter, runs the base start, and
 * then hands the parameter to the connector and refreshes the energy indicators.
 */
using UnityEngine.UI;
using UnityEngine;
using Common.Managers;
using Common.Managers.States;

public class BookmarkShop : HomeDesignState<BookmarkShopConnector>
{
    private States.ShopStartParam actionsParam;

    public static void TryToOpenShop(States.ShopStartParam shopParam = null)
    {
        if (UtilScript.AreIAPValid())
        {
            Manager.Get<StateMachineManager>().PushState<BookmarkShop>(shopParam);
        }
        else
        {
            Manager.Get<ContentManager>().ShowNoInternetConnection((bool b) => { });
        }
    }

    public override void StartState(StartParameter startParameter)
    {
        // The as-cast yields null for any other parameter type; the connector accepts null and
        // then skips the close callback.
        actionsParam = startParameter as States.ShopStartParam;
        base.StartState(startParameter);
        connector.Init(actionsParam);
        connector.UpdateEnergyTimers();
    }
}
