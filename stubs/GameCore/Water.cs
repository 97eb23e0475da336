// Stand-in for the match-3 engine library's Water (library not available): a slot modifier (water
// under the slot's content) that the game's WaterReaction drains chips into.
using Yurowm.GameCore;
public class Water : ISlotModifier
{
    [ContentSelector]
    public IEffect waveEffect;
}
