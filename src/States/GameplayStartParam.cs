/*
 * Carries the level to play, the event reward callback and the event flag into a gameplay state.
 */
using Common.Managers.States;
using System;

namespace States
{
    public class GameplayStartParam : StartParameter
    {
        public LevelRepBase activeLevel;
        public Action<string> onEventRewardConsumed;
        public bool isEvent;

        public GameplayStartParam(LevelRepBase activeLevel, Action<string> onEventRewardConsumed, bool isEvent)
        {
            // The cast leaves activeLevel null when the given level isn't a LevelRepresentation.
            this.activeLevel = activeLevel as LevelRepresentation;
            this.onEventRewardConsumed = onEventRewardConsumed;
            this.isEvent = isEvent;
        }
    }
}
