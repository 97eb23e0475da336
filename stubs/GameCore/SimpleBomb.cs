// Stand-in for the match-3 engine library's SimpleBomb (library not available): a coloured chip made by a match of four; when destroyed it hits every slot of its row and column.
using System.Collections;
using System.Linq;

namespace Yurowm.GameCore
{
    public class SimpleBomb : IChip, IColored, IDestroyable, IBomb
    {
        public ItemColor color { get; set; }

        public int destroyReward { get { return 3; } }

        public IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }

        protected override void OnDestroyed()
        {
            if (slot == null) return;
            Int2 center = slot.position;
            if (SessionInfo.current != null) SessionInfo.current.rule.RaiseBomb();
            foreach (Slot target in Slot.all.Values.Where(s => s.position.x == center.x || s.position.y == center.y).ToList())
                target.Hit(new HitContext(HitReason.Explosion));
        }
    }
}
