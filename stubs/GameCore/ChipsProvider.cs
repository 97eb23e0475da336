// Stand-in for the match-3 engine library's ChipsProvider (library not available): a reaction that
// puts chips of a prefab on random plain chips, a few each move, until it has put its total.
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class ChipsProvider : Reaction
    {
        int left;
        IntRange perMove;
        IChip prefab;

        public ChipsProvider(int total, IntRange perMove, IChip prefab)
        {
            left = total;
            this.perMove = perMove;
            this.prefab = prefab;
        }

        public override int GetPriority()
        {
            return 0;
        }

        public override bool IsSuitable()
        {
            return left > 0;
        }

        public override IEnumerator React()
        {
            int count = Mathf.Min(left, perMove.Random());
            left -= count;
            yield return AddChips(count);
        }

        public IEnumerator AddChips(int count)
        {
            for (int i = 0; i < count; i++)
            {
                var targets = Slot.GetInteractiveSlots().Where(s => s.chip is IDefaultSlotContent && s.block == null).ToList();
                if (targets.Count == 0) yield break;
                Slot target = targets[Random.Range(0, targets.Count)];
                target.chip.DestroyHard();
                FieldAssistant.main.Add(prefab, target);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
