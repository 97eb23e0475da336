/*
 * Shows the end-of-game screen. After the base start it fills both texts from translation keys
 * with English fallbacks, then makes the continue button pop the top state. Last, it has the
 * connector load its sprites.
 */
using UnityEngine;
using Common.Managers;
using Common.Managers.States;

namespace States {
public class EndGame : HomeDesignState<EndGameConnector> {

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        connector.endText.text = Manager.Get<TranslationsManager>().GetText("endgame.end",
            "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Aenean facilisis lacus eu turpis tincidunt, et.");
        connector.continueText.text = Manager.Get<TranslationsManager>().GetText("endgame.continue", "CONTINUE");
        
        connector.continueButton.AddClickListener(() =>
            Manager.Get<StateMachineManager>().PopState());

        connector.Init();
    }

}}
