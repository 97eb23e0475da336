/*
 * Shows an update prompt with a translated header, body and button label, each with an English
 * default. The button opens the game's store page.
 */
using Common.Managers;
using Common.Managers.States;
using UnityEngine;

namespace States
{
    public class UpdateState : HomeDesignState<UpdateStateConnector>
    {
        public override void StartState(StartParameter startParameter)
        {
            base.StartState(startParameter);
            
            var translations = Manager.Get<TranslationsManager>();
            connector.button.AddClickListener(OnClick);
            connector.headerText.text = translations.GetText("update.header", "NEW UPDATE");
            connector.updateText.text = translations.GetText("update.text", "Please update the game in store");
            connector.updateButtonText.text = translations.GetText("update.button", "UPDATE");
        }

        private void OnClick()
        {
            // Application.OpenURL hands the store address to the platform, which opens it outside
            // the game.
            Application.OpenURL("https://play.google.com/store/apps/details?id=games.ixlenix.dollhouse.match.three.candy.home.design.king");
        }
    }
}
