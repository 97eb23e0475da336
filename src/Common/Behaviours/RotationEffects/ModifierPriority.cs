namespace Common.Behaviours.RotationEffects
{
    /// <summary>
    /// The order in which a controller applies its modifiers, lowest first.
    /// </summary>
    public enum ModifierPriority
    {
        PRIORITY_1 = 1
    }
}
