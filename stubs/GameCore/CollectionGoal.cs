// Stand-in for the match-3 engine library's collection goal (library not available): destroy a number
// of contents of each target (by content name, and colour when the target names one).
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore
{
    public class CollectionGoal : ILevelGoal
    {
        int[] collected = new int[0];

        public override void Setup(LevelGoalInfo info, SessionInfo session)
        {
            base.Setup(info, session);
            collected = new int[info.targets.Count];
        }

        bool Fits(LevelGoalInfo.Target target, ISlotContent content)
        {
            if (content == null || content.name != target.content) return false;
            if (target.color == ItemColor.Unknown) return true;
            var colored = content as IColored;
            return colored != null && colored.color == target.color;
        }

        public override void OnContentDestroyed(ISlotContent content)
        {
            bool changed = false;
            for (int i = 0; i < collected.Length; i++)
                if (collected[i] < info.targets[i].count && Fits(info.targets[i], content))
                {
                    collected[i]++;
                    changed = true;
                }
            if (changed) ForceUpdateCounters();
        }

        public override bool IsComplete()
        {
            return Enumerable.Range(0, collected.Length).All(i => GetLeft(i) <= 0);
        }

        /// <summary>Collected over required, all targets together (0..1).</summary>
        public override float GetCompletionPercent()
        {
            int required = info.targets.Sum(t => t.count);
            return required == 0 ? 1f : Mathf.Clamp01(collected.Sum() / (float)required);
        }

        public override float GetAssess(Slot slot)
        {
            ISlotContent content = slot == null ? null : slot.GetCurrentContent();
            float value = 0;
            for (int i = 0; i < collected.Length; i++)
                if (GetLeft(i) > 0 && Fits(info.targets[i], content)) value += 1;
            return value;
        }

        public override int GetLeft(int target)
        {
            return Mathf.Max(0, info.targets[target].count - collected[target]);
        }

        public override int GetCollected(int target)
        {
            return collected[target];
        }
    }
}
