/*
 * Base component for a group of placeable items whose behaviour is mostly virtual hooks that do
 * nothing or return 0 or null here, so concrete lists override Init, SetItem, Clear, the outline
 * and collider hooks and CreateMemento. The base itself supplies only the removal-category check,
 * the button position and miniature lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityToolbag;

public class PlacablesList : MonoBehaviour
{
    public int activeIndex = -1;
    
    public FurnitureCategory furnitureCategory;
    public Vector3 categoryButtonOffset;

    public string onBuyParticleName = "SimpleBuyParticle";
    public string animationTriggerName = "Bump";

    public List<GameObject> alreadySpawned = new List<GameObject>();

    [Reorderable]
    public List<string> requirements = new List<string>();

    public GameObject outline;
    public string dialogKey;

    public virtual int GetFurnitureCount()
    {
        return 0;
    }

    public virtual void InitExtensions()
    {
    }

    public virtual void Init(int i)
    {

    }

    public virtual void EnableOutline(bool enable)
    {

    }

    public virtual void Clear()
    {

    }

    public virtual void SetItem(int index, bool animate)
    {

    }

    public virtual void ClearEditor()
    {
    }

    public virtual Collider GetCollider()
    {
        return null;
    }

    public virtual void CreateColliderOnObject()
    {

    }

    public bool IsItemToRemove()
    {
        return furnitureCategory == FurnitureCategory.Remove;
    }

    /// <summary>
    /// This object's position plus the offset, e.g. (1, 0, 2) plus (0, 1.5, 0) gives (1, 1.5, 2).
    /// </summary>
    public virtual Vector3 GetButtonPosition()
    {
        return transform.position + categoryButtonOffset;
    }

   

    public virtual List<GameObject> GetSpawnedPossibleItems()
    {
        return null;
    }

    public virtual Memento CreateMemento()
    {
        return null;
    }

    /// <summary>
    /// Uses the first Image in the spawned item's children; no Image gives null, and i must index
    /// alreadySpawned.
    /// </summary>
    public Sprite GetMiniature(int i)
    {
        var image = alreadySpawned[i].GetComponentInChildren<Image>();
        if (image == null)
            return null;
        return image.sprite;
    }

}
