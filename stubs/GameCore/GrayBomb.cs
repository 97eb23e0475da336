// Stand-in for the match-3 engine library's GrayBomb (library not available): a coloured chip made by a match of five; when destroyed it hits every chip of its colour.
using System.Collections;
using System.Linq;

namespace Yurowm.GameCore
{
    public class GrayBomb : IChip, IColored, IDestroyable, IBomb
    {
        public ItemColor color { get; set; }

        public int destroyReward { get { return 3; } }

        public IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }

        protected override void OnDestroyed()
        {
            if (SessionInfo.current != null) SessionInfo.current.rule.RaiseBomb();
            ItemColor target = color;
            foreach (Slot s in Slot.all.Values.Where(s => s.chip != null && s.chip.colored != null && s.chip.colored.color == target).ToList())
                s.Hit(new HitContext(HitReason.Explosion));
        }
    }
}
