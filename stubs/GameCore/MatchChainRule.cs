// Stand-in for the match-3 engine library's MatchChainRule and MatchClickRule (library not available):
// the rules of chain and click levels; only their types are asked for (no level here uses them).
namespace Yurowm.GameCore
{
    public class MatchChainRule : LevelRule
    {
    }

    public class MatchClickRule : LevelRule
    {
    }
}
