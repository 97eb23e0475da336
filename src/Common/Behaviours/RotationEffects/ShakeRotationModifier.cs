using UnityEngine;

namespace Common.Behaviours.RotationEffects
{
    /// <summary>
    /// A shake: after StartShake, a random tilt of up to intensity degrees on each axis that fades
    /// to nothing over shakeDuration seconds; identity before and after.
    /// </summary>
    public class ShakeRotationModifier : RotationModifier
    {
        public float intensity;
        public float shakeDuration;

        private bool startRequested;
        private float shakeStart = float.NegativeInfinity;

        /// <summary>
        /// The shake starts at the controller's next reading.
        /// </summary>
        public void StartShake()
        {
            startRequested = true;
        }

        public override Quaternion GetRotation(float time)
        {
            if (startRequested)
            {
                startRequested = false;
                shakeStart = time;
            }
            float elapsed = time - shakeStart;
            if (shakeDuration <= 0f || elapsed >= shakeDuration)
            {
                return Quaternion.identity;
            }
            float strength = intensity * (1f - elapsed / shakeDuration);
            return Quaternion.Euler(
                Random.Range(-strength, strength),
                Random.Range(-strength, strength),
                Random.Range(-strength, strength));
        }
    }
}
