// Stand-in for the match-3 engine library's FloodGoal (library not available): a collection goal of a
// flooded level (the game's SodaGoalReaction adds lifebuoys to collect while it is played).
namespace Yurowm.GameCore
{
    public class FloodGoal : CollectionGoal
    {
    }
}
