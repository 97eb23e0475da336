using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Common.Behaviours.RotationEffects
{
    /// <summary>
    /// Stacks rotation modifiers (e.g. a timed shake) into one rotation, applying them in priority
    /// order; with none, the rotation is identity. The clock is Time.time, or Time.unscaledTime when
    /// useUnscaledTime is set.
    /// </summary>
    public class RotationEffectsController
    {
        private readonly bool useUnscaledTime;
        private readonly List<KeyValuePair<ModifierPriority, RotationModifier>> modifiers =
            new List<KeyValuePair<ModifierPriority, RotationModifier>>();

        public RotationEffectsController(bool useUnscaledTime)
        {
            this.useUnscaledTime = useUnscaledTime;
        }

        public void AddModifier(ModifierPriority priority, RotationModifier modifier)
        {
            modifiers.Add(new KeyValuePair<ModifierPriority, RotationModifier>(priority, modifier));
        }

        public Quaternion CalculateCurrentRotation()
        {
            float time = useUnscaledTime ? Time.unscaledTime : Time.time;
            Quaternion rotation = Quaternion.identity;
            foreach (KeyValuePair<ModifierPriority, RotationModifier> entry in modifiers.OrderBy(entry => entry.Key))
            {
                rotation = rotation * entry.Value.GetRotation(time);
            }
            return rotation;
        }
    }
}
