using System;
using Common.Managers;
using SocialEngine;

/// <summary>
/// Builds live-event analytics records on top of a base match stat snapshot and queues them on
/// StatsManager. Each nested type sets serversideId, which tells the server which event the record
/// is.
/// </summary>
public class EventStatSender : Singleton<EventStatSender>
{
    #region LiveEvents
    /// <summary>
    /// Copies the shared currency and progress fields from the given snapshot, then adds the event
    /// and stage fields.
    /// </summary>
    public class IngameEventEnterStage : MatchStatSender.MatchStat
    {
        public string ingame_event_name;
        public string stage_name;
        public int stages;
        public string date_start;
        public string date_stop;

        /// <summary>
        /// The dates arrive already formatted as strings. The static helpers below produce them
        /// with DateTime.ToString().
        /// </summary>
        public IngameEventEnterStage(MatchStatSender.MatchStat stat, string ingame_event_name, string stage_name, int stages, string date_start, string date_stop) :
            base(stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta)
        {
            serversideId = "match3IngameEventEnterStage";
            this.ingame_event_name = ingame_event_name;
            this.stage_name = stage_name;
            this.stages = stages;
            this.date_start = date_start;
            this.date_stop = date_stop;
        }
    }

    public class IngameEventFinishStage : MatchStatSender.MatchStat
    {
        public string ingame_event_name;
        public string stage_name;
        public int stages;
        public string date_start;
        public string date_stop;

        public IngameEventFinishStage(MatchStatSender.MatchStat stat, string ingame_event_name, string stage_name, int stages, string date_start, string date_stop) :
            base(stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta)
        {
            serversideId = "match3IngameEventFinishStage";
            this.ingame_event_name = ingame_event_name;
            this.stage_name = stage_name;
            this.stages = stages;
            this.date_start = date_start;
            this.date_stop = date_stop;
        }
    }

    public class IngameEventBuyStage : MatchStatSender.MatchStat
    {
        public string ingame_event_name;
        public string stage_name;

        public IngameEventBuyStage(MatchStatSender.MatchStat stat, string ingame_event_name, string stage_name) :
            base(stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta)
        {
            serversideId = "match3IngameEventBuyStage";
            this.ingame_event_name = ingame_event_name;
            this.stage_name = stage_name;
        }
    }

    /// <summary>
    /// Reuses the minigame start payload, but reports the event's own win count instead of the
    /// snapshot's.
    /// </summary>
    public class IngameEventMinigameStart : MatchStatSender.MinigameStartStat
    {
        public string ingame_event_name;
        public string stage_name;

        public IngameEventMinigameStart(MatchStatSender.MatchStat stat, int event_minigames_won, string room_name, string level_id, int level_number, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string minigame_id,
            string ingame_event_name, string stage_name) :
            base(stat, room_name, level_id, level_number, skill_enabled, skill_value, skill_difficulty, hard, minigame_id)
        {
            serversideId = "match3IngameEventMinigameStart";
            // This must follow the base constructor, which sets minigames_won from the snapshot.
            // Setting it here replaces that value with the event-specific count.
            minigames_won = event_minigames_won;
            this.ingame_event_name = ingame_event_name;
            this.stage_name = stage_name;
        }
    }

    public class IngameEventMinigameFinish : MatchStatSender.MinigameFinishStat
    {
        public string ingame_event_name;
        public string stage_name;

        public IngameEventMinigameFinish(MatchStatSender.MatchStat stat, int event_minigames_won, string room_name, string level_id, int level_number, string finish_state_name, int moves_available, int moves_left, int ads_shown, string minigame_id,
            int win_streak, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string ingame_event_name, string stage_name, int bombMixes) :
            base(stat, room_name, level_id, level_number, finish_state_name, moves_available, moves_left, ads_shown, minigame_id, win_streak, skill_enabled, skill_value, skill_difficulty, hard, bombMixes)
        {
            // Same as the start record: the event win count overwrites the one copied from the
            // snapshot.
            serversideId = "match3IngameEventMinigameFinish";
            this.ingame_event_name = ingame_event_name;
            this.stage_name = stage_name;
            this.minigames_won = event_minigames_won;
        }
    }
    #endregion LiveEvents

    protected StatsManager _statsManager;

    public StatsManager statsManager
    {
        get
        {
            // Resolved lazily and cached on first access. The static helpers below don't use this
            // cache and call Manager.Get each time.
            if (_statsManager == null) _statsManager = Manager.Get<StatsManager>();
            return _statsManager;
        }
    }

    /// <summary>
    /// Forwards to the MatchStatSender singleton. Every delta defaults to zero, so callers only
    /// pass the currencies that changed.
    /// </summary>
    public static MatchStatSender.MatchStat GetBaseMatchStat(int energyDelta = 0, int goldDelta = 0, int hcDelta = 0)
    {
        return Singleton<MatchStatSender>.get.GetBaseMatchStat(energyDelta, goldDelta, hcDelta);
    }

    public static void OnEventEnterStage(string ingame_event_name, string stage_name, int stages, DateTime date_start, DateTime date_stop)
    {
        // DateTime.ToString() with no format uses the device's current culture, so the same date
        // can be sent in different text forms.
        Manager.Get<StatsManager>().EnqueueStat(new IngameEventEnterStage(GetBaseMatchStat(), ingame_event_name, stage_name, stages, date_start.ToString(), date_stop.ToString()));
    }

    public static void OnEventFinishStage(string ingame_event_name, string stage_name, int stages, DateTime date_start, DateTime date_stop)
    {
        Manager.Get<StatsManager>().EnqueueStat(new IngameEventFinishStage(GetBaseMatchStat(), ingame_event_name, stage_name, stages, date_start.ToString(), date_stop.ToString()));
    }

    public static void OnEventBuyStage(string ingame_event_name, string stage_name, int hc_delta)
    {
        // Buying a stage spends hard currency, so the positive amount is negated. For example,
        // hc_delta 50 is recorded as hcDelta -50.
        Manager.Get<StatsManager>().EnqueueStat(new IngameEventBuyStage(GetBaseMatchStat(hcDelta: -hc_delta), ingame_event_name, stage_name));
    }

    public static void OnIngameEventMinigameStart(int event_minigames_won, string room_name, string level_id, int event_level_number, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string minigame_id,
        string ingame_event_name, string stage_name)
    {
        var ingameEventMinigameStart = new IngameEventMinigameStart(GetBaseMatchStat(), event_minigames_won, room_name, level_id, event_level_number, skill_enabled, skill_value, skill_difficulty, hard, minigame_id, ingame_event_name, stage_name);
        Manager.Get<StatsManager>().EnqueueStat(ingameEventMinigameStart);
    }

    public static void OnIngameEventMinigameFinish(int event_minigames_won, string room_name, string level_id, int level_number, string finish_state_name, int moves_available, int moves_left, int ads_shown, string minigame_id, int energyDelta, int goldDelta, int hcDelta,
        bool skill_enabled,
        float skill_value, string skill_difficulty,
        bool hard, string ingame_event_name, string stage_name, int bombMixes)
    {
        // The win streak is read from MinigameManager when the record is queued; the caller
        // doesn't pass it.
        var ingameEventMinigameFinish = new IngameEventMinigameFinish(GetBaseMatchStat(energyDelta, goldDelta, hcDelta), event_minigames_won, room_name, level_id, level_number, finish_state_name, moves_available, moves_left, ads_shown, minigame_id,
            Manager.Get<MinigameManager>().currentData.winStreak, skill_enabled, skill_value, skill_difficulty, hard, ingame_event_name, stage_name, bombMixes);
        Manager.Get<StatsManager>().EnqueueStat(ingameEventMinigameFinish);
    }

    /// <summary>
    /// Queues one enter record and one finish record for a fixed event name over a one-day window.
    /// They go to the same queue as real events.
    /// </summary>
    public static void Test()
    {
        var eventName = "TestLiveOps";
        var idStage = "1";
        OnEventEnterStage(eventName, idStage, 5, new DateTime(2019, 2, 27), new DateTime(2019, 2, 28));
        OnEventFinishStage(eventName, idStage, 5, new DateTime(2019, 2, 27), new DateTime(2019, 2, 28));
    }
}
