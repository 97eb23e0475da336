/*
 * Downloads asset bundles named in the model's configs, filtered by room requirement, one at a
 * time in priority order. Init passes room 0, so only configs needing room 0 or less load at
 * startup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Common.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RoomsDownloaderManager : Manager
{
    private bool isCurrentlyDownloading;

    public override void Init()
    {
        isCurrentlyDownloading = false;

        DownloadRequierdFiles(0);
    }

    public List<RoomsDownloaderConfig> GetConfigs()
    {
        return Get<ModelManager>().download.GetDownloadConfigs();
    }
    
    /// <summary>
    /// Keeps only configs whose roomReq is at or below currentRoomNumber and sorts them by
    /// ascending priority.
    /// </summary>
    public void DownloadRequierdFiles(int currentRoomNumber)
    {
        var listOfConfigs = GetConfigs();
        // For room 2, configs needing rooms 0 and 2 stay and one needing 3 is dropped.
        listOfConfigs.RemoveAll(item => currentRoomNumber < item.roomReq);
        if (listOfConfigs.Count == 0)
            return;

        isCurrentlyDownloading = true;
        // Lower values go first: priorities 3, 1, 2 run as 1, 2, 3.
        listOfConfigs.Sort((a, b) => a.priority - b.priority);
        RequestBundleDownload(0, listOfConfigs);

    }
    private void RequestBundleDownload(int index, List<RoomsDownloaderConfig> configs)
    {
        // Each completion requests the next index, so bundles load in sequence; the last calls
        // OnDownloadFinish.
        AssetBundleManager.instance.GetAssetBundle(configs[index].bundleName, configs[index].version, (bundle) =>
        {
            Debug.LogErrorFormat("Bundle {0} -> is ready", configs[index].bundleName);

            if (index + 1 >= configs.Count)
                OnDownloadFinish();
            else
                RequestBundleDownload(index+1, configs);
            
        });

    }
    private void OnDownloadFinish()
    {
        isCurrentlyDownloading = false;
        Debug.LogError("Bundle download finish");
    }

    public class RoomsDownloaderConfig
    {
        public RoomsDownloaderConfig(int roomReq, string bundleName, string[] files, uint version, int priority)
        {
            this.roomReq = roomReq;
            this.bundleName = bundleName;
            this.files = files;
            this.version = version;
            this.priority = priority;
        }
        public int roomReq;
        public string bundleName;
        public string[] files;
        public uint version;
        public int priority;
    }
}
