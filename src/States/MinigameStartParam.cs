/*
 * Carries a minigame's setup and callbacks from the state that launches it: simulated level, AI
 * flag, active and passive boosters, level design and minigame type, plus handlers for a win, for
 * success, and to replace the start and finish statistics.
 */
using System;
using System.Collections.Generic;
using Common.Managers.States;

namespace States
{
    /// <summary>
    /// Param give to minigame when start
    /// </summary>
    public class MinigameStartParam : StartParameter
    {
        public int levelSim;
        public bool ai;
        public List<IBooster> boostersActive;
        public List<IBooster> passiveBoosters;
        public LevelDesign design;
        public MinigameType minigameType;

        public Action<bool, bool> onMinigameWon;
        public Action<MinigameReturnData> onSuccess;
        public Action<int, int, string ,RewardsDelta> overrideOnMinigameFinishStat;
        public Action overrideOnMinigameStartStat;
        /// <summary>
        /// The arguments come in a different order from the fields: onMinigameWon comes before
        /// design, and overrideOnMinigameStartStat comes before overrideOnMinigameFinishStat, with
        /// minigameType last.
        /// </summary>
        public MinigameStartParam(int levelSim, bool ai, List<IBooster> boostersActive, List<IBooster> passiveBoosters, Action<bool, bool> onMinigameWon, LevelDesign design, Action<MinigameReturnData> onSuccess, Action overrideOnMinigameStartStat, Action<int, int, string ,RewardsDelta> overrideOnMinigameFinishStat, MinigameType minigameType)
        {
            this.levelSim = levelSim;
            this.ai = ai;
            this.boostersActive = boostersActive;
            this.passiveBoosters = passiveBoosters;
            this.onMinigameWon = onMinigameWon;
            this.design = design;
            this.onSuccess = onSuccess;
            this.minigameType = minigameType;
            this.overrideOnMinigameFinishStat = overrideOnMinigameFinishStat;
            this.overrideOnMinigameStartStat = overrideOnMinigameStartStat;
        }
    }
}
