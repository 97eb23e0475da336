// Stand-in for the match-3 engine library's Broom (library not available): a chip of the Dust colour that never matches; a match next to it destroys it (and each destroyed broom damages the game's Dust).
using System.Collections;
using System.Linq;

namespace Yurowm.GameCore
{
    public class Broom : IChip, IColored, IDestroyable
    {
        public ItemColor color { get; set; }

        public int destroyReward { get { return 1; } }

        public IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }
    }
}
