using UnityEngine;

namespace Common.Utils
{
    /// <summary>
    /// Easing curves: the value between from and to at progress t (0..1) along the curve.
    /// </summary>
    public static class Easing
    {
        public static float Ease(EaseType type, float from, float to, float t)
        {
            return from + (to - from) * Curve(type, Mathf.Clamp01(t));
        }

        /// <summary>
        /// The curve's share of the way at t: 0 at 0 and 1 at 1 (OutElastic overshoots between).
        /// </summary>
        private static float Curve(EaseType type, float t)
        {
            switch (type)
            {
                case EaseType.InQuad:
                    return t * t;
                case EaseType.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case EaseType.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case EaseType.InOutQuart:
                    return t < 0.5f ? 8f * t * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 4f) / 2f;
                case EaseType.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t;
                    }
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
                default:
                    return t;
            }
        }
    }
}
