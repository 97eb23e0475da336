using System.Collections.Generic;

/// <summary>
/// What a won minigame hands back to the screen it returns to: whether the coin and diamond
/// effects play, and the live-op goals gathered in the run (name to amount), which fly to their icons.
/// </summary>
public class MinigameReturnData
{
    public bool softCurrency;
    public bool hardCurrency;
    public Dictionary<string, int> liveOpsShowers = new Dictionary<string, int>();
}
