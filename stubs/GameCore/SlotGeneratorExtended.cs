// Stand-in for the match-3 engine library's SlotGeneratorExtended (library not available): the
// generator on top of a column that makes new chips, each from its weighted cases (or through the
// game's ChipBag when that is active: GameLink).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class SlotGeneratorExtended : ISlotModifier
    {
        [Serializable]
        public class Case
        {
            public ISlotContent content;
            public float weight = 1;
        }

        public List<Case> cases = new List<Case>();

        /// <summary>A new chip in the slot, coming from above.</summary>
        public void Generate(Slot target)
        {
            Vector3 offset = Vector3.up;
            if (GameLink.CreateChipFromBag(target, offset)) return;
            var valid = cases.Where(c => c.content != null && c.weight > 0).ToList();
            ISlotContent prefab = valid.Count == 0 ? (ISlotContent)Content.GetPrefab<SimpleChip>() : valid[valid.Count - 1].content;
            float roll = UnityEngine.Random.Range(0f, valid.Sum(c => c.weight));
            foreach (Case c in valid)
            {
                if (roll < c.weight) { prefab = c.content; break; }
                roll -= c.weight;
            }
            FieldAssistant.main.CreateNewContent(prefab, target, offset, ItemColor.Unknown);
        }
    }
}
