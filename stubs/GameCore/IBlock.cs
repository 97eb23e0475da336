// Stand-in for the match-3 engine library's IBlock and IBigBlock (library not available): a blocker
// that sits in a slot over (or instead of) a chip; a big block covers several slots.
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;

public abstract class IBlock : ISlotContent
{
    /// <summary>False: the slot holds no chip while the block is there (chips do not pass).</summary>
    public virtual bool CanItContainChip() { return false; }

    /// <summary>True for a block that a chip matched next to it hits (Ice, Sandwich).</summary>
    protected virtual bool hitByNeighbourMatch { get { return false; } }

    public override void Initialize()
    {
        base.Initialize();
        if (hitByNeighbourMatch) Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
    }

    void OnContentDestroyed(ISlotContent content)
    {
        if (content.context == null || content.context.reason != HitReason.Matching) return;
        if (content is IChip && slot != null && content.slot != null && slot.position.FourSideDistanceTo(content.slot.position) == 1)
            slot.HitAndScore();
    }
}

namespace Yurowm.GameCore
{
    public abstract class IBigBlock : IBlock
    {
        /// <summary>Offsets of the covered slots from the block's own slot (its top-left).</summary>
        public virtual IEnumerator<Int2> Shape() { return BigObjectHelper.Shape2x2(); }

        public List<Slot> GetSlots()
        {
            var result = new List<Slot>();
            IEnumerator<Int2> shape = Shape();
            while (shape.MoveNext())
            {
                Slot s;
                if (slot != null && Slot.all.TryGetValue(slot.position + shape.Current, out s)) result.Add(s);
            }
            return result;
        }
    }
}
