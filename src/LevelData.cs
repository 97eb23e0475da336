/*
 * Asset describing one level: its progress comes from LevelManager by index, and its prefab comes
 * from the asset field or an asset bundle.
 */
using Common.Managers;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "Data/LevelData", order = 1)]
public class LevelData : ScriptableObject
{
    public int index;
    public LevelRuntimeData data => Manager.Get<LevelManager>().GetPlayerLevel(index);
    public bool available = true;
    public GameObject prefab;
    public string titleKey;
    public string descriptionKey;
    public string assetBundleName;
    public string prefabName;
    public string eventName = "";
    public Color sky1;
    public Color sky2;
    public Color fogColor;

    public bool IsEvent()
    {
        return eventName.IsNOTNullOrEmpty();
    }

    public bool IsUnlocked()
    {
        // Event levels ignore available and the saved unlock flag; they open only once the event
        // reward is consumed.
        if (eventName.IsNOTNullOrEmpty())
        {
            var eventData = Manager.Get<EventManager>().GetEventData(eventName);
            if (eventData == null)
                return false;

            return eventData.rewardConsumed;
        }
        
        return data.unlocked && available;
    }

    public GameObject GetPrefab()
    {
        // The bundle is used only when no prefab is assigned.
        return prefab == null ? AssetBundleManager.instance.GetFileFromBundle<GameObject>(assetBundleName, prefabName) : prefab;
    }
}
