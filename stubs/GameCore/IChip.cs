// Stand-in for the match-3 engine library's IChip (library not available): a content that moves,
// falls with gravity and is swapped by the player.
using System;
using Yurowm.GameCore;

public abstract class IChip : ISlotContent
{
    [NonSerialized] public bool falling;
    [NonSerialized] public bool gravityEnabled = true;

    /// <summary>Stops the hint flashing (hints are not drawn).</summary>
    public void StopFlashing() { }
}
