// Stand-in for the match-3 engine library's LifeBuoyChip (library not available): a lifebuoy of the flood goal that never matches; a match next to it or a hit destroys it.
using System.Collections;

namespace Yurowm.GameCore
{
    public class LifeBuoyChip : IChip, IDestroyable
    {
        public int destroyReward { get { return 1; } }

        public IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }
    }
}
