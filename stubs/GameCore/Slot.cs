// Stand-in for the match-3 engine library's Slot (library not available): one cell of the board, at
// (x, y) with y growing downwards, holding at most one chip, one block and its modifiers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class Slot : MonoBehaviour
{
    public static Dictionary<Int2, Slot> all = new Dictionary<Int2, Slot>();
    public static Dictionary<Int2, Slot> allActive = new Dictionary<Int2, Slot>();
    /// <summary>When set (a tutorial step), only these slots take the player's input.</summary>
    public static List<Int2> interactive;

    [NonSerialized] public Int2 position;
    [NonSerialized] public bool isActiveSlot = true;
    /// <summary>New chips are made here when the slot is empty (top of a column).</summary>
    [NonSerialized] public bool generator;
    [NonSerialized] public Dictionary<Side, Slot> nearSlot = new Dictionary<Side, Slot>();
    [NonSerialized] public List<ISlotModifier> modifiers = new List<ISlotModifier>();

    IChip _chip;
    [NonSerialized] public IBlock block;

    public IChip chip
    {
        get { return _chip; }
        set { _chip = value; }
    }

    public Slot this[Side side]
    {
        get
        {
            Slot s;
            return nearSlot.TryGetValue(side, out s) ? s : null;
        }
    }

    /// <summary>The chip's colour, Uncolored when there is no coloured chip.</summary>
    public ItemColor color
    {
        get { return chip != null && chip.colored != null ? chip.colored.color : ItemColor.Uncolored; }
    }

    public static List<Slot> GetInteractiveSlots()
    {
        return allActive.Values.Where(s => interactive == null || interactive.Contains(s.position)).ToList();
    }

    /// <summary>The block if there is one, else the chip.</summary>
    public ISlotContent GetCurrentContent()
    {
        if (block != null) return block;
        return chip;
    }

    public ISlotModifier GetModifier(Func<ISlotModifier, bool> filter)
    {
        modifiers.RemoveAll(m => m == null);
        return modifiers.FirstOrDefault(filter);
    }

    public bool CheckModifier(Func<ISlotModifier, bool> filter)
    {
        return GetModifier(filter) != null;
    }

    /// <summary>A chip held by no block (it may be swapped and may fall).</summary>
    public bool HasFreeChip()
    {
        return chip != null && !chip.destroying && block == null;
    }

    /// <summary>Hits the slot's block, or its chip when there is no block.</summary>
    public void HitAndScore()
    {
        Hit(new HitContext(HitReason.Unknown));
    }

    public int Hit(HitContext context)
    {
        ISlotContent target = GetCurrentContent();
        if (target == null || target.destroying) return 0;
        int score = target.Hit(context);
        if (SessionInfo.current != null) SessionInfo.current.score += score;
        return score;
    }

    /// <summary>Places a content in the slot (its object becomes a child of the slot).</summary>
    public void Link(ISlotContent content)
    {
        content.slot = this;
        content.transform.SetParent(transform, false);
        content.transform.localPosition = Vector3.zero;
        if (content is IChip) chip = (IChip)content;
        else if (content is IBlock) block = (IBlock)content;
        else if (content is ISlotModifier) modifiers.Add((ISlotModifier)content);
        if (content is IBigBlock)
            foreach (Slot s in ((IBigBlock)content).GetSlots())
                s.block = (IBlock)content;
    }

    /// <summary>Takes a content out of the slot (and of every slot a big block covers).</summary>
    public void Unlink(ISlotContent content)
    {
        if (ReferenceEquals(chip, content)) chip = null;
        if (ReferenceEquals(block, content)) block = null;
        modifiers.Remove(content as ISlotModifier);
        if (content is IBigBlock)
            foreach (Slot s in all.Values)
                if (ReferenceEquals(s.block, content)) s.block = null;
    }
}
