/*
 * Drives the status panel of the current minigame session: the level label, localized captions, a
 * move counter animated on each change, and the goal counters placed under the goal panel. Calling
 * Init again first destroys the counters from the previous call. Counter completions reach the
 * Init callback with a value of 1. GetUnfinishedGoals reports the completion percent of each goal
 * that is not yet complete.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MinigameStatusPanel : MonoBehaviour
{
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI movesTxt;
    public TextMeshProUGUI goalTxt;
    public TextMeshProUGUI movesCount;
    public Animator moveAnimator;
    public Transform goalPanel;
    public TextMeshProUGUI boosterName;
    public GameObject boosterDescription;
    public Image boosterIcon;

    /// <summary>
    /// Counter objects made by the last Init. It is null until the first Init, which
    /// DestroyPrevious relies on.
    /// </summary>
    private List<GameObject> createdTargets;
    private Action<string,float> onGoalComplete;
    private List<ILevelGoal> goals;

    public void Init(Action<string,float> onGoalComplete)
    {
        this.onGoalComplete = onGoalComplete;

        DestroyPrevious();

        createdTargets = new List<GameObject>();
        levelName.SetText(string.Format(Manager.Get<TranslationsManager>().GetText("minigame.level", "LEVEL {0}"), Manager.Get<MinigameManager>().GetLevelNumberToShow()));

        if(movesTxt)
        {
            movesTxt.SetText(Manager.Get<TranslationsManager>().GetText("minigame.move", "Move"));
        }

        if(goalTxt)
        {
            goalTxt.SetText(Manager.Get<TranslationsManager>().GetText("minigame.goal", "Goal"));
        }


        if (SessionInfo.current != null)
        {
            // AddTo disposes this subscription together with the panel's GameObject.
            SessionInfo.current.movesEvent.Subscribe(i =>
            {
                if(movesCount)
                {
                    movesCount.SetText(i.ToString());
                }

                // Below 20% of the design's move count the important bump plays. With 30 moves the
                // threshold is 6, so any count under 6 triggers it.
                if (i < SessionInfo.current.design.movesCount * .2f)
                {
                    moveAnimator.SetBool("bounce", true);
                    moveAnimator.SetTrigger("BumpImportant");
                }
                else
                {
                    moveAnimator.SetTrigger("Bump");
                }

            }).AddTo(gameObject);

            goals = SessionInfo.current.GetGoals();
            foreach (var item in goals)
            {
                var counters = item.GetCurrentCounters(SessionInfo.current);
                foreach (var itemCounter in counters)
                {
                    // Each counter is reparented under the goal panel with its scale and position
                    // reset. It is then wired to report completion, subscribed to its goal, and
                    // recorded for destruction on the next Init.
                    itemCounter.transform.SetParent(goalPanel);
                    itemCounter.transform.localScale = Vector3.one;
                    itemCounter.transform.localPosition = Vector3.zero;
                    itemCounter.onGoalComplete = OnGoalComplete;
                    item.SubscribeToUpdate(itemCounter);
                    item.ForceUpdateCounters();
                    item.ShowValue(itemCounter);
                    createdTargets.Add(itemCounter.gameObject);
                }
            }
        }
    }
    
    private void OnGoalComplete(string goalName)
    {
        onGoalComplete(goalName, 1f);
    }

    private void BoosterReminder(int move)
    {
    }

    private void DestroyPrevious()
    {
        if(createdTargets != null)
        {
            createdTargets.ForEach(goal => Destroy(goal));
        }
    }

    public void EnableBooster(bool enable, string booster = "")
    {
        if(enable)
        {
            if( boosterName)
            {
                // The title is wrapped in a TextMesh Pro color tag. When enable is false, nothing
                // in this method resets the booster fields.
                boosterName.SetText(string.Format("<#FF70AD> {0} </color>", Manager.Get<BoosterManager>().GetBoosterTitle(booster)));
            }

            var boosterDesc = boosterDescription.GetComponentInChildren<TextMeshProUGUI>();
            if (boosterDesc)
            {
                boosterDesc.SetText(Manager.Get<BoosterManager>().GetBoosterDescription(booster));
            }

            boosterIcon.sprite = Manager.Get<BoosterManager>().GetBoosterIcon(booster);
        }
    }

    public Dictionary<string, float> GetUnfinishedGoals()
    {
        var goalPercent = new Dictionary<string, float>();

        // This needs an active session, unlike Init, which skips goal setup when there is none. It
        // also refreshes the cached goal list.
        goals = SessionInfo.current.GetGoals();
        foreach (var goal in goals )
        {
            if(!goal.IsComplete())
            {
                // Goal names are used as keys, so two unfinished goals with the same name make Add
                // throw.
                goalPercent.Add(goal.GetGoalName(), goal.GetCompletionPercent());
            }
        }

        return goalPercent;
    }
}
