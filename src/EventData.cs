/*
 * Models live-op events with staged rewards. A LiveOp gains progress from AddGoal only for its own
 * type while active and unfinished. GetRewardsToClaim and rewardReady look for a stage whose
 * threshold is met. ClaimNextReward marks the first unclaimed stage in list order, grants its
 * rewards through the package system and reports stage changes to stats. HasReadyResources checks
 * that every sprite path is already loaded.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using Common.Managers;
using System;

public class LiveOpReward
{
    public string rewardType;
    public int value;
    public string iconPath;
}

public class LiveOpRewards
{
    public int required;
    public bool claimed;
    public string iconPath;
    public List<LiveOpReward> rewards;

    public void Claim()
    {
        // Builds a reward-type-to-amount map; two rewards with the same rewardType make Add throw.
        Dictionary<string,object> rewards = new Dictionary<string, object>();
        this.rewards.ForEach(reward =>
        {
            rewards.Add(reward.rewardType, reward.value);
        });
        IAPModel.Package.GrantPackage(rewards);
    }
}

public class LiveOp
{
    public string uiq;
    public DateTime start;
    public int duration;
    public string type;
    public int required;
    public string iconPath;
    public string graphicPath;
    public string representationPath;
    public string nameKey;
    public string descriptionKey;
    public string shortDescriptionKey;
    public List<LiveOpRewards> rewards;
    public int currentCount = 0;
    /// <summary>
    /// True only when every stage is claimed, so an empty stage list counts as finished.
    /// </summary>
    public bool finished
    {
        get
        {
            foreach (var reward in rewards)
            {
                if (!reward.claimed) { return false; }
            }
            return true;
        }
    }

    /// <summary>
    /// True when some unclaimed stage's required count has been reached by currentCount.
    /// </summary>
    public bool rewardReady
    {
        get
        {
            foreach (var reward in rewards)
            {
                if (!reward.claimed && reward.required <= currentCount) { return true; }
            }
            return false;
        }
    }

    /// <summary>
    /// The event is active once the player's current level number reaches the configured live-ops
    /// level.
    /// </summary>
    public static bool isActive
    {
        get
        {
            var eventActiveDay = Manager.Get<ModelManager>().events.GetLiveOpsLevelEnabled();
            var currentLevelNumber = Manager.Get<MinigameManager>().currentData.currentLevel;
            return eventActiveDay <= currentLevelNumber;
        }
    }

    public LiveOpRewards GetRewardsToClaim()
    {
        foreach (var reward in rewards)
        {
            if (!reward.claimed && reward.required <= currentCount) { return reward; }
        }

        return null;
    }

    /// <summary>
    /// Does not check required itself; rewardReady or GetRewardsToClaim tell whether the next
    /// threshold is met.
    /// </summary>
    public void ClaimNextReward()
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            if (!rewards[i].claimed)
            {
                rewards[i].claimed = true;
                rewards[i].Claim();
                // Stage names are 1-based: claiming index 0 finishes stage "1" and enters stage
                // "2" unless it was the last; the end date is start plus duration days.
                EventStatSender.OnEventFinishStage(uiq, (i+1).ToString(), rewards.Count, start, start.AddDays(duration));
                if (i < rewards.Count - 1)
                {
                    EventStatSender.OnEventEnterStage(uiq, (i + 2).ToString(), rewards.Count, start, start.AddDays(duration));
                }
                return;
            }
        }
    }

    public void AddGoal(string type, int count)
    {
        if (isActive && this.type == type && !finished)
        {
            if (currentCount == 0)
            {
                EventStatSender.OnEventEnterStage(uiq, 1.ToString(), rewards.Count, start, start.AddDays(duration));
            }
            // Progress keeps accumulating past thresholds, so several stages can become claimable
            // at once.
            currentCount += count;
        }
    }


    /// <summary>
    /// Every icon, graphic, representation, stage icon and item icon path must already be a key in
    /// readyResources.
    /// </summary>
    public static bool HasReadyResources(LiveOp liveOp, Dictionary<string, Sprite> readyResources)
    {
        if (!readyResources.ContainsKey(liveOp.iconPath)){ return false; }
        if (!readyResources.ContainsKey(liveOp.graphicPath)){ return false; }
        if (!readyResources.ContainsKey(liveOp.representationPath)) { return false; }

        foreach (var reward in liveOp.rewards)
        {
            if (!readyResources.ContainsKey(reward.iconPath)) { return false; }
            foreach (var item in reward.rewards)
            {
                if (!readyResources.ContainsKey(item.iconPath)) { return false; }
            }
        }

        return true;
    }
}
