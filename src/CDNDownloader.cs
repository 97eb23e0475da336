/*
 * Gets a file in two steps: it asks the "files" server for a CDN path to an item, then downloads
 * that address. Static helpers also read, check and write files under
 * Application.persistentDataPath. Errors are logged with the item or address that failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Managers;
using UnityEngine;
using Newtonsoft.Json;

public class CDNDownloader : MonoBehaviour
{
    public const string controllerUrl = "DownloadFile/Path";

    /// <summary>
    /// Read from ConnectionInfoManager on every access, not cached.
    /// </summary>
    public static string mainUrl => Manager.Get<ConnectionInfoManager>().GetUrl("files");
    
    //      domain/controller/action

    static Dictionary<string, object> emptyDictionary = new Dictionary<string, object>();
    /// <summary>
    /// The reply body is a JSON string, which is deserialized into the plain path passed to action.
    /// On failure, the error is logged and then onError runs if one was given.
    /// </summary>
    public static void GetCDNPath(string itemPath, Action<string> action, Action onError = null)
    {
        SimpleRequestMaker.MakeRequest(mainUrl, controllerUrl, new Dictionary<string, object>()
        {
            {"filePath", itemPath}
        }, (WWW www) =>
        {
            action(JsonConvert.DeserializeObject<string>(www.text));
        }, (str) =>
        {
            OnError(itemPath, str);
            if (onError != null)
            {
                onError();
            }
        });
    }

    /// <summary>
    /// No onError is passed, so a failed path lookup is only logged and action is never called.
    /// </summary>
    public static void DownloadFromCDN(string path, Action<WWW> action)
    {
        GetCDNPath(path, ((str) =>
        {
            FileDownload(str, action);
        }));
    }
    
    public static bool IsFilePresent(string address)
    {
        return File.Exists(Path.Combine(Application.persistentDataPath, address));
    }
    
    public static byte[] GetFileData(string address)
    {
        return File.ReadAllBytes(Path.Combine(Application.persistentDataPath, address));
    }

    /// <summary>
    /// Creates any missing directories before writing, so nested addresses like "a/b/file" work.
    /// </summary>
    public static void SaveFileData(string address, byte[] data)
    {
        var filePath = Path.Combine(Application.persistentDataPath, address);
        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
        File.WriteAllBytes(filePath, data);
    }

    /// <summary>
    /// The CDN address is used whole, with an empty controller and a shared empty parameter
    /// dictionary.
    /// </summary>
    static void FileDownload(string cdnAdress, Action<WWW> onDownloaded)
    {
        SimpleRequestMaker.MakeRequest(cdnAdress,"", emptyDictionary, onDownloaded, (str) =>
        {
            OnError(cdnAdress, str);
        });
    }
    
    private static void OnError(string what, string error)
    {
        Debug.LogErrorFormat("Error downloading: {0}, error: {1}", what, error);
    }
}
