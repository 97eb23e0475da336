/// <summary>
/// How a finished minigame changed energy, coins and diamonds, for its finish stat.
/// </summary>
public class RewardsDelta
{
    public int energyDelta;
    public int goldDelta;
    public int hcDelta;
}
