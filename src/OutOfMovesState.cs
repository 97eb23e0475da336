/*
 * Shows the out-of-moves pop-up from an OutOfMovesStateStartParameter: header and button texts,
 * goal content, a translated moves label and one plus marker per earlier purchase, up to two. The
 * main button sets a flag, runs the optional action and fires "Hide". When the animator enters
 * "Hidden", the state pops and onAnimationFinish receives that flag. The cancel button goes
 * straight to onCancel.
 */
using System;
using Common.Managers;
using Common.Managers.States;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class OutOfMovesStateStartParameter : StartParameter
{
    public string headerText;
    public string buttonText;
    public Action action;
    public Action<bool> onAnimationFinish; 
    public Action onCancel;
    public bool initial;
    public bool showAddMoves;
    public LevelDesign design;
    /// <summary>
    /// Count of earlier move purchases; it drives the goal content and the plus markers.
    /// </summary>
    public int timesBought;
}

public class OutOfMovesState : HomeDesignState<OutOfMovesStateConnector>
{
    public GameObject plus;
    OutOfMovesStateStartParameter startParam;
    /// <summary>
    /// Reset at each start and set only by the main button; AnimatorBehavior reads it when the
    /// animator reaches "Hidden".
    /// </summary>
    bool buttonClicked = false;
    
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        startParam = startParameter as OutOfMovesStateStartParameter;
        buttonClicked = false;
        connector.headerText.text = startParam.headerText;
        connector.buttonText.text = startParam.buttonText;
            
        connector.GetComponent<Animator>().SetTrigger("Show");
        connector.gameObject.AddStateMachineObserableEnter(state =>{
            AnimatorBehavior(state.StateInfo);
        });

        connector.mainButton.AddClickListener(() =>{
            buttonClicked = true;
            if (startParam.action != null)
                startParam.action();
            Hide();
        });
        connector.cancelButton.AddClickListener(startParam.onCancel);
        // The goal content receives initial, showAddMoves, design and timesBought unchanged.
        connector.goalContent.Init(startParam.initial, startParam.showAddMoves, startParam.design, startParam.timesBought);

        // The minigame model's buyMovementMoves value is inserted into the translated "{0} moves"
        // text.
        connector.movesText.text = string.Format(Manager.Get<TranslationsManager>().GetText("add.moves", "{0} moves"), Manager.Get<ModelManager>().minigame.buyMovementMoves);

        // Clamping caps the markers at two and gives none for negative counts: timesBought 3 gives
        // 2, and -1 gives 0.
        var count = Mathf.Clamp(startParam.timesBought, 0, 2);
        for (int i = 0; i < count; i++) {
            Instantiate(plus, connector.pluses.transform);
        }
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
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
