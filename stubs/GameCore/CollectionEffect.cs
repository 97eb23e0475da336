// Stand-in for the match-3 engine library's CollectionEffect (library not available): carries a chip's
// picture to a slot, then calls onReach (not drawn).
using System;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class CollectionEffect : IEffect
    {
        [NonSerialized] public IChip item;
        [NonSerialized] public ItemColor color;

        public void SetTarget(Transform target)
        {
            targetTransform = target;
        }

        public void SetItem(IChip item, ItemColor color)
        {
            this.item = item;
            this.color = color;
        }
    }
}
