/*
 * A state bound to the BuyClappsConnector UI; its InitConnector only defers to the base version.
 */
using Common.Managers;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace States
{
    public class BuyClappsState : HomeDesignState<BuyClappsConnector>
    {

        protected override void InitConnector()
        {
            base.InitConnector();
        }
    }
}
