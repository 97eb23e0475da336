/*
 * At most once per refresh window, asks the levels service for the current levels package, fetches
 * the archive bytes and unpacks the gzip tar into persistent data on a background thread. When
 * extraction ends it sets MinigameManager.levelMapDirty. MinigameManager polls that flag each
 * frame and reloads the level map on the main thread. The next allowed download time is kept in
 * PlayerPrefs as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json;
using System.IO;
using System.Threading;

public class LevelDownloadManager : Manager 
{
    public bool enable = true;
    /// <summary>
    /// 86400, added to the current timestamp to give the next allowed download time.
    /// </summary>
    private double refreshTime = 24 * 60 * 60;

    public const string TIMESTAMP_NEXT_DOWNLOAD = "TIMESTAMP_NEXT_DOWNLOAD";

    /// <summary>
    /// Archive bytes handed from the download callback to the extraction thread; they are set
    /// before the thread starts.
    /// </summary>
    byte[] data;

    MinigameManager minigameManager;

    public double GetNextDownloadTime()
    {
        // A missing key parses as 0, so the first call sees the download as due.
        return double.Parse(PlayerPrefs.GetString(TIMESTAMP_NEXT_DOWNLOAD, "0"));
    }

    public void SetNextDownloadTime()
    {
        double timeSpan = Misc.GetTimeStampDouble() + refreshTime;
        PlayerPrefs.SetString(TIMESTAMP_NEXT_DOWNLOAD, timeSpan.ToString());
    }

    public override void Init()
    {
        minigameManager = Get<MinigameManager>();
    }

    public void OnModelDownloaded()
    {
        // Outside the editor the flag is forced on, so turning it off only takes effect in the
        // editor.
        if (!Application.isEditor)
            enable = true;

        if (!enable)
            return;

        if (GetNextDownloadTime() > Misc.GetTimeStampDouble())
            return;
        // The timestamp is advanced before the request is sent, so a failed download is not
        // retried until the next window.
        SetNextDownloadTime();
        var documentPath = Application.persistentDataPath;
        var filename = Manager.Get<ModelManager>().levels.GetLevelsPackageName();
        
        var url = Get<ConnectionInfoManager>().GetUrl("levels");

        SimpleRequestMaker.MakeRequest(
            url,
            "DownloadFile/Path",
            new Dictionary<string, object> { { "filePath", "HomeDesign/" + filename} },
            (WWW response) =>
            {
                // The service answers with a JSON-encoded string holding the file URL. That string
                // is decoded and then fetched as raw bytes.
                CorutineProvider.instance.StartCoroutine(GetData(JsonConvert.DeserializeObject<string>(response.text), (bytes) =>
                {
                    Debug.LogErrorFormat("Downloaded levels size: {0} bytes", bytes.Length);
                    data = bytes;
                    ExtractTGZ(Path.Combine(documentPath, filename), documentPath);
                }));
            }, (string error) =>
            {
                Debug.LogError(error);
            }, true);
    }

    private byte[] DownloadRawData(string url, System.Net.WebClient webClient)
    {
        var response = webClient.DownloadString(url);

        var serializedData = MiniJSON.Json.Deserialize(response) as string;
        return webClient.DownloadData(serializedData);
    }

    IEnumerator GetData(string requestUrl, Action<byte[]> onFinish)
    {
        UnityWebRequest www = new UnityWebRequest(requestUrl);
        www.downloadHandler = new DownloadHandlerBuffer();
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.LogError(www.error);
            yield break;
        }

        onFinish(www.downloadHandler.data);
    }

    void ExtractTGZ(string gzArchiveName, string destFolder)
    {
        // Extraction runs off the main thread. Only the dirty flag reaches MinigameManager, which
        // reloads during its own update.
        new Thread(() =>
        {
            if(data == null)
            {
                UnityEngine.Debug.LogError("no data to unpack :(");
                return;
            }

            using (var memoryStream = new MemoryStream(data))
            using (Stream inStream = new GZipInputStream(memoryStream))
            using (TarInputStream tarIn = new TarInputStream(inStream))
            {
                ExtractEntries(tarIn, destFolder);
                minigameManager.levelMapDirty = true;
            }
        }).Start();
    }

    private static void ExtractEntries(TarInputStream tarIn, string destFolder)
    {
        var root = Path.GetFullPath(destFolder);
        // The trailing separator stops a sibling folder such as /data2 from passing the prefix
        // check for the root /data.
        var rootPrefix = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;

        TarEntry entry;
        while ((entry = tarIn.GetNextEntry()) != null)
        {
            // Backslashes become forward slashes and leading slashes are dropped, so entry names
            // combine as paths relative to the root.
            var name = entry.Name.Replace('\\', '/').TrimStart('/');
            if (string.IsNullOrEmpty(name))
                continue;

            var target = Path.GetFullPath(Path.Combine(root, name));
            // Example: an entry named ../x resolves above the root, fails the prefix check and is
            // skipped.
            if (!target.StartsWith(rootPrefix, StringComparison.Ordinal) && target != root)
            {
                UnityEngine.Debug.LogError("Skipping archive entry outside destination: " + entry.Name);
                continue;
            }

            if (entry.IsDirectory)
            {
                Directory.CreateDirectory(target);
                continue;
            }

            var parent = Path.GetDirectoryName(target);
            if (!string.IsNullOrEmpty(parent))
                Directory.CreateDirectory(parent);

            using (var outStream = File.Create(target))
            {
                // Writes the current entry's bytes. File.Create overwrites an existing file of the
                // same name.
                tarIn.CopyEntryContents(outStream);
            }
        }
    }
}
