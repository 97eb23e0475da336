using UnityEngine;

namespace Common.Behaviours.RotationEffects
{
    /// <summary>
    /// One rotation that a RotationEffectsController stacks with the others.
    /// </summary>
    public abstract class RotationModifier
    {
        /// <summary>
        /// The modifier's rotation at the given time in seconds.
        /// </summary>
        public abstract Quaternion GetRotation(float time);
    }
}
