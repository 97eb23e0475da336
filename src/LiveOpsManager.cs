/*
 * Keeps the list of LiveOp entries, saved as JSON in PlayerPrefs, and merges in the config fetched
 * from the CDN. Downloads start only once OneSignalManager is initialized, and repeat on focus at
 * most every two hours. After each merge, outdated ops are dropped, a notification is queued for
 * each op, and each op's images are loaded into the sprite dictionary, from the local CDN cache
 * when present. Queries remove outdated ops first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using UnityEngine;

public class LiveOpsManager : Manager
{
    /// <summary>
    /// Sprites keyed by resource path. GetActiveLiveOps checks whether an op's resources are ready
    /// against this dictionary.
    /// </summary>
    public Dictionary<string, Sprite> resources = new Dictionary<string, Sprite>();
    /// <summary>
    /// Paths already requested. A path shared by several ops or rewards is loaded once and never
    /// added to resources twice.
    /// </summary>
    private HashSet<string> downloadedResources = new HashSet<string>();

    public Action<LiveOp> onLiveOpCompleted;
    public TextAsset textLiveOps;

    public List<LiveOp> liveOps;
    private const string LIVE_OPS_DATA = "live.ops.data";

    private OneSignalManager oneSignalManager;
    
    /// <summary>
    /// Earliest time a focus event may trigger another download. DownloadLiveOps moves it two hours
    /// ahead.
    /// </summary>
    private DateTime timeToDownload;

    public override void Init()
    {
        oneSignalManager = Get<OneSignalManager>();
        timeToDownload = DateTime.Now;
        // Saved progress is restored first so that later merges keep it. A missing key yields an
        // empty list.
        liveOps = JsonConvert.DeserializeObject<List<LiveOp>>(PlayerPrefs.GetString(LIVE_OPS_DATA,"[]"));

        if (oneSignalManager.initialized)
        {
            RemoveOutdated();
            DownloadLiveOps();
        }
        else
        {
            oneSignalManager.onInitialized += () =>
            {
                RemoveOutdated();
                DownloadLiveOps();
            };
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if(oneSignalManager != null && oneSignalManager.initialized && 
           focus && DateTime.Now > timeToDownload)
        {
            DownloadLiveOps();
        }
    }

    public void AddGoal(string type, int count)
    {
        // Every stored op receives the call, and the list is saved afterward.
        liveOps.ForEach(liveOp => liveOp.AddGoal(type, count));
        SaveData();
    }

    public LiveOp GetLiveOpToClaim()
    {
        RemoveOutdated();
        foreach(var liveOp in liveOps)
            if (liveOp.rewardReady)
                return liveOp;

        return null;
    }

    public void ClaimNextReward(LiveOp liveOp)
    {
        liveOp.ClaimNextReward();
        SaveData();
    }

    public ItemColor? GetRequiredColor()
    {
        RemoveOutdated();
        

        string[] names = Enum.GetNames(typeof(ItemColor));
        // Returns the color of the first op whose type string equals an ItemColor name, or null
        // when none does.
        foreach(var liveOp in liveOps)
            if(names.Contains(liveOp.type))
                return (ItemColor)Enum.Parse(typeof(ItemColor), liveOp.type);

        return null;
    }

    public LiveOp[] GetActiveLiveOps()
    {
        RemoveOutdated();
        // When the static LiveOp.isActive is off, no op is reported as active, whatever its own
        // state.
        if(LiveOp.isActive)
            return liveOps.Where (liveOp => !liveOp.finished && LiveOp.HasReadyResources(liveOp, resources)).ToArray();
        return new LiveOp[0];
    }

    public Sprite GetSpriteResource(string path)
    {
        // The dictionary indexer throws KeyNotFoundException for a path that has not finished
        // loading.
        return resources[path];
    }

    private void SaveData()
    {
        PlayerPrefs.SetString(LIVE_OPS_DATA, JsonConvert.SerializeObject(liveOps));
    }

    private void RemoveOutdated()
    {
        List<LiveOp> forRemove = new List<LiveOp>();
        foreach(var liveOp in liveOps)
        {
            var end = liveOp.start.AddDays(liveOp.duration);
            var now = Get<TimeManager>().GetCurrentTime();

            // An op is kept only while now lies strictly between start and start plus duration
            // days; ops that have not started yet are removed too. Example: with start on day 10
            // and duration 3, the op is kept strictly between day 10 and day 13.
            if(!(liveOp.start < now && now < end))
                forRemove.Add(liveOp);
        }
        forRemove.ForEach(l => liveOps.Remove(l));
    }

    private void DownloadLiveOps()
    {
        var modelName = Manager.Get<ModelManager>().events.GetLiveOpsModelName();
        CDNDownloader.DownloadFromCDN($"match/config/{modelName}", OnConfigDownloaded);
        timeToDownload = DateTime.Now.AddHours(2);
    }

    private void OnConfigDownloaded(WWW www)
    {
        List<LiveOp> data;
        // An assigned textLiveOps asset replaces the downloaded text. Otherwise an empty download
        // leaves everything unchanged.
        if(textLiveOps == null)
        {
            if(www.text.IsNullOrEmpty())
                return;
            data = JsonConvert.DeserializeObject<List<LiveOp>>(www.text);
        }
        else
            data = JsonConvert.DeserializeObject<List<LiveOp>>(textLiveOps.text);

        // Downloaded ops whose uiq matches a stored op are dropped, so the stored copy and its
        // progress win.
        foreach(var liveOp in liveOps)
            data.RemoveAll(match => match.uiq == liveOp.uiq);

        liveOps = liveOps.Concat(data).ToList();
        RemoveOutdated();

        foreach(var liveOp in liveOps)
        {
            ScheduleNotification(liveOp);
            // Every op in the merged list gets a notification and its resources, including ops
            // that were already stored.
            DownloadResources(liveOp);
        }
        SaveData();
    }

    private void ScheduleNotification(LiveOp liveOp)
    {
        // Delay is the time from now to the live-op's start.
        float scheduleTime = (float)(liveOp.start - DateTime.Now).TotalSeconds;
        Debug.LogFormat("Schedule notification for: {0}", liveOp.start);

        oneSignalManager.ScheduleNotification(scheduleTime,
                                              Get<TranslationsManager>().GetText(liveOp.nameKey, "EVENT"),
                                              Get<TranslationsManager>().GetText(liveOp.shortDescriptionKey, "Complete the goal to earn rewards"),
                                              liveOp.uiq);
    }

    private void DownloadResources(LiveOp liveOp)
    {
        DownloadResource(liveOp.iconPath);
        DownloadResource(liveOp.graphicPath);
        DownloadResource(liveOp.representationPath);
        foreach(var rewards in liveOp.rewards)
        {
            DownloadResource(rewards.iconPath);
            foreach(var reward in rewards.rewards)
                DownloadResource(reward.iconPath);
        }
    }

    private void DownloadResource(string path)
    {
        if(!downloadedResources.Contains(path))
        {
            downloadedResources.Add(path);
            // A cached file is decoded at once. Otherwise the image is downloaded, added when it
            // arrives and saved as PNG for later runs.
            if(CDNDownloader.IsFilePresent(path))
            {
                var texture = new Texture2D(0, 0);
                texture.LoadImage(CDNDownloader.GetFileData(path));
                resources.Add(path, Sprite.Create(texture,
                                                  new Rect(0,0, texture.width, texture.height),
                                                  new Vector2(0.5f, 0.5f)));
            }
            else
                CDNDownloader.DownloadFromCDN(path, www =>
                {
                    var texture = www.texture;
                    resources.Add(path, Sprite.Create(texture,
                                                      new Rect(0,0, texture.width, texture.height),
                                                      new Vector2(0.5f, 0.5f)));
                    CDNDownloader.SaveFileData(path, texture.EncodeToPNG());
                });
        }
    }

    public LiveOp LiveOpWithRequirement(string type)
    {
        // Only active ops are searched, so a type that matches only a finished or not-ready op
        // returns null.
        foreach(var liveOp in GetActiveLiveOps())
        {
            if(liveOp.type == type)
            {
                return liveOp;
            }
        }
        return null;
    }
}
