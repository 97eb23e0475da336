// Stand-in for the match-3 engine library's LevelGoalInfo (library not available): a goal of a level
// design: the goal's prefab and its targets (what to collect, of which colour, how many).
using System.Collections.Generic;
using Yurowm.GameCore;

public class LevelGoalInfo
{
    public class Target
    {
        /// <summary>The content's name (its class name), e.g. SimpleChip or Flower.</summary>
        public string content;
        /// <summary>Unknown for any colour.</summary>
        public ItemColor color = ItemColor.Unknown;
        public int count;
    }

    public ILevelGoal prefab;
    public List<Target> targets = new List<Target>();
}
