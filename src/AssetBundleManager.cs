/*
 * Loads asset bundles by name from a CDN and caches them in memory, inside a single manager object
 * that is created on first use. GetAssetBundle answers a cached bundle at once through its
 * callback. Otherwise it resolves the CDN path and starts a coroutine that downloads the bundle,
 * and the callback receives the bundle, or null on any failure. GetFileFromBundle reads assets
 * only from bundles already in the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleManager : MonoBehaviour
{
    static AssetBundleManager _instance;

    /// <summary>
    /// Uses a manager found in the scene, or else creates one on a new GameObject kept across scene
    /// loads, so the cache survives scene changes.
    /// </summary>
    public static AssetBundleManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AssetBundleManager>();
                if (_instance == null)
                {
                    GameObject assetBundleManager = new GameObject("AssetBundleManager");
                    DontDestroyOnLoad(assetBundleManager);
                    _instance = assetBundleManager.AddComponent<AssetBundleManager>();
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Keyed by bundle name; only bundles that loaded successfully are stored.
    /// </summary>
    public Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

    public void GetAssetBundle(string name, uint version, Action<AssetBundle> onResult)
    {
        // The cache lookup ignores version, so once a bundle is loaded it is returned whatever
        // version is asked for later.
        if (assetBundles.ContainsKey(name))
        {
            onResult(assetBundles[name]);
        }
        else
        {
            DownloadAssetBundle(name, version, onResult);
        }
    }
    private void DownloadAssetBundle(string name, uint version, Action<AssetBundle> onResult)
    {
        // Both outcomes of path resolution reach onResult: success through the download coroutine,
        // failure directly with null.
        CDNDownloader.GetCDNPath($"match/assetbundle/{name}", (url) =>
        {
            CorutineProvider.instance.StartCoroutine(DownloadBundleCoroutine(name, version, url, onResult));
        }, () => onResult(null));
    }
    private IEnumerator DownloadBundleCoroutine(string name, uint version, string url, Action<AssetBundle> onResult)
    {
        // The version lets Unity's bundle cache reuse a stored copy of that version, and a crc of
        // 0 skips the CRC check.
        var www = UnityWebRequestAssetBundle.GetAssetBundle(url, version, 0);
        Debug.LogError($"{www.url} downloading assetbundle");
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.LogError(www.error);
            onResult(null);
            yield break;
        }
        var bundle = DownloadHandlerAssetBundle.GetContent(www);
        // A bundle that cannot be read is answered with null, as a failed download is.
        if (bundle == null)
        {
            onResult(null);
            yield break;
        }
        assetBundles[name] = bundle;
        onResult(bundle);
    }

    /// <summary>
    /// Returns null when the bundle is not cached, does not contain the asset, or the asset is not
    /// of type T.
    /// </summary>
    public T GetFileFromBundle<T>(string bundle, string name) where T : UnityEngine.Object
    {
        if (!assetBundles.ContainsKey(bundle))
        {
            return default(T);
        }
        if (!assetBundles[bundle].Contains(name))
        {
            return default(T);
        }
        return assetBundles[bundle].LoadAsset(name) as T;
    }
}
