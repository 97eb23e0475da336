// Stand-in for the match-3 engine library's StrikeEffect (library not available): a strike that flies
// to a slot, then calls onReach (not drawn).
using UnityEngine;

namespace Yurowm.GameCore
{
    public class StrikeEffect : IEffect
    {
        public ItemColor color;

        public void Repaint(ItemColor color)
        {
            this.color = color;
        }

        public void SetTarget(Transform target)
        {
            targetTransform = target;
        }
    }
}
