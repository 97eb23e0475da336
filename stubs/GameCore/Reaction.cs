// Stand-in for the match-3 engine library's Reaction (library not available): something the board does
// after each move (ice spreads, water drains...); React may yield ReactionResult.Gravity to have the
// board fall and refill afterwards. Higher priority reacts first.
using System.Collections;
using Yurowm.GameCore;

public abstract class Reaction
{
    public abstract int GetPriority();

    public virtual ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public virtual bool IsSuitable()
    {
        return true;
    }

    public abstract IEnumerator React();
}
