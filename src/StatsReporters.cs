/*
 * Builds analytics records and hands them to the StatsManager queue. MatchStatSender snapshots
 * current energy, gold, hard currency, minigames won and unlocked rooms into a MatchStat. It then
 * copies that snapshot into a typed event whose serversideId names the server-side record kind.
 * SocialStatSender instead builds a loose dictionary from MatchStat.GetBaseStat, attaches Ensure
 * entries that describe rows by column values, and packs both as JSON strings into a GenericStat.
 * Each Ensure key is also written into the main dictionary with the value "ensure", which pairs a
 * dictionary entry with the Ensure of the same key.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Newtonsoft.Json;
using UnityEngine;

public static class StatExtensions {
    /// <summary>
    /// Reads values as alternating name/value pairs. ("clan_name", "x", "avatar_id", 3) becomes
    /// {clan_name: "x", avatar_id: 3}. An odd count throws IndexOutOfRangeException when the last
    /// value is read. A repeated name keeps its later value.
    /// </summary>
    public static void AddEnsure(this List<MatchStatSender.Ensure> ensures, Dictionary<string, object> dict, 
        string key, string table, params object[] values) {
        var valuesDictionary = new Dictionary<string, object>();
        for (int i = 0; i < values.Length; i += 2) {
            valuesDictionary[values[i].ToString()] = values[i + 1];
        }

        // Dictionary.Add throws if dict already holds key, so each ensure key can appear only once
        // per dictionary. The throw happens before the Ensure is added to the list, so nothing
        // half-added remains.
        dict.Add(key, "ensure");
        ensures.Add(new MatchStatSender.Ensure(key, table, valuesDictionary));
    }
}

/// <summary>
/// Each public method takes a fresh resource snapshot at call time, wraps it in an event type and
/// enqueues it. Event order in the queue therefore follows call order.
/// </summary>
public class MatchStatSender : Singleton<MatchStatSender> {
    protected StatsManager _statsManager;
    
    /// <summary>
    /// minigames_won is the level number to show minus one; showing level 12 gives 11. Deltas
    /// default to 0, so callers pass only the amounts that changed. Every manager it reads must
    /// already be registered.
    /// </summary>
    public MatchStat GetBaseMatchStat(int energyDelta = 0, int goldDelta = 0, int hcDelta = 0) {
        return new MatchStat(
            Manager.Get<EnergyManager>().currentEnergy.Value,
            energyDelta,
            Manager.Get<CurrencyManager>().currency.Value,
            goldDelta,
            Manager.Get<MinigameManager>().GetLevelNumberToShow() - 1,
            Manager.Get<LevelManager>().GetUnlockedLevels(),
            Manager.Get<CurrencyManager>().hardCurrency.Value,
            hcDelta);
    } 
    /// <summary>
    /// Resolves the StatsManager on first use and caches it. The lookup repeats only while the
    /// cached value is null.
    /// </summary>
    public StatsManager statsManager {
        get {
            if (_statsManager == null) {
                _statsManager = Manager.Get<StatsManager>();
            }

            return _statsManager;
        }
    }

    public void MinigameStart(string room_name, string level_id, int level_number, 
        bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string minigame_id) {
        var stat = new MinigameStartStat(
            GetBaseMatchStat(), room_name, level_id, level_number, skill_enabled, skill_value, skill_difficulty, hard, minigame_id);
        statsManager.EnqueueStat(stat);
    }
    
    public void BoosterUse(string room_name, string level_id, int level_number,
        int moves_available, int moves_left, int ads_shown, string boosterName, string minigameId) {
        var stat = new BoosterUseEvent(
            GetBaseMatchStat(), room_name, level_id, level_number, moves_available, moves_left, ads_shown, boosterName, minigameId);
        statsManager.EnqueueStat(stat);
    }
    
    public void BoosterBought(string room_name, string level_id, int level_number,
        int moves_available, int moves_left, int ads_shown, string booster_name, int booster_amount, int cost) {
        // The booster cost is passed as the hard-currency delta, and the energy and gold deltas
        // are 0. With cost 50, hc_delta is 50 and hc is the balance at call time.
        var stat = new BoosterBoughtEvent(
            GetBaseMatchStat(0, 0, cost), room_name, level_id, level_number, moves_available, moves_left, ads_shown, booster_name, booster_amount);
        // Logs the full serialized event before enqueuing it, and only for this event and
        // MinigameFinish.
        Debug.Log(JsonConvert.SerializeObject(stat));
        statsManager.EnqueueStat(stat);
    }
    
    public void DevModeActivated() {
        var stat = new DevModeStat(GetBaseMatchStat());
        statsManager.EnqueueStat(stat);
    }

    public void MinigameFinish(string room_name, string level_id, int level_number, string finish_state_name, 
        int moves_available, int moves_left, int ads_shown, string minigame_id, int energyDelta, 
        int goldDelta, int hcDelta, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, int bombMixes) {
        var stat = new MinigameFinishStat(
            GetBaseMatchStat(energyDelta, goldDelta, hcDelta), 
            room_name, level_id,
            level_number,
            finish_state_name, 
            moves_available, 
            moves_left,
            ads_shown, 
            minigame_id,
            Manager.Get<MinigameManager>().currentData.winStreak,
            skill_enabled, 
            skill_value, 
            skill_difficulty,
            hard, 
            bombMixes
        );
        Debug.Log(JsonConvert.SerializeObject(stat));
        statsManager.EnqueueStat(stat);
    }
    

    public void OnGoalFinished(string room_name, string level_id, int level_number, int moves_left,
        string minigame_id, string goal_name, float completed_percentage) {
        var stat = new GoalFinishStat(
            GetBaseMatchStat(), room_name, level_id, level_number, moves_left, minigame_id, goal_name, completed_percentage);
        statsManager.EnqueueStat(stat);
    }

    public void OnFurniturePlaced(string room_name, string furniture_name, int gold_delta) {
        var stat = new FurniturePlacementState(GetBaseMatchStat(0, gold_delta), room_name, furniture_name);
        statsManager.EnqueueStat(stat);
        // After enqueuing, levels are saved only when a PlayerDataManager is registered, so this
        // works where that manager is absent.
        if (Manager.Contains<PlayerDataManager>()) {
            Manager.Get<PlayerDataManager>().SaveLevels();
        }
    }

    public void OnEnterNewWorld(string room_name) {
        var stat = new EnterNewWorldEvent(GetBaseMatchStat(), room_name);
        statsManager.EnqueueStat(stat);
    }


    public void OnAdRequest(string ad_request_purpose, int energy, int hcDelta) {
        // The energy argument becomes energy_delta, not the absolute energy. The absolute value
        // still comes from the EnergyManager snapshot.
        var stat = new AdRequestEvent(GetBaseMatchStat(energy, 0, hcDelta), ad_request_purpose);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnOfferpackOpened(string offerId, bool automatic) {
        var stat = new OfferpackOpened(GetBaseMatchStat(), offerId, automatic);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnPackageBought(string packageId, int hc_delta, int energyDelta = 0) {
        // energyDelta is optional and defaults to 0. hc_delta is the hard-currency change this
        // package records.
        var stat = new PackageGranted(GetBaseMatchStat(energyDelta, 0, hc_delta), packageId);
        statsManager.EnqueueStat(stat);
    }

    /// <summary>
    /// The chest type ends up in the event's chest_name field.
    /// </summary>
    public void OnChestClaimed(string chestType, string chestContent, int goldDelta, int hcDelta) {
        var stat = new ChestClaimed(GetBaseMatchStat(0, goldDelta, hcDelta), chestType, chestContent);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnNotificationSheduled(string notificationId, string notificationGroup) {
        var stat = new NotificationScheduled(GetBaseMatchStat(), notificationId, notificationGroup);
        statsManager.EnqueueStat(stat);
    }

    public void OnNotificationClicked(string notificationId, string notificationGroup) {
        var stat = new NotificationClicked(GetBaseMatchStat(), notificationId, notificationGroup);
        statsManager.EnqueueStat(stat);
    }

    public void OnNotificationCanceled(string notificationId, string notificationGroup) {
        var stat = new NotificationCanceled(GetBaseMatchStat(), notificationId, notificationGroup);
        statsManager.EnqueueStat(stat);
    }

    /// <summary>
    /// Describes a row in a table, identified by column values and referenced from a stat
    /// dictionary by key. The main dictionary stores only the placeholder "ensure" under that key.
    /// </summary>
    public class Ensure {
        public string key;
        public string table;
        public Dictionary<string, object> values;

        public Ensure(string key, string table, Dictionary<string, object> values) {
            this.key = key;
            this.table = table;
            this.values = values;
        }

        /// <summary>
        /// Convenience form with one column. {columnName: value} is the entire value set.
        /// </summary>
        public static Ensure SingleEnsure(string key, string table, string columnName, string value) {
            return new Ensure(key, table, new Dictionary<string, object>() {
                {columnName, value}
            });
        } 

        /// <summary>
        /// Takes a ready-made value dictionary and keeps its reference; it does not copy it. As
        /// with AddEnsure, a key already in dict makes Add throw before the Ensure is appended.
        /// </summary>
        public static void AddEnsureToStructures(Dictionary<string, object> dict, List<Ensure> ensures, string key, string table,
            Dictionary<string, object> values) {
            dict.Add(key, "ensure");
            ensures.Add(new Ensure(key, table, values));
        }
        
        public static void AddEnsureToStructures(Dictionary<string, object> dict, List<Ensure> ensures, string key,
            string table,
            params object[] values) {
            var valuesDictionary = new Dictionary<string, object>();
            // Same even/odd pairing as StatExtensions.AddEnsure: names at even indexes and values
            // at the following odd index. An odd count throws.
            for (int i = 0; i < values.Length; i += 2) {
                valuesDictionary[values[i].ToString()] = values[i + 1];
            }

            dict.Add(key, "ensure");
            ensures.Add(new Ensure(key, table, valuesDictionary));
        }
    }

    //-----------------------------------------= MATCHSTATS =-------------------------------------

    public class MatchStat : StatsManager.Stat {
        /// <summary>
        /// Absolute balances at snapshot time. Each *_delta field holds the change the event
        /// records; hc and hc_delta are the hard currency.
        /// </summary>
        public int energy;
        public int energy_delta;
        public int gold;
        public int gold_delta;
        public int minigames_won;
        public int rooms_unlocked;
        public int hc;
        public int hc_delta;

        /// <summary>
        /// Parameterless form for subclasses that fill fields themselves, such as the funnel stat
        /// or GoalFinished.
        /// </summary>
        public MatchStat() {  }

        public MatchStat(int energy, int energy_delta, int gold, int gold_delta, int minigames_won, int rooms_unlocked,
            int hc, int hc_delta) {
            this.energy = energy;
            this.energy_delta = energy_delta;
            this.gold = gold;
            this.gold_delta = gold_delta;
            this.minigames_won = minigames_won;
            this.rooms_unlocked = rooms_unlocked;
            this.hc = hc;
            this.hc_delta = hc_delta;
        }
        
        /// <summary>
        /// Same values as GetBaseMatchStat, but hard currency goes under "pearls" and
        /// "pearls_delta". Each call returns a new dictionary, so callers can add their own keys to
        /// it.
        /// </summary>
        public static Dictionary<string, object> GetBaseStat(int energyDelta = 0, int goldDelta = 0, int hcDelta = 0) {
            return new Dictionary<string, object>() {
                { "energy", Manager.Get<EnergyManager>().currentEnergy.Value },
                { "energy_delta", energyDelta },
                { "gold", Manager.Get<CurrencyManager>().currency.Value },
                { "gold_delta", goldDelta },
                { "minigames_won", Manager.Get<MinigameManager>().GetLevelNumberToShow() - 1 },
                { "rooms_unlocked", Manager.Get<LevelManager>().GetUnlockedLevels() },
                { "pearls", Manager.Get<CurrencyManager>().hardCurrency.Value },
                { "pearls_delta", hcDelta },
            };
        }
    }

    public class MinigameStartStat : MatchStat {
        public string room_name;
        public string level_id;
        public int level_number;
        public bool skill_enabled;
        public float skill_value;
        public string skill_difficulty;
        public bool hard;
        public string minigame_id;
        /// <summary>
        /// This overload stores neither skill_enabled, skill_value nor skill_difficulty; those
        /// fields keep their defaults (false, 0, null).
        /// </summary>
        public MinigameStartStat(
            int energy, int energy_delta, int gold, int gold_delta, int minigames_won, int rooms_unlocked,
            string room_name, string level_id, int level_number, int hc, int hc_delta, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string minigame_id) : base(energy, energy_delta, gold, gold_delta, minigames_won, rooms_unlocked, hc, hc_delta) {
            serversideId = "match3minigameStart";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.hard = hard;
            this.minigame_id = minigame_id;
        }
        
        /// <summary>
        /// Copies all eight snapshot fields, including the deltas, then sets every event field,
        /// including the skill fields.
        /// </summary>
        public MinigameStartStat(
            MatchStat stat, string room_name, string level_id, int level_number, bool skill_enabled, float skill_value, string skill_difficulty, bool hard, string minigame_id) : base
            (stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta) {
            serversideId = "match3minigameStart";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.skill_enabled = skill_enabled;
            this.skill_value = skill_value;
            this.skill_difficulty = skill_difficulty;
            this.hard = hard;
            this.minigame_id = minigame_id;
        }
    }

    /// <summary>
    /// Sent when a booster is used. It carries move counts and ads shown alongside the snapshot.
    /// </summary>
    public class BoosterUseEvent : MatchStat {
        public string room_name;
        public string level_id;
        public int level_number;
        public int moves_available;
        public int moves_left;
        public int ads_shown;
        public string booster_name;
        public string minigame_id;
        
        public BoosterUseEvent(
            MatchStat stat, string room_name, string level_id, int level_number, int moves_available, int moves_left, int ads_shown, string booster_name, string minigameId) : base
            (stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta) {
            serversideId = "match3boosterUse";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.moves_available = moves_available;
            this.moves_left = moves_left;
            this.ads_shown = ads_shown;
            this.booster_name = booster_name;
            minigame_id = minigameId;
        }
    }

    /// <summary>
    /// Unlike BoosterUseEvent it has no minigame_id. Instead it carries booster_amount, and the
    /// price arrives through the snapshot's hc_delta.
    /// </summary>
    public class BoosterBoughtEvent : MatchStat {
        public string room_name;
        public string level_id;
        public int level_number;
        public int moves_available;
        public int moves_left;
        public int ads_shown;
        public string booster_name;
        public int booster_amount;

        public BoosterBoughtEvent(MatchStat stat,
            string room_name, string level_id, int level_number, int moves_available, int moves_left, int ads_shown, string booster_name, int booster_amount) :
            base(stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta) {
            serversideId = "match3boosterBoughtEvent";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.moves_available = moves_available;
            this.moves_left = moves_left;
            this.ads_shown = ads_shown;
            this.booster_name = booster_name;
            this.booster_amount = booster_amount;
        }
    }

    /// <summary>
    /// Carries only the resource snapshot plus its serversideId.
    /// </summary>
    public class DevModeStat : MatchStat {
        public DevModeStat(MatchStat stat) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3devMode";
        }
    } 

    /// <summary>
    /// Combines the finish state, move and ad counts, win streak, skill settings and bomb mix count
    /// with a snapshot whose deltas come from the caller.
    /// </summary>
    public class MinigameFinishStat : MatchStat {
        public string room_name;
        public string level_id;
        public int level_number;
        public string minigame_id;
        public string finish_state_name; 
        public int moves_available;
        public int moves_left;
        public int ads_shown;
        public int win_streak;
        public bool skill_enabled;
        public float skill_value;
        public string skill_difficulty;
        public bool hard;
        public int bombMixes;
        
        public MinigameFinishStat(
            MatchStat stat,
            string room_name, 
            string level_id, 
            int level_number, 
            string finish_state_name, 
            int moves_available, 
            int moves_left, 
            int ads_shown, 
            string minigame_id, 
            int win_streak,
            bool skill_enabled,
            float skill_value,
            string skill_difficulty,
            bool hard,
            int bombMixes) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta) {
            serversideId = "match3minigameFinish";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.minigame_id = minigame_id;
            this.finish_state_name = finish_state_name;
            this.moves_available = moves_available;
            this.moves_left = moves_left;
            this.ads_shown = ads_shown;
            this.win_streak = win_streak;
            this.skill_enabled = skill_enabled;
            this.skill_value = skill_value;
            this.skill_difficulty = skill_difficulty;
            this.hard = hard;
            this.bombMixes = bombMixes;
        }
        }

    /// <summary>
    /// completed_percentage is stored as given, with no range check.
    /// </summary>
    public class GoalFinishStat : MatchStat {
        public string room_name;
        public string level_id;
        public int level_number;
        public string minigame_id;
        public int moves_left;
        public string goal_name;
        public float completed_percentage;

        public GoalFinishStat(MatchStat stat, 
            string room_name, 
            string level_id,
            int level_number,
            int moves_left,
            string minigame_id,
            string goal_name,
            float completed_percentage) : base (
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked, stat.hc, stat.hc_delta) {
            serversideId = "match3finishedGoal";
            this.room_name = room_name;
            this.level_id = level_id;
            this.level_number = level_number;
            this.minigame_id = minigame_id;
            this.moves_left = moves_left;
            this.goal_name = goal_name;
            this.completed_percentage = completed_percentage;
        }
    }

    /// <summary>
    /// The gold spent arrives as gold_delta in the snapshot, and energy and hard-currency deltas
    /// are 0.
    /// </summary>
    public class FurniturePlacementState : MatchStat {
        public string room_name; 
        public string furniture_name;

        public FurniturePlacementState(MatchStat stat, string room_name, string furniture_name) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3FurniturePlacement";
            this.room_name = room_name;
            this.furniture_name = furniture_name;
        }
    }

    /// <summary>
    /// Carries only the room name on top of the snapshot.
    /// </summary>
    public class EnterNewWorldEvent : MatchStat {
        public string room_name; 
        
        public EnterNewWorldEvent(MatchStat stat, string room_name) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3EnterNewWorld";
            this.room_name = room_name;
        }
    }

    /// <summary>
    /// ad_request_purpose is stored as given, with no check of its value.
    /// </summary>
    public class AdRequestEvent : MatchStat {
        public string ad_request_purpose;
        
        public AdRequestEvent(MatchStat stat, string ad_request_purpose) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3AdRequestEvent";
            this.ad_request_purpose = ad_request_purpose;
        }
    }

    /// <summary>
    /// automatic is stored as passed and carries no other logic.
    /// </summary>
    public class OfferpackOpened : MatchStat {
        public string offerId;
        public bool automatic;
        
        public OfferpackOpened(MatchStat stat, string offerId, bool automatic) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3OfferpackOpened";
            this.offerId = offerId;
            this.automatic = automatic;
        }
    }
    
    /// <summary>
    /// package_name holds the packageId passed by OnPackageBought.
    /// </summary>
    public class PackageGranted : MatchStat {
        public string package_name;
        
        public PackageGranted(MatchStat stat, string package_name) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3GrantPackage";
            this.package_name = package_name;
        }
    }
    
    /// <summary>
    /// The constructor's chestType argument is stored in chest_name.
    /// </summary>
    public class ChestClaimed : MatchStat {
        public string content;
        public string chest_name;
        
        public ChestClaimed(MatchStat stat, string chestType, string content) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            serversideId = "match3ChestClaimed";
            this.chest_name = chestType;
            this.content = content;
        }
    }

    /// <summary>
    /// Declares no members beyond MatchStat and sets no serversideId.
    /// </summary>
    public class GoalFinished : MatchStat {
        
    }

    /// <summary>
    /// notification_type holds the group passed in. The three notification events differ only in
    /// serversideId.
    /// </summary>
    public class NotificationScheduled : MatchStat {
        public string notification_id;
        public string notification_type;

        public NotificationScheduled(MatchStat stat, string notificationId, string notificationGroup) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            this.serversideId = "match3notificationScheduled";
            notification_id = notificationId;
            this.notification_type = notificationGroup;
        }
    }
    
    public class NotificationClicked : MatchStat {
        public string notification_id;
        public string notification_type;

        public NotificationClicked(MatchStat stat, string notificationId, string notificationGroup) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            this.serversideId = "match3notificationClicked";
            notification_id = notificationId;
            this.notification_type = notificationGroup;
        }
    }
    
    public class NotificationCanceled : MatchStat {
        public string notification_id;
        public string notification_type;

        public NotificationCanceled(MatchStat stat, string notificationId, string notificationGroup) : base(
            stat.energy, stat.energy_delta, stat.gold, stat.gold_delta, stat.minigames_won, stat.rooms_unlocked,
            stat.hc, stat.hc_delta) {
            this.serversideId = "match3notificationCanceled";
            notification_id = notificationId;
            this.notification_type = notificationGroup;
        }
    }

}


//-----------------------------------------= GENERIC STAT =-------------------------------------

public class GenericStat : StatsManager.Stat {
    /// <summary>
    /// stat_id names the event kind. main_json and ensures are JSON snapshots taken when the
    /// constructor runs.
    /// </summary>
    public string stat_id;
    public string main_json;
    public string ensures;

    /// <summary>
    /// Both payloads are serialized immediately, so later changes to main or ensures do not reach
    /// this stat. An empty ensures list serializes as "[]".
    /// </summary>
    public GenericStat(string stat_id, Dictionary<string, object> main, List<MatchStatSender.Ensure> ensures) {
        serversideId = "match3GenericStatEndPoint";
        this.stat_id = stat_id;
        this.main_json = JsonConvert.SerializeObject(main);
        this.ensures = JsonConvert.SerializeObject(ensures);
    }
    
}

/// <summary>
/// Builds clan, energy-gift, message and profile events as GenericStat instances through the
/// generic endpoint.
/// </summary>
public class SocialStatSender : Singleton<SocialStatSender> {
    protected StatsManager _statsManager;
    /// <summary>
    /// Resolves the StatsManager lazily and caches it, the same way as MatchStatSender.
    /// </summary>
    public StatsManager statsManager {
        get {
            if (_statsManager == null) {
                _statsManager = Manager.Get<StatsManager>();
            }

            return _statsManager;
        }
    }


    /// <summary>
    /// Enqueues one event of each kind with fixed sample values, apart from OnMessegeSend, which is
    /// not called.
    /// </summary>
    public void TestAll() {
        var name = "pomidory";
        var nick = "alfa";
        OnClanCreated(name, 1);
        OnClanJoin(name, 1, "test");
        OnClanLeave(name, 1, "test");
        OnClanRemove(name, 1, "test");
        OnEnergyRequest(name, 1);
        OnEnergySend(name, 1, 1);
        OnEnergyCollect(name, 1, 1);
        OnProfileChange(nick, 1, true, true, 1);
        OnFacebookConnected(1);
    }

    void AddClanNameToParam(string clanName, int avatar, Dictionary<string, object> dict, List<MatchStatSender.Ensure> ensures) {
        // The clan Ensure lives under the key "clan_id" in table "clan", keyed by clan name and
        // avatar id.
        ensures.AddEnsure(dict, "clan_id", "clan", "clan_name", clanName, "avatar_id", avatar); 
    }

    /// <summary>
    /// The deltas go straight to GetBaseStat. The only extra key is the clan ensure, so the event
    /// carries just the snapshot and the clan reference.
    /// </summary>
    private GenericStat GetStatWithClan(string clanName, int clanAvatar, string id, int energyDelta = 0, int goldDelta = 0, int hcDelta = 0) {
        var dict = MatchStatSender.MatchStat.GetBaseStat(energyDelta, goldDelta, hcDelta); 
        var ensures = new List<MatchStatSender.Ensure>();
        AddClanNameToParam(clanName, clanAvatar, dict, ensures);
        return new GenericStat(id, dict, ensures);
    }
    
    public void OnClanCreated(string clanName, int clanAvatar) {
        statsManager.EnqueueStat(GetStatWithClan(clanName, clanAvatar, "clan_create_event"));
    }
    
    public void OnClanJoin(string clanName, int clanAvatar, string joinType) {
        var dict = MatchStatSender.MatchStat.GetBaseStat(); 
        var ensures = new List<MatchStatSender.Ensure>();
        // Each event uses distinct ensure keys, so both Add calls succeed. The type ensure goes
        // first, and list order follows call order.
        ensures.AddEnsure(dict, "clan_join_type_id", "clan_join_type", "clan_join_type_name", joinType);
        ensures.AddEnsure(dict, "clan_id", "clan", "clan_name", clanName, "avatar_id", clanAvatar);
        var stat = new GenericStat("clan_join_event", dict, ensures);
        statsManager.EnqueueStat(stat);
 
    }
    
    public void OnClanLeave(string clanName, int clanAvatar, string leaveType) {
        var dict = MatchStatSender.MatchStat.GetBaseStat(); 
        var ensures = new List<MatchStatSender.Ensure>();
        ensures.AddEnsure(dict, "clan_leave_type_id", "clan_leave_type", "clan_leave_type_name", leaveType);
        ensures.AddEnsure(dict, "clan_id", "clan", "clan_name", clanName, "avatar_id", clanAvatar);
        var stat = new GenericStat("clan_leave_event", dict, ensures);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnClanRemove(string clanName, int clanAvatar, string removeType) {
        var dict = MatchStatSender.MatchStat.GetBaseStat(); 
        var ensures = new List<MatchStatSender.Ensure>();
        ensures.AddEnsure(dict, "clan_remove_type_id", "clan_remove_type", "clan_remove_type_name", removeType);
        ensures.AddEnsure(dict, "clan_id", "clan", "clan_name", clanName, "avatar_id", clanAvatar);
        var stat = new GenericStat("clan_remove_event", dict, ensures);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnEnergyRequest(string clanName, int clanAvatar) {
        statsManager.EnqueueStat(GetStatWithClan(clanName, clanAvatar, "energy_request_event"));
    }
    
    public void OnEnergySend(string clanName, int clanAvatar, int hc_delta) {
        // hc_delta is passed as the third delta and becomes "pearls_delta".
        statsManager.EnqueueStat(GetStatWithClan(clanName, clanAvatar, "energy_send_event", 0, 0, hc_delta));
    }

    public void OnEnergyCollect(string clanName, int clanAvatar, int energy_delta) {
        // energy_delta fills the first optional parameter, so it becomes "energy_delta", and gold
        // and pearls deltas stay 0.
        var stat = GetStatWithClan(clanName, clanAvatar, "energy_collect_event", energy_delta);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnMessegeSend(string clanName, int clanAvatar, string message) {
        var dict = MatchStatSender.MatchStat.GetBaseStat(); 
        var ensures = new List<MatchStatSender.Ensure>();
        // The message is stored as a plain value in the main dictionary. Only the clan gets an
        // ensure.
        dict.Add("message", message);
        ensures.AddEnsure(dict, "clan_id", "clan", "clan_name", clanName, "avatar_id", clanAvatar);
        var stat = new GenericStat("message_send_event", dict, ensures);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnProfileChange(string profileName, int avatar, bool wasRandomUsed, bool firstTime, int hc_delta) {
        // hc_delta becomes "pearls_delta", and the profile fields are plain values. The ensures
        // list stays empty.
        var dict = MatchStatSender.MatchStat.GetBaseStat(0, 0, hc_delta); 
        var ensures = new List<MatchStatSender.Ensure>();
        dict.Add("profile_name", profileName);
        dict.Add("avatar_id", avatar);
        dict.Add("is_random", wasRandomUsed);
        dict.Add("is_first", firstTime);
        var stat = new GenericStat("profile_change_event", dict, ensures);
        statsManager.EnqueueStat(stat);
    }
    
    public void OnFacebookConnected(int hc_delta) {
        // Only the snapshot with its pearls delta is sent, with an empty ensures list.
        var dict = MatchStatSender.MatchStat.GetBaseStat(0, 0, hc_delta);
        var ensures = new List<MatchStatSender.Ensure>();
        var stat = new GenericStat("facebook_connection_event", dict, ensures);
        statsManager.EnqueueStat(stat);
    }
    
    
}
