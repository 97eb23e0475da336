/*
 * Runs the passive-booster selection popup as a state. StartState fills the booster list for the
 * level, wires the main button to play the Hide animation, and subscribes to animator state
 * entries on the connector. Every entered animator state reports the current selection through
 * onBoostersSelected. Entering Hidden also pops this state and tells onAnimationFinish whether the
 * main button was clicked.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using States;

public class PassiveBoostersPopup : HomeDesignState<PassiveBoostersPopupConnector>
{
    public class PassiveBoostersPopupParam : StartParameter
    {
        public int level;
        public Action<bool>
            onAnimationFinish;
        public Action onCancel;
        public MinigameType minigameType;
        public List<IBooster>
            passiveBoosters;
        public Action <List<IBooster>> onBoostersSelected; // возвращает выбранные бустеры
    }

    private PassiveBoostersPopupParam startParam;
    private bool buttonClicked;

    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
         startParam = startParameter as PassiveBoostersPopupParam;
        connector.passiveBoostersContent.Init(startParam.level, startParam.passiveBoosters);
        // Reset on each start, so the flag reports true only for a click made during this showing.
        buttonClicked = false;
        connector.Init(startParam);
        connector.mainButton.AddClickListener(() => {
            // The first click clears the button's listeners, so later clicks trigger nothing.
            connector.mainButton.onClick.RemoveAllListeners();
            buttonClicked = true;
            Hide();
        });
        connector.GetComponent<Animator>().SetTrigger("Show");
        connector.gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));
        connector.transform.SetAsLastSibling();
    }

    public override void UnfreezeState()
    {
        base.UnfreezeState();
        connector.gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
        // This runs for every entered animator state, not only Hidden, so onBoostersSelected can
        // fire several times per popup.
        startParam.onBoostersSelected(connector.passiveBoostersContent.GetSelectedBoosters());
        if (info.IsName("Hidden"))
        {
            Manager.Get<StateMachineManager>().PopState();
            if (startParam.onAnimationFinish != null)
                startParam.onAnimationFinish(buttonClicked);
        }
    }

    public void Hide()
    {
        connector.GetComponent<Animator>().SetTrigger("Hide");
    }
}
