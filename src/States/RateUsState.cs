using UnityEngine;
using Common.Managers.States;
using Common.Managers;
using States;

namespace States {
    /// <summary>
    /// State parent for rate us window
    /// </summary>
    public class RateUsState : HomeDesignState<RateUsStateConnector> {
        RateUsStateParameter rateUsStateParameter;

        public override void StartState(StartParameter parameter) {
            base.StartState(parameter);

            // The parameter must be a RateUsStateParameter. Otherwise this is null and both
            // buttons throw when onReturn is called.
            rateUsStateParameter = parameter as RateUsStateParameter;

            var translationsManager = Manager.Get<TranslationsManager>();
            connector.onApplyButtonClicked = OnApply;
            connector.onReturnButtonClicked = OnReturn;

            connector.title.text = translationsManager.GetText("rate.header", "DO YOU ENJOY OUR GAME?");
            connector.send.text = translationsManager.GetText("rate.button", "SEND STARS");

            connector.CreateStars();
        }
        /// <summary>
        /// Clean object and redirect to the play store
        /// </summary>
        /// <param name="starNo">Number of stars clicked</param>
        private void OnApply(int starNo) {
            // Opens the Play Store page for this app whatever starNo is.
            Application.OpenURL("market://details?id=" + Application.identifier);
            Manager.Get<ModelManager>().timeBasedRateUs.RatedAlready();
            // Pops the state before calling onReturn, while OnReturn calls onReturn first.
            Manager.Get<StateMachineManager>().PopState();
            rateUsStateParameter.onReturn();
        }
        /// <summary>
        /// State Parameter where the return action is stored
        /// </summary>
        public class RateUsStateParameter : StartParameter {
            public System.Action onReturn;
        }
        /// <summary>
        /// Close the state and run the action taken from the start parameter
        /// </summary>
        private void OnReturn() {
            rateUsStateParameter.onReturn();
            Manager.Get<StateMachineManager>().PopState();
        }
    }
}
