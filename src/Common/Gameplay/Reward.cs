namespace Common.Gameplay
{
    /// <summary>
    /// What an achievement step gives; no achievement is set up in this game.
    /// </summary>
    public enum Reward
    {
        None
    }
}
