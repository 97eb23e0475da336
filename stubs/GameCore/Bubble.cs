// Stand-in for the match-3 engine library's Bubble (library not available): a bubble that never matches; a match next to it or a hit destroys it.
using System.Collections;
using Yurowm.GameCore;

public class Bubble : IChip, IDestroyable
{
    public int destroyReward { get { return 1; } }

    public IEnumerator Destroying(bool isForced)
    {
        yield return animator.PlayAndWait("Destroying");
    }
}
