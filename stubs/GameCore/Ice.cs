// Stand-in for the match-3 engine library's Ice (library not available): a block that freezes the chip
// under it; a chip matched next to it or a hit breaks it, and a broken ice stops the game's IceReaction
// from spreading ice on that move.
using System.Collections;
using Yurowm.GameCore;

public class Ice : IBlock, IDestroyable
{
    /// <summary>Set when an ice breaks; IceReaction skips one spreading turn and clears it.</summary>
    public static bool crushed;

    public int destroyReward { get { return 1; } }

    public override bool CanItContainChip() { return true; }

    /// <summary>A chip matched next to it hits it.</summary>
    protected override bool hitByNeighbourMatch { get { return true; } }

    public IEnumerator Destroying(bool isForced)
    {
        crushed = true;
        yield return animator.PlayAndWait("Destroying");
    }
}
