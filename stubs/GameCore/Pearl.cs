// Stand-in for the match-3 engine library's Pearl (library not available): a pearl that never matches (the chain and click rules collect it); a match next to it or a hit destroys it.
using System.Collections;

namespace Yurowm.GameCore
{
    public class Pearl : IChip, IDestroyable
    {
        public int destroyReward { get { return 1; } }

        public IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }
    }
}
