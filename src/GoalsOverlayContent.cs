using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class GoalsElements : OverlayElements
{
    public MinigameType type;
    public List<ILevelGoal> goals;
}

/// <summary>
/// The overlay shown as a run starts: a counter for each of the run's goals, and the hard-level
/// sign when the level is hard.
/// </summary>
public class GoalsOverlayContent : OverlayContent
{
    public Transform goalParent;

    public GameObject hardLevel;

    public override void Init(OverlayElements overlayElements)
    {
        GoalsElements elements = overlayElements as GoalsElements;
        hardLevel.SetActive(elements.type == MinigameType.Hard);

        LevelDesign design = SessionInfo.current.design;
        foreach (ILevelGoal goal in elements.goals)
        {
            LevelGoalInfo goalInfo = design.goals.FirstOrDefault(x => x.prefab.EqualContent(goal));
            foreach (TargetCounter counter in goal.GetPreviewCounters(goal, design, goalInfo, PreviewType.Current))
            {
                counter.transform.SetParent(goalParent);
                counter.transform.localScale = Vector3.one;
                counter.transform.localPosition = Vector3.zero;
            }
        }
    }
}
