// Stand-in for the match-3 engine library's SessionInfo (library not available): the level being
// played: its design, rule, moves, goals, reactions and the live-op items that a win would bring.
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

public class SessionInfo
{
    public static SessionInfo current { get; set; }

    public LevelDesign design;
    public LevelRule rule;
    /// <summary>Moves made (less the moves added since); moves left = design moves - burned.</summary>
    public int burnedMoves;
    public int score;
    public int bombMixesCreated;
    public MinigameType mingameType;
    /// <summary>The colours chips are made in, by index.</summary>
    public Dictionary<int, ItemColor> colorMask = new Dictionary<int, ItemColor>();
    public Action<string, int> onAddedPossibleLiveOps;

    readonly Subject<int> moves = new Subject<int>();
    readonly Dictionary<string, int> possibleLiveOps = new Dictionary<string, int>();
    readonly List<ILevelGoal> goals = new List<ILevelGoal>();
    internal readonly List<Reaction> reactions = new List<Reaction>();

    /// <summary>Moves left, each time they change.</summary>
    public IObservable<int> movesEvent { get { return moves; } }

    public SessionInfo(LevelDesign design)
    {
        this.design = design;
        for (int i = 0; i < design.colors.Count; i++) colorMask[i] = design.colors[i];
        foreach (LevelGoalInfo info in design.goals)
        {
            ILevelGoal goal = Content.Emit(info.prefab);
            goal.Setup(info, this);
            goals.Add(goal);
        }
        // The game's reactions are found by their class, as the library did.
        foreach (Type type in typeof(Reaction).Assembly.GetTypes()
                     .Where(t => t.IsSubclassOf(typeof(Reaction)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                     .OrderBy(t => t.Name, StringComparer.Ordinal))
            reactions.Add((Reaction)Activator.CreateInstance(type));
        rule = new GameObject("MatchThreeSwapRule").AddComponent<MatchThreeSwapRule>();
        rule.session = this;
    }

    public List<ILevelGoal> GetGoals()
    {
        return goals.ToList();
    }

    public bool IsLevelGoal<T>() where T : ILevelGoal
    {
        return goals.Any(g => g is T);
    }

    public int GetMovesCount()
    {
        return design.GetRealNumberOfMoves() - burnedMoves;
    }

    /// <summary>One more move to play (bought or given).</summary>
    public void AddMove()
    {
        burnedMoves--;
        moves.OnNext(GetMovesCount());
    }

    internal void BurnMove()
    {
        burnedMoves++;
        moves.OnNext(GetMovesCount());
    }

    internal void ShowMoves()
    {
        moves.OnNext(GetMovesCount());
    }

    public void AddReaction(Reaction reaction)
    {
        reactions.Add(reaction);
    }

    public void AddPossibleLiveOps(string type, int count = 1)
    {
        int value;
        possibleLiveOps.TryGetValue(type, out value);
        possibleLiveOps[type] = value + count;
        if (onAddedPossibleLiveOps != null) onAddedPossibleLiveOps(type, count);
    }

    public Dictionary<string, int> GetPossibleLiveOps()
    {
        return new Dictionary<string, int>(possibleLiveOps);
    }

    internal void OnContentDestroyed(ISlotContent content)
    {
        goals.ForEach(g => g.OnContentDestroyed(content));
    }

    /// <summary>Removes the goal instances (the session is over).</summary>
    internal void Clear()
    {
        goals.ForEach(g => { if (g != null) g.Kill(); });
    }
}
