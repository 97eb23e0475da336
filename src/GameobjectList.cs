/*
 * Asset holding an ordered prefab list, a fallback item and an animation trigger name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "List", menuName = "Util/List", order = 1)]
public class GameobjectList : ScriptableObject
{
    public GameObject defaultItem;
    public List<GameObject> gameobjects;
    public string animationTriggerName = "Bump";

    public GameObject GetItem(int index)
    {
        // Any out-of-range index, such as -1, yields defaultItem.
        if (index < 0 || index >= gameobjects.Count)
            return defaultItem;

        return gameobjects[index];
    }
}
