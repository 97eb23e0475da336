// Stand-in for the match-3 engine library's LevelRule (library not available): plays a session's
// board. At the start the passive boosters chosen for it play, with no target. After each move (or booster) the board settles: matches of three or more in a row or column
// are destroyed (four make a SimpleBomb, five a GrayBomb; plain chips next to a match are hit), chips
// fall and generators refill from the top, cascades repeat, then the game's reactions run by priority;
// then the goals are checked (win), the moves (out of moves: the rule waits while the game offers
// more), and a board with no move left is shuffled before the rule waits for the next move.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

public class LevelRule : MonoBehaviour
{
    [NonSerialized] public SessionInfo session;
    [NonSerialized] public List<IBooster> passiveBoosters = new List<IBooster>();
    /// <summary>Counts the boosters' plays; a change makes the reactions run as after a move.</summary>
    [NonSerialized] public int matchDate;
    /// <summary>False while a tutorial step keeps the player's swipes off the board.</summary>
    [NonSerialized] public bool enableTouch = true;

    protected PlayingMode mode = PlayingMode.Gravity;
    /// <summary>The two slots of the move being resolved (a bomb made by its match goes there).</summary>
    protected Slot[] lastSwap;
    protected int movesMade;

    readonly Subject<bool> waitStated = new Subject<bool>();
    readonly Subject<bool> fieldReady = new Subject<bool>();
    readonly Subject<bool> noMoves = new Subject<bool>();
    readonly Subject<bool> success = new Subject<bool>();
    readonly Subject<bool> lose = new Subject<bool>();
    readonly Subject<bool> bonus = new Subject<bool>();
    readonly Subject<HitCounter> hitCounterChanged = new Subject<HitCounter>();
    readonly Subject<bool> match = new Subject<bool>();
    readonly Subject<bool> bomb = new Subject<bool>();
    readonly Subject<bool> combo = new Subject<bool>();

    int hits;
    int reactedMoves;
    int reactedMatchDate;
    bool running;

    public IObservable<bool> onWaitStatedEvent { get { return waitStated; } }
    public IObservable<bool> onFieldReadyEvent { get { return fieldReady; } }
    public IObservable<bool> noMovesEvent { get { return noMoves; } }
    public IObservable<bool> onSuccessEvent { get { return success; } }
    public IObservable<bool> onLoseEvent { get { return lose; } }
    public IObservable<bool> onBonusEvent { get { return bonus; } }
    public IObservable<HitCounter> onHitCounterChangedEvent { get { return hitCounterChanged; } }
    public IObservable<bool> onMatchEvent { get { return match; } }
    public IObservable<bool> onBombEvent { get { return bomb; } }
    public IObservable<bool> onComboEvent { get { return combo; } }

    public PlayingMode GetMode()
    {
        return mode;
    }

    /// <summary>Gravity makes the board settle; Shuffle shuffles it first. Animations are not simulated, so instant has no effect.</summary>
    public void SetMode(PlayingMode mode, bool instant = true)
    {
        if (this.mode == PlayingMode.Finished) return;
        this.mode = mode;
    }

    public void Run()
    {
        if (running) return;
        running = true;
        StartCoroutine(Logic());
    }

    internal void Stop()
    {
        StopAllCoroutines();
        mode = PlayingMode.Finished;
    }

    /// <summary>The pointer was released (ControlAssistant reads the pointer itself).</summary>
    public void OnTouchRelease() { }

    internal void OnBoosterUsed()
    {
        mode = PlayingMode.Swap;
        hits = 0;
    }

    internal void RaiseBomb()
    {
        bomb.OnNext(true);
    }

    protected void ResetHits()
    {
        hits = 0;
    }

    IEnumerator Logic()
    {
        mode = PlayingMode.Gravity;
        yield return null;
        fieldReady.OnNext(true);
        session.ShowMoves();
        foreach (IBooster booster in (passiveBoosters ?? new List<IBooster>()).ToList())
        {
            mode = PlayingMode.Wait;
            yield return BoosterAssistant.main.Run(booster, true);
        }
        mode = PlayingMode.Gravity;
        while (true)
        {
            if (mode == PlayingMode.Shuffle)
            {
                Shuffle();
                mode = PlayingMode.Gravity;
            }
            else if (mode == PlayingMode.Gravity)
                yield return Settle();
            else
                yield return null;
        }
    }

    IEnumerator Settle()
    {
        yield return Cascade();
        if (movesMade != reactedMoves || matchDate != reactedMatchDate)
        {
            reactedMoves = movesMade;
            reactedMatchDate = matchDate;
            yield return React();
        }

        var goals = session.GetGoals();
        if (goals.Count > 0 && goals.All(g => g.IsComplete()))
        {
            mode = PlayingMode.Finished;
            if (session.GetMovesCount() > 0)
            {
                bonus.OnNext(true);
                yield return new WaitForSeconds(0.5f);
            }
            success.OnNext(true);
            yield break;
        }
        if (session.GetMovesCount() <= 0)
        {
            mode = PlayingMode.Finished;
            noMoves.OnNext(true);
            while (WaitingForMoves()) yield return null;
            if (session.GetMovesCount() <= 0)
            {
                lose.OnNext(true);
                yield break;
            }
        }
        if (!HasMoves())
        {
            Shuffle();
            yield return Cascade();
        }
        mode = PlayingMode.Wait;
        waitStated.OnNext(true);
    }

    /// <summary>True while the game offers the player more moves (MinigameManager).</summary>
    static bool WaitingForMoves()
    {
        return GameLink.WaitingForMoves();
    }

    IEnumerator React()
    {
        var reactions = session.reactions
            .Where(r => r.GetReactionType() == ReactionType.Move && Safe(() => r.IsSuitable()))
            .OrderByDescending(r => r.GetPriority()).ToList();
        foreach (Reaction reaction in reactions)
        {
            bool gravity = false;
            IEnumerator routine = reaction.React();
            while (Safe(routine.MoveNext))
            {
                if (routine.Current is ReactionResult && (ReactionResult)routine.Current == ReactionResult.Gravity)
                    gravity = true;
                else
                    yield return routine.Current;
            }
            if (gravity) yield return Cascade();
        }
    }

    static bool Safe(Func<bool> call)
    {
        try
        {
            return call();
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return false;
        }
    }

    /// <summary>Lets hits land, falls and refills, and destroys matches until the board is still.</summary>
    protected IEnumerator Cascade()
    {
        int wave = 0;
        for (int guard = 0; guard < 1000; guard++)
        {
            while (ISlotContent.destroyingCount > 0 || IEffect.playing > 0) yield return null;
            yield return Gravity();
            var groups = FindGroups();
            if (groups.Count == 0)
            {
                if (ISlotContent.destroyingCount == 0 && IEffect.playing == 0 && !GravityStep(false)) break;
                continue;
            }
            wave++;
            if (wave > 1) combo.OnNext(true);
            DestroyGroups(groups);
            lastSwap = null;
            yield return null;
        }
        lastSwap = null;
    }

    IEnumerator Gravity()
    {
        for (int guard = 0; guard < 1000 && GravityStep(true); guard++)
            yield return null;
        foreach (IChip chip in ILiveContent.GetAll<IChip>(c => c.falling))
            chip.falling = false;
    }

    /// <summary>One fall of every chip that can fall one slot (straight, else sideways past a blocker) and one new chip at each empty generator.</summary>
    bool GravityStep(bool apply)
    {
        bool moved = false;
        foreach (Slot slot in Slot.all.Values.OrderByDescending(s => s.position.y).ToList())
        {
            if (!CanTake(slot)) continue;
            Slot up = slot[Side.Up];
            if (up != null && CanFallFrom(up))
            {
                if (!apply) return true;
                Fall(up, slot);
                moved = true;
                continue;
            }
            if (up == null && slot.generator)
            {
                if (!apply) return true;
                var generator = slot.GetModifier(m => m is SlotGeneratorExtended) as SlotGeneratorExtended;
                if (generator != null) generator.Generate(slot);
                else FieldAssistant.main.CreateNewContent(Content.GetPrefab<SimpleChip>(), slot, Vector3.up, ItemColor.Unknown);
                moved = true;
                continue;
            }
            if (WillGetFromAbove(slot)) continue;
            foreach (Side side in new[] { Side.UpLeft, Side.UpRight })
            {
                Slot from = slot[side];
                if (from != null && CanFallFrom(from) && !CanTake(from[Side.Down]))
                {
                    if (!apply) return true;
                    Fall(from, slot);
                    moved = true;
                    break;
                }
            }
        }
        return moved;
    }

    static bool CanTake(Slot slot)
    {
        return slot != null && slot.isActiveSlot && slot.chip == null && slot.block == null;
    }

    static bool CanFallFrom(Slot slot)
    {
        return slot.HasFreeChip() && slot.chip.gravityEnabled;
    }

    static bool WillGetFromAbove(Slot slot)
    {
        for (Slot s = slot; ; s = s[Side.Up])
        {
            Slot up = s[Side.Up];
            if (up == null) return s.generator;
            if (up.block != null || !up.isActiveSlot) return false;
            if (up.chip != null) return up.chip.gravityEnabled && !up.chip.destroying;
        }
    }

    static void Fall(Slot from, Slot to)
    {
        IChip chip = from.chip;
        from.chip = null;
        to.Link(chip);
        chip.falling = true;
    }

    protected static bool Matchable(Slot slot)
    {
        return slot != null && slot.block == null && slot.chip != null && !slot.chip.destroying
            && slot.chip.colored != null && !(slot.chip is ICustomColored) && slot.chip.colored.color < ItemColor.Uncolored;
    }

    static bool SameColor(Slot a, Slot b)
    {
        return Matchable(b) && b.chip.colored.color == a.chip.colored.color;
    }

    /// <summary>The slots of the row and column runs of three or more through a slot.</summary>
    protected static List<Slot> MatchedAt(Slot slot)
    {
        var result = new List<Slot>();
        if (!Matchable(slot)) return result;
        foreach (var axis in new[] { new[] { Side.Left, Side.Right }, new[] { Side.Up, Side.Down } })
        {
            var run = new List<Slot> { slot };
            foreach (Side side in axis)
                for (Slot s = slot[side]; SameColor(slot, s); s = s[side])
                    run.Add(s);
            if (run.Count >= 3) result.AddRange(run);
        }
        return result.Distinct().ToList();
    }

    /// <summary>Every match on the board; runs that share a slot (L and T shapes) are one group.</summary>
    protected static List<List<Slot>> FindGroups()
    {
        var groups = new List<List<Slot>>();
        foreach (Slot slot in Slot.all.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x))
        {
            if (groups.Any(g => g.Contains(slot))) continue;
            var group = MatchedAt(slot);
            if (group.Count == 0) continue;
            for (int i = 0; i < group.Count; i++)
                foreach (Slot more in MatchedAt(group[i]))
                    if (!group.Contains(more)) group.Add(more);
            groups.Add(group);
        }
        return groups;
    }

    void DestroyGroups(List<List<Slot>> groups)
    {
        foreach (List<Slot> group in groups)
        {
            hitCounterChanged.OnNext(new HitCounter { oldValue = hits, newValue = hits + 1 });
            hits++;
            match.OnNext(true);
            ItemColor color = group[0].chip.colored.color;
            Slot bombSlot = null;
            IChip bombPrefab = null;
            if (group.Count >= 4)
            {
                bombSlot = lastSwap == null ? null : lastSwap.FirstOrDefault(group.Contains);
                if (bombSlot == null) bombSlot = group[group.Count / 2];
                bombPrefab = group.Count >= 5 ? (IChip)Content.GetPrefab<GrayBomb>() : Content.GetPrefab<SimpleBomb>();
            }
            var near = group.SelectMany(s => s.nearSlot.Where(n => n.Key.IsStraight()).Select(n => n.Value)).Distinct()
                .Where(n => !group.Contains(n) && n.block == null && n.chip != null && !n.chip.destroying && !Matchable(n)).ToList();
            foreach (Slot slot in group)
                Safe(() => { slot.Hit(new HitContext(HitReason.Matching)); return true; });
            foreach (Slot slot in near)
                Safe(() => { slot.Hit(new HitContext(HitReason.Unknown)); return true; });
            if (bombPrefab != null && bombSlot.chip == null && bombSlot.block == null)
            {
                FieldAssistant.main.Add(bombPrefab, bombSlot, color);
                bomb.OnNext(true);
            }
        }
    }

    /// <summary>Whether the player has a move; the swap rule looks for one.</summary>
    protected virtual bool HasMoves()
    {
        return true;
    }

    /// <summary>Moves the plain coloured chips around until no match is ready and a move exists.</summary>
    public void Shuffle()
    {
        var slots = Slot.allActive.Values.Where(s => Matchable(s) && s.chip.gravityEnabled).ToList();
        var chips = slots.Select(s => s.chip).ToList();
        for (int attempt = 0; attempt < 100; attempt++)
        {
            for (int i = chips.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                IChip t = chips[i];
                chips[i] = chips[j];
                chips[j] = t;
            }
            slots.ForEach(s => s.chip = null);
            for (int i = 0; i < slots.Count; i++) slots[i].Link(chips[i]);
            if (FindGroups().Count == 0 && HasMoves()) break;
        }
    }
}
