// Stand-in for the match-3 engine library's StoneChip (library not available): a stone that never matches; a match next to it or a hit destroys it.
using System.Collections;
using Yurowm.GameCore;

public class StoneChip : IChip, IDestroyable
{
    public int destroyReward { get { return 1; } }

    public IEnumerator Destroying(bool isForced)
    {
        yield return animator.PlayAndWait("Destroying");
    }
}
