using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads one asset from an asset bundle, downloading the bundle through AssetBundleManager when
/// it is not loaded yet. onLoaded is not called when the bundle cannot be had.
/// </summary>
public static class AssetBundleUtil
{
    public static IEnumerator LoadAsset<T>(string bundleName, string assetName, Action<T> onLoaded) where T : UnityEngine.Object
    {
        bool answered = false;
        AssetBundle bundle = null;
        AssetBundleManager.instance.GetAssetBundle(bundleName, 0, b =>
        {
            bundle = b;
            answered = true;
        });

        while (!answered)
        {
            yield return null;
        }

        if (bundle == null)
        {
            Debug.LogErrorFormat("AssetBundleUtil: no bundle {0} for {1}", bundleName, assetName);
            yield break;
        }

        onLoaded(bundle.LoadAsset<T>(assetName));
    }
}
