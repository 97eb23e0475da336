namespace Common.Utils
{
    /// <summary>
    /// The curve a tween follows from its start to its end value (see Easing.Ease).
    /// </summary>
    public enum EaseType
    {
        Lerp,
        InQuad,
        InOutQuad,
        InOutCubic,
        InOutQuart,
        OutElastic
    }
}
