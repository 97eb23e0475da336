/*
 * Represents one placeable slot that shows a single variant at a time, chosen by activeIndex, with
 * -1 meaning none. Variants come from alreadySpawned objects when the index is in range, otherwise
 * from the GameobjectList. They are created lazily: each is wrapped in an instance of the
 * Resources prefab Animations/AnimatedParent and cached with that parent's Animator, and is
 * afterwards only activated or deactivated. In the Remove category no variant object is built for
 * indexes 0 and up, and colliders stay on only while nothing is chosen. Mementos store the index
 * and outline state so a selection can be restored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common.Managers;

[System.Serializable]
public class FurnitureList : PlacablesList, MementoOriginator
{
    public GameobjectList list;
    /// <summary>
    /// Variant objects by index, filled by CreateItem; animators holds the matching parent Animator
    /// used for the bump.
    /// </summary>
    Dictionary<int, GameObject> createdObjects = new Dictionary<int, GameObject>();
    Dictionary<int, Animator> animators = new Dictionary<int, Animator>();
    
    /// <summary>
    /// With a GameobjectList assigned its count wins, even if alreadySpawned also has entries.
    /// </summary>
    public override int GetFurnitureCount()
    {
        if (list != null)
            return list.gameobjects.Count;
        return alreadySpawned.Count;
    }

    public override void Init(int index = -1)
    {
        // All alreadySpawned objects start hidden so only the chosen one is shown.
        InitAlreadySpawned();
        CreateOrActivateItem(index, false);
        activeIndex = index;
        EnableOutline(false);
        InitCategory(index);
    }

    private void InitAlreadySpawned()
    {
        alreadySpawned.ForEach((GameObject a) => { a.SetActive(false); });
    }

    public override void InitExtensions()
    {
        foreach (var extension in GetComponents<FurnitureExtension>())
        {
            extension.Apply(true);
        }
    }

    public void InitCategory(int index)
    {
        if (furnitureCategory == FurnitureCategory.Remove)
        {
            EnableCollider(index < 0);
        }
    }

    private void EnableCollider(bool enabled)
    {
        foreach (var child in GetComponentsInChildren<Collider>())
        {
            child.enabled = enabled;
        }
    }

    /// <summary>
    /// Builds a separate active copy of every variant for callers; alreadySpawned entries are
    /// cloned because of forceCopy, and none of the copies enter createdObjects.
    /// </summary>
    public override List<GameObject> GetSpawnedPossibleItems()
    {
        List<GameObject> objects = new List<GameObject>();
        for (int i = 0; i < GetFurnitureCount(); i++)
        {
            bool spawned = false;
            objects.Add(CreateItemFromList(i, out spawned, true));
            objects.Last().SetActive(true);
        }
        return objects;
    }

    public override void SetItem(int index, bool animate)
    {
        DeactivateAll();
        InitCategory(index);
        // An index past the end leaves every variant hidden and activeIndex unchanged.
        if (index >= GetFurnitureCount()) return;
        CreateOrActivateItem(index, animate);
        EnableOutline(false);
    }

    public override Collider GetCollider()
    {
        return createdObjects.First().Value.GetComponent<Collider>();
    }

    public override void CreateColliderOnObject()
    {
        createdObjects.First().Value.AddComponent<BoxCollider>();
    }

    public override void ClearEditor()
    {
        activeIndex = -1;
        foreach (var item in createdObjects)
        {
            GameObject.DestroyImmediate(item.Value);
        }
    }

    public override void EnableOutline(bool enabled)
    {
        if (outline == null)
            return;
        outline.gameObject.SetActive(enabled);
    }

    public override void Clear()
    {
        activeIndex = -1;
        // Passes deactivate so variants are hidden even though activeIndex already equals -1.
        CreateOrActivateItem(-1, false, true);
    }

    private void DeactivateAll()
    {
        foreach (var item in createdObjects)
        {
            if (item.Value != null)
                item.Value.SetActive(false);
        }
    }

    private void DeactivateItem(int index)
    {
        if (!createdObjects.ContainsKey(index)) return;
        createdObjects[index].SetActive(false);
    }

    private GameObject GetParent()
    {
        return GameObject.Instantiate(Resources.Load("Animations/AnimatedParent") as GameObject);
    }

    private void CreateOrActivateItem(int index, bool animate, bool deactivate = false)
    {
        // Skipping DeactivateAll when the index is unchanged keeps the current variant visible on
        // reselection; deactivate forces the hide anyway.
        if (index != activeIndex ||  deactivate)
            DeactivateAll();

        if (!createdObjects.ContainsKey(index))
        {
            CreateItem(index);
        }
        else
        {
            createdObjects[index].SetActive(true);
        }


        MakeBump(index, animate);
        activeIndex = index;
    }

    private void MakeBump(int index, bool animate)
    {
        // The bump needs animate, a cached Animator for that index and a non-empty trigger name;
        // otherwise the variant just appears.
        if (animate && animators.ContainsKey(index) && !string.IsNullOrEmpty(animationTriggerName))
        {
            animators[index].SetTrigger(animationTriggerName);
        }
    }

    /// <summary>
    /// spawned is true for a new instance taken from the GameobjectList and false when an
    /// alreadySpawned object is used or cloned. With 2 alreadySpawned objects, index 1 reuses the
    /// second one in place, while index 3 instantiates list.GetItem(3), or returns null when no
    /// list is assigned.
    /// </summary>
    private GameObject CreateItemFromList(int index, out bool spawned, bool forceCopy = false)
    {
        if (alreadySpawned != null && alreadySpawned.Count > index && index >= 0)
        {
            spawned = false;
            if (forceCopy) return GameObject.Instantiate(alreadySpawned[index]);
            alreadySpawned[index].SetActive(true);
            return alreadySpawned[index];
        }
        else
        {
            spawned = true;
            GameObject original = list != null ? list.GetItem(index) : null;
            if (original == null)
                return null;
            return GameObject.Instantiate(original);
        }
        
    }

    private void CreateItem(int index)
    {
        if (furnitureCategory == FurnitureCategory.Remove && index >= 0)
            return;
        bool spawned;
        GameObject copy = CreateItemFromList(index, out spawned);
        if (copy == null) return;

        GameObject parent = GetParent();
        parent.name = copy.name + "_parent";
        parent.transform.SetParent(gameObject.transform);
        ClearObjectTransform(parent);

        // worldPositionStays true keeps an alreadySpawned object at its current world pose inside
        // the new parent; only fresh instances are reset onto the parent's origin.
        copy.transform.SetParent(parent.transform, true);
        if(spawned)
            ClearObjectTransform(copy);

        createdObjects[index] = copy;
        animators[index] = parent.GetComponent<Animator>();
        SavedTransform rect = copy.GetComponent<SavedTransform>();
        if (rect != null)
        {
            rect.SetOnRect();
        }
    }

    private void ClearObjectTransform(GameObject item)
    {
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Restores without the bump animation, then applies the saved outline state.
    /// </summary>
    public void SetMemento(Memento memento)
    {
        FurnitureMemento myMemento = memento as FurnitureMemento;

        SetItem(myMemento.activeIndex, false);
        EnableOutline(myMemento.outlineEnabled);
    }

    public override Memento CreateMemento()
    {
        // A slot with no outline, which EnableOutline allows, keeps its outline off.
        return new FurnitureMemento(this, activeIndex, outline != null && outline.IsActive());
    }

    /// <summary>
    /// Snapshot of one FurnitureList; Restore hands it back to the origin through SetMemento.
    /// </summary>
    public class FurnitureMemento : Memento
    {
        public int activeIndex;
        public FurnitureList origin;
        public bool outlineEnabled;

        public FurnitureMemento(FurnitureList origin, int activeIndex, bool outlineEnabled)
        {
            this.origin = origin;
            this.activeIndex = activeIndex;
            this.outlineEnabled = outlineEnabled;
        }

        public override void Restore()
        {
            origin.SetMemento(this);
        }
    }
}
