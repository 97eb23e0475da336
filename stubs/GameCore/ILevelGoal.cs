// Stand-in for the match-3 engine library's ILevelGoal (library not available): a goal of a level; the
// design holds its prefab and targets, the session plays an instance of it and shows its counters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public abstract class ILevelGoal : ILiveContent
{
    protected LevelGoalInfo info;
    protected SessionInfo session;
    readonly List<TargetCounter> subscribed = new List<TargetCounter>();
    readonly Dictionary<TargetCounter, int> counterTargets = new Dictionary<TargetCounter, int>();

    public virtual void Setup(LevelGoalInfo info, SessionInfo session)
    {
        this.info = info;
        this.session = session;
    }

    public abstract bool IsComplete();
    public abstract float GetCompletionPercent();
    /// <summary>How much a slot's content is worth to this goal (the AI prefers moves worth more).</summary>
    public abstract float GetAssess(Slot slot);
    /// <summary>What is left of a target (index in the goal info).</summary>
    public abstract int GetLeft(int target);
    /// <summary>What is collected of a target (index in the goal info).</summary>
    public abstract int GetCollected(int target);
    /// <summary>A content was destroyed in the session.</summary>
    public abstract void OnContentDestroyed(ISlotContent content);

    public virtual string GetGoalName()
    {
        return GetType().Name + ":" + string.Join("|", info.targets.Select(t => (t.color == ItemColor.Unknown ? "" : t.color + " ") + t.content));
    }

    public bool EqualContent(ILevelGoal other)
    {
        return other != null && other.GetType() == GetType();
    }

    /// <summary>One counter a target, for this session's goal.</summary>
    public List<TargetCounter> GetCurrentCounters(SessionInfo session)
    {
        var result = new List<TargetCounter>();
        for (int i = 0; i < info.targets.Count; i++)
        {
            TargetCounter counter = CreateCounter(info.targets[i]);
            counterTargets[counter] = i;
            result.Add(counter);
        }
        return result;
    }

    public void SubscribeToUpdate(TargetCounter counter)
    {
        if (!subscribed.Contains(counter)) subscribed.Add(counter);
    }

    public void ForceUpdateCounters()
    {
        subscribed.RemoveAll(c => c == null);
        subscribed.ForEach(ShowValue);
    }

    public void ShowValue(TargetCounter counter)
    {
        int target;
        if (!counterTargets.TryGetValue(counter, out target)) return;
        int left = GetLeft(target);
        counter.ShowValue(left.ToString());
        if (left <= 0 && !counter.complete)
        {
            counter.complete = true;
            if (counter.onGoalComplete != null) counter.onGoalComplete(GetGoalName());
        }
    }

    /// <summary>
    /// Counters for a preview of the goal (goal may be the prefab): Achieved shows what is to be
    /// collected, Collected and Current what the running session has collected and has left.
    /// </summary>
    public List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo goalInfo, PreviewType type)
    {
        var result = new List<TargetCounter>();
        if (goalInfo == null) return result;
        ILevelGoal played = SessionInfo.current == null ? null : SessionInfo.current.GetGoals().FirstOrDefault(g => g.EqualContent(goal));
        for (int i = 0; i < goalInfo.targets.Count; i++)
        {
            LevelGoalInfo.Target target = goalInfo.targets[i];
            TargetCounter counter = CreateCounter(target);
            int collected = played == null ? 0 : played.GetCollected(i);
            int left = played == null ? target.count : played.GetLeft(i);
            switch (type)
            {
                case PreviewType.Achieved: counter.ShowValue(target.count.ToString()); break;
                case PreviewType.Collected: counter.ShowValue(collected.ToString()); break;
                default: counter.ShowValue(left.ToString()); break;
            }
            counter.complete = played != null && left <= 0;
            result.Add(counter);
        }
        return result;
    }

    /// <summary>A counter from the game's counter prefabs (MinigameManager), coloured for a coloured target.</summary>
    static TargetCounter CreateCounter(LevelGoalInfo.Target target)
    {
        TargetCounter prefab = GameLink.CounterPrefab(target.color != ItemColor.Unknown);
        TargetCounter counter = prefab != null
            ? Instantiate(prefab.gameObject).GetComponent<TargetCounter>()
            : new GameObject("TargetCounter").AddComponent<TargetCounter>();
        counter.name = target.content;
        if (target.color != ItemColor.Unknown) GameLink.PaintCounter(counter, target.color);
        return counter;
    }
}
