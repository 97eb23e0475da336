/*
 * Shows the retry popup as a state. StartState subscribes to animator state entries and fills
 * translated texts. It spawns a failed counter for each preview counter of the current session's
 * goals. It shows the bubble only when energy is not infinite. Retry plays the Hide animation;
 * entering Hidden then pops the state and passes true to onAnimationFinish.
 */
using Common.Managers.States;
using System;
using UnityEngine;
using Common.Managers;
using UniRx;
using UniRx.Triggers;
using System.Collections.Generic;
using TMPro;
using System.Linq;

/// <summary>
/// Arguments for RetryState: the level design whose goal info feeds the counters, plus the finish
/// and cancel callbacks.
/// </summary>
public class RetryStateStartParameter : StartParameter
{
    public LevelDesign design;
    public Action<bool> onAnimationFinish;
    public Action onCancel;
}

public class RetryState : HomeDesignState<RetryStateConnector>
{
    private RetryStateStartParameter retryStateStartParameter;
    private bool buttonClicked;
    public override void StartState(StartParameter startParameter)
    {
        base.StartState(startParameter);
        connector.gameObject.AddStateMachineObserableEnter(state => AnimatorBehavior(state.StateInfo));
        retryStateStartParameter = startParameter as RetryStateStartParameter;
        TranslationsManager trans = Manager.Get<TranslationsManager>();
        connector.headerText.text = trans.GetText("retry.header", "You lose!");
        connector.buttonText.text = trans.GetText("retry.play", "Retry");
        connector.goalsText.text = trans.GetText("retry.goals", "You lose!");
        connector.playButton.AddClickListener(() => 
        {
            buttonClicked = true; 
            Hide();        
        });
        connector.cancelButton.AddClickListener(() => 
        {
            // Cancel pops the state at once without the Hide animation, so onAnimationFinish is
            // not called on this path.
            Manager.Get<StateMachineManager>().PopState();
            retryStateStartParameter.onCancel();
        });
        SpawnLevelTargets();
        connector.bubble.SetActive(!Manager.Get<EnergyManager>().IsEnergyInfinite());
    }

    private void SpawnLevelTargets() 
    {
        List<TargetCounter> targetCounters = EmitCounters();
        foreach (TargetCounter counter in targetCounters)
        {
            counter.transform.SetParent(connector.panel);
            RectTransform rect = counter.GetComponent<RectTransform>();
            rect.localScale = Vector3.one;
            // After reparenting into the panel, each counter is set to unit scale at the panel's
            // origin before Fail is called on it.
            rect.transform.localPosition = Vector3.zero;
            counter.Fail();
        }
    }

    public List<TargetCounter> EmitCounters()
    {
        List<TargetCounter> result = new List<TargetCounter>();
        foreach (var goal in SessionInfo.current.GetGoals())
        {
            // Matches the session goal to the design's goal entry by content; goalInfo is the
            // default value when none matches and is passed on as is.
            LevelGoalInfo goalInfo = retryStateStartParameter.design.goals.FirstOrDefault(x => x.prefab.EqualContent(goal));
            // One goal can yield several counters, so the results are concatenated in goal order.
            result.AddRange(goal.GetPreviewCounters(goal, retryStateStartParameter.design, goalInfo, PreviewType.Current));
        }
        return result;
    }

    void AnimatorBehavior(AnimatorStateInfo info)
    {
        if (info.IsName("Hidden"))
        {
            Manager.Get<StateMachineManager>().PopState();
            if (retryStateStartParameter.onAnimationFinish != null)
                retryStateStartParameter.onAnimationFinish(buttonClicked);
        }
    }

    public void Hide()
    {
        connector.GetComponent<Animator>().SetTrigger("Hide");
    }
}
