/*
 * Spawns short-lived UI overlays on one canvas. Each Show call clones a prefab as a canvas child
 * and initialises its content component with a small data object. Text and hard-currency overlays
 * play a Show trigger, get Hide after time seconds, and are destroyed after time plus timeToHide.
 * Goals overlays get only the destroy timer. Combo overlays are picked by which hit-count
 * breakpoint was crossed, and CancelCombos hides them all at once. The hint-loading instance is
 * remembered so that later goals overlays can be placed behind the other children.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Utils;
using UniRx;
using UnityEngine;

public class OverlayManager : Manager
{
    public Canvas overlayCanvas;
    /// <summary>
    /// Seconds an animated overlay stays shown before its Hide trigger; with timeToHide at its
    /// default of 0.5 s, the total lifetime is 2 + 0.5 = 2.5 s.
    /// </summary>
    public float time = 2f;
    public float timeToHide = .5f;

    public TextOverlayContent textOverlayContent;
    public HardCurrencyOverlayContent hardCurrencyOverlayContent;
    public HintLoadingOverlayContent hintLoadingOverlayContent;
    public GoalsOverlayContent goalsOverlayContent;

    public ComboOverlayContent comboContent;

    private HintLoadingOverlayContent hintLoadingOverlayContentInstance;

    /// <summary>
    /// Hit-count thresholds; comboTrigger must have an animator trigger name at every index that
    /// can be returned here, since ShowCombo indexes it with the breakpoint's position.
    /// </summary>
    public int[] comboBreakpoint;
    public string[] comboTrigger;

    public override void Init()
    {
    }

    private GameObject CreateOverlayContent(OverlayContent content)
    {
        // The clone is parented to the canvas so it draws in overlay space and so CancelCombos can
        // find it among the canvas children.
        return Instantiate(content.gameObject, overlayCanvas.transform);
    }

    public void ShowGoals(MinigameType type, List<ILevelGoal> goals, Action onOverlayEndedShowing)
    {
        var go = CreateOverlayContent(goalsOverlayContent);
        // The callback runs when the destroy timer fires, not when initialisation finishes; goals
        // overlays get no Show or Hide triggers.
        DestroyAfter(go, onOverlayEndedShowing);
        go.GetComponent<GoalsOverlayContent>().Init(new GoalsElements
        {
            type = type,
            goals = goals
        });

        // Once a hint-loading overlay has been shown and not destroyed (Unity compares destroyed
        // objects equal to null), the goals overlay becomes the first child and so draws behind
        // the others.
        if (hintLoadingOverlayContentInstance != null)
        {
            go.transform.SetAsFirstSibling();
        }
    }

    public void ShowTextOverlayContent(string text, Action onOverlayEndedShowing = null)
    {
        var go = CreateOverlayContent(textOverlayContent);
        InitDefaultAnimator(go);
        DestroyAfter(go, onOverlayEndedShowing);
        go.GetComponent<TextOverlayContent>().Init(new TextOverlayElements
        {
            text = text
        });
    }

    public void ShowHardCurrencyOverlayContent(string text, Sprite sprite, Action onOverlayEndedShowing)
    {
        var go = CreateOverlayContent(hardCurrencyOverlayContent);
        InitDefaultAnimator(go);
        DestroyAfter(go, onOverlayEndedShowing);
        go.GetComponent<HardCurrencyOverlayContent>().Init(new HardCurrencyOverlayElements
        {
            text = text,
            sprite = sprite
        });
    }

    public void ShowHintLoadingOverlayContent(HintLoadingOverlayContent.HintLoadingElements hintLoadingElements)
    {
        var go = CreateOverlayContent(hintLoadingOverlayContent);
        // Only the latest hint-loading instance is kept, and no destroy timer is scheduled for it
        // here.
        hintLoadingOverlayContentInstance = go.GetComponent<HintLoadingOverlayContent>();
        hintLoadingOverlayContentInstance.Init(hintLoadingElements);
    }

    public void ShowCombo(HitCounter counter, Action onShowCombo)
    {
        var index = GetIndexOfAnimation(counter);
        // No overlay is created when no breakpoint was crossed; no destroy timer is scheduled for
        // combo content here.
        if (index != null)
        {
            CreateOverlayContent(comboContent).GetComponent<ComboOverlayContent>().Init(new ComboElements
            {
                trigger = comboTrigger[index.Value],
                onShowCombo = onShowCombo
            });
        }
    }

    /// <summary>
    /// Returns the index of the last breakpoint, in array order, with old &lt; breakpoint &lt;=
    /// new, or null if there is none. Example: breakpoints {3, 6, 10}, old 2, new 7: indices 0 and
    /// 1 match, so 1 is returned. A jump that starts at or above a breakpoint, such as old 6 and
    /// new 9, crosses nothing.
    /// </summary>
    private int? GetIndexOfAnimation(HitCounter counter)
    {
        bool wasCombo = false;
        int index = 0;
        for (int i = 0; i < comboBreakpoint.Length; i++)
        {
            if (counter.oldValue < comboBreakpoint[i] &&
                counter.newValue >= comboBreakpoint[i])
            {
                wasCombo = true;
                index = i;
            }
        }

        if (wasCombo)
        {
            return index;
        }

        return null;
    }

    private void DestroyAfter(GameObject go, Action onOverlayEndedShowing)
    {
        // Fires once after time + timeToHide seconds; the callback is invoked first, then the
        // clone is destroyed.
        Observable.Timer(TimeSpan.FromSeconds(time + timeToHide)).Subscribe(l =>
        {
            if (onOverlayEndedShowing != null)
            {
                onOverlayEndedShowing();
            }

            DestroyUtil.DestroyIfNotNull(go);
        });
    }

    private void InitDefaultAnimator(GameObject go)
    {
        // Requires an Animator on the prefab root; the later Hide trigger leaves timeToHide
        // seconds for the hide animation before DestroyAfter removes the object.
        go.GetComponent<Animator>().SetTrigger("Show");

        Observable.Timer(TimeSpan.FromSeconds(time)).Subscribe(l =>
        {
            go.GetComponent<Animator>().SetTrigger("Hide");
        });
    }

    public Transform GetTransform()
    {
        return overlayCanvas.transform;
    }

    public void CancelCombos()
    {
        for (int i = 0; i < overlayCanvas.transform.childCount; i++)
        {
            // Calls Hide on every canvas child that has a ComboOverlayContent; the
            // null-conditional skips other overlays.
            overlayCanvas.transform.GetChild(i)?.GetComponent<ComboOverlayContent>()?.Hide();
        }
    }
}
