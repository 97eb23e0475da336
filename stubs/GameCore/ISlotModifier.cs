// Stand-in for the match-3 engine library's ISlotModifier (library not available): a content that
// changes a slot (water under it, a chip generator over it) without being its chip or block.
using Yurowm.GameCore;
public abstract class ISlotModifier : ISlotContent
{
}
