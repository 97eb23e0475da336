/*
 * Holds one time-scale value and applies it to Unity, scaling the physics step along with game
 * time.
 */
using UnityEngine;

namespace Common.Utils
{
    public static class TimeScaleHelper
    {
        private static float currentScale = 1f;

        public static float value
        {
            get => currentScale;
            set
            {
                currentScale = value;
                Time.timeScale = currentScale;
                // Example: value 0.5 gives a fixed step of 0.01 s, against Unity's default of 0.02
                // s.
                Time.fixedDeltaTime = currentScale * 0.02f;
            }
        }
    }
}
