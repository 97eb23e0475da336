/*
 * Records one-time funnel actions as stats for the StatsManager. RaiseFunnelEvent runs every
 * filter. If all of them pass, it queues a FunnelStatsReporterStat, marks the action as sent and
 * writes the whole object to PlayerPrefs as JSON. The manager pulls queued stats through
 * UpdateAndCheck and GetStat. Instance loads lazily and restores the sent set, so an action
 * already sent stays filtered in later sessions.
 */
using System.Collections.Generic;
using Common.Managers;
using Newtonsoft.Json;
using UnityEngine;
using System;

[System.Serializable]
public class HomeDesignFunnel : StatReporter {
    
    /// <summary>
    /// PlayerPrefs key under which the serialized funnel is stored and from which it is restored.
    /// </summary>
    private const string START_FUNNEL_KEY = "start_funnel_key";

    private static HomeDesignFunnel _instance;
    public static HomeDesignFunnel Instance {
        get {
            if (_instance == null) _instance = LoadFunnel();
            return _instance;
        }
    }
    
    Queue<FunnelStatsReporterStat> stats = new Queue<FunnelStatsReporterStat>();

    [System.NonSerialized]
    public HashSet<Func<string, bool>> filters = new HashSet<Func<string, bool>>();
    
    public HashSet<string> sendedActions = new HashSet<string>();

    public HomeDesignFunnel() {
        
    }

    public static HomeDesignFunnel LoadFunnel() {
        string str = PlayerPrefs.GetString(START_FUNNEL_KEY, null);
        HomeDesignFunnel funnel = null;
        if (string.IsNullOrEmpty(str)) {
            funnel = new HomeDesignFunnel();
        } else {
            funnel = JsonConvert.DeserializeObject<HomeDesignFunnel>(str);
        }

        // The funnel is added as a reporter only while the tutorial step is not Finish.
        if (Manager.Get<TutorialManager>().GetStep() != TutorialEnum.Finish) {
            Manager.Get<StatsManager>().AddReporter(funnel);
        }
        // filters is marked NonSerialized, so the duplicate check is added again on every load,
        // whether the funnel is new or deserialized.
        funnel.filters.Add(funnel.NoEverSended);
        return funnel;
    }

    public void Save() {
        PlayerPrefs.SetString(START_FUNNEL_KEY, JsonConvert.SerializeObject(this));
    }

    public override StatsManager.Stat GetStat() {
        // Dequeue throws on an empty queue, so a true result from UpdateAndCheck is the
        // precondition for this call.
        return stats.Dequeue();
    }

    public override bool UpdateAndCheck() {
        return stats.Count > 0;
    }

    public void RaiseFunnelEvent(string action) {
        foreach (var func in filters) {
            // Any filter that returns false drops the action. With only NoEverSended registered, a
            // second raise of the same action string does nothing.
            if(!func(action)) return;
        }

        Debug.LogFormat("Sending: {0}", action.ToString());
        stats.Enqueue(new FunnelStatsReporterStat(action));
        sendedActions.Add(action);
        Save();
    }

    public bool NoEverSended(string action) {
        return !sendedActions.Contains(action);
    }
    
    public class FunnelStatsReporterStat  : MatchStatSender.MatchStat {
        public string action_type;
        
        public FunnelStatsReporterStat(string action) {
            // Only these resource fields are copied from the base snapshot; hc and hc_delta keep
            // their default of 0.
            serversideId = "match3StartFunnel";
            action_type = action;
            var s = MatchStatSender.get.GetBaseMatchStat();
            energy = s.energy;
            energy_delta = s.energy_delta;
            gold = s.gold;
            gold_delta = s.gold_delta;
            minigames_won = s.minigames_won;
            rooms_unlocked = s.rooms_unlocked;
        }
    }
}
