/*
 * Binds the purchase dialog UI. Init shows the two counts and wires the close and buy buttons.
 * Each button first asks the state machine to pop the current state and then reports false (close)
 * or true (buy) to the caller.
 */
using Common.Managers;
using Common.Managers.States.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    public class BuyClappsConnector : UIConnector
    {
        public Button buyButton;
        public Button closeButton;
        public TextMeshProUGUI text;
        public TextMeshProUGUI hcCount;
        public TextMeshProUGUI clapsCount;

        public void Init(int hc, int claps, System.Action<bool> onFinish)
        {
            closeButton.AddClickListener(() => {
                Manager.Get<StateMachineManager>().PopState();
                // PopState is requested before onFinish runs, so the caller reacts after this
                // screen's removal was asked for.
                onFinish.Invoke(false);
            }, true);

            buyButton.AddClickListener(() =>
            {
                Manager.Get<StateMachineManager>().PopState();
                onFinish.Invoke(true);
            }, true);

            hcCount.SetText(hc.ToString());
            clapsCount.SetText(claps.ToString());
        }
    }
}
