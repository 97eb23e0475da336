/*
 * Spreads ice by one slot per turn as a move reaction with priority 1. If ice was crushed since
 * the last check, that flag is cleared and the spread is skipped once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Solsalor.GameCore;

public class IceReaction : Reaction
{
    public override int GetPriority()
    {
        return 1;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        if (Ice.crushed)
        {
            Ice.crushed = false;
            yield break;
        }
        // Finds every active slot whose current content is ice.
        List<Slot> icedSlots = Slot.allActive.Values
        .Where(x => x.GetCurrentContent() is Ice)
        .ToList();
        if (icedSlots.Count == 0) yield break;
        // Candidates are the straight neighbours of ice slots that are active, hold a chip, have
        // no block and aren't iced themselves; duplicates shared by two ice slots count once.
        List<Slot> releaseSlots = icedSlots
        .SelectMany(x => x.nearSlot.Where(y => y.Key.IsStraight()).Select(z => z.Value))
        .Distinct()
        .Where(
            x => x != null && x.isActiveSlot && x.block == null && x.chip != null && !icedSlots.Contains(x)
        )
        .ToList();
        if (releaseSlots.Count == 0) yield break;
        // Only one randomly chosen candidate freezes, and then gravity is requested.
        Slot releaseSlot = releaseSlots.GetRandom();
        FieldAssistant.main.Add<Ice>(releaseSlot.position);
        yield return ReactionResult.Gravity;
    }
}
