/*
 * Shows one furniture choice at a time for a single placement slot, using prefabs already in the
 * scene (alreadySpawned, from the base list). Each shown choice is reparented under a freshly
 * instantiated animated wrapper and cached by index in createdObjects and animators, so switching
 * back reuses it. Init and SetItem pick the index, and CreateOrActivateItem hides the others and
 * plays the bump trigger. Index -1 is the empty slot, which also shows defaultItem and
 * objectsToActivate. FurnitureMemento captures the index and outline state so that SetMemento can
 * put them back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class FurnitureListCanvas : PlacablesList, MementoOriginator
{
   /// <summary>
   /// Keyed by choice index and filled only by SetUpObject, which also fills animators under the
   /// same keys; MakeBump plays only for indices present there.
   /// </summary>
   private Dictionary<int, GameObject> createdObjects = new Dictionary<int, GameObject>();
   private Dictionary<int, Animator> animators = new Dictionary<int, Animator>();
   /// <summary>
   /// Shown only while the slot is empty (index -1) and hidden for any chosen item.
   /// </summary>
   public List<GameObject> objectsToActivate = new List<GameObject>();
   public GameObject defaultItem;
   [HideInInspector]
   public class FurnitureMemento: Memento
   {
      public int activeIndex = 0;
      public FurnitureListCanvas origin;
      public bool outlineEnabled;
      public FurnitureMemento(FurnitureListCanvas origin, int activeIndex, bool outlineEnabled)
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
   public override int GetFurnitureCount()
   {
      return alreadySpawned.Count;
   }

   /// <summary>
   /// Hides every scene prefab first, then shows the chosen one; index -1, the value
   /// GetPlacedObject returns when nothing was placed, leaves the empty-slot objects visible.
   /// </summary>
   public override void Init(int index = -1)
   { 
      InitAlreadySpawned();
      CreateOrActivateItem(index, false);
      activeIndex = index;
      EnableOutline(false);
      InitCategory(index);

      if (defaultItem != null)
         defaultItem.SetActive(index == -1);
   }

   public void SetButtons(System.Action onItemClicked)
   {
      Button[] buttons = GetComponentsInChildren<Button>(true);
      foreach (var button in buttons)
      {
         // The condition is checked at click time, so the callback is skipped while the slot is
         // empty unless IsItemToRemove allows it.
         button.AddClickListener(() => { if (activeIndex >= 0 || IsItemToRemove()) onItemClicked();});
      }
   }

   private void InitAlreadySpawned()
   {
      alreadySpawned.ForEach((a) => a.SetActive(false));
   }

   public override void InitExtensions()
   {
      FurnitureExtension[] extensions = GetComponents<FurnitureExtension>();

      foreach (FurnitureExtension extension in extensions)
      {
         extension.Apply(true);
      }
   }

   public void InitCategory(int index)
   {
      // For Remove lists the colliders stay on only while the item to remove is still shown (index
      // below 0); picking any choice turns them off.
      if (furnitureCategory == FurnitureCategory.Remove)
         EnableCollider(index < 0);
   }

   private void EnableCollider(bool enabled)
   {
      var colliders = GetComponentsInChildren<Collider>();

      foreach (var collider in colliders)
         collider.enabled = enabled;
   }

   public override List<GameObject> GetSpawnedPossibleItems()
   {
      List<GameObject> res = new List<GameObject>();

      for (int i = 0; i < GetFurnitureCount(); i++)
      {
         var spawned = false;
         // forceCopy makes each entry a new instance rather than the scene object, so previews can
         // be moved without touching the slot; in a Remove list every entry is a copy of entry 0.
         res.Add(CreateItemFromList(i, out spawned, true));
         res.Last().SetActive(true);
      }

      return res;
   }

   public override void SetItem(int index, bool animate)
   {
      DeactivateAll();
      InitCategory(index);

      if (index >= GetFurnitureCount())
         return;

      if (defaultItem != null)
         defaultItem.SetActive(index == -1);

      CreateOrActivateItem(index, animate);
      EnableOutline(false);
      objectsToActivate.ForEach((item) => item.SetActive(index == -1));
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

      foreach (var createdObject in createdObjects)
      {
         DestroyImmediate(createdObject.Value);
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
      // activeIndex is already -1 here, so the deactivate flag is what forces DeactivateAll to
      // run.
      CreateOrActivateItem(-1, false, true);
   }

   private void DeactivateAll()
   {
      foreach (var createdObject in createdObjects)
      {
         if (createdObject.Value != null)
            createdObject.Value.SetActive(false);
      }
   }

   private void DeactivateItem(int index)
   {
      if (!createdObjects.ContainsKey(index))
         return;

      createdObjects[index].SetActive(false);
   }

   private GameObject GetParent()
   {
      return Instantiate(Resources.Load<GameObject>("Animations/AnimatedParent"));
   }


   private void CreateOrActivateItem(int index, bool animate, bool deactivate = false)
   {
      // Others are hidden only when the index changes; for example, with activeIndex 2 and index
      // 2, item 2 stays visible and the bump simply replays.
      if (index != activeIndex || deactivate)
         DeactivateAll();

      if (!createdObjects.ContainsKey(index))
         CreateItem(index);
      else
         createdObjects[index].SetActive(true);

      objectsToActivate.ForEach((item) => item.SetActive(index == -1));
      MakeBump(index, animate);

      activeIndex = index;
   }

   private void MakeBump(int index, bool animate)
   {
      if (!animate)
         return;

      if (!animators.ContainsKey(index))
         return;

      if (!string.IsNullOrEmpty(animationTriggerName))
         animators[index].SetTrigger(animationTriggerName);
   }

   /// <summary>
   /// In a Remove list every index maps to 0, the single item to remove. Without forceCopy the
   /// scene instance itself is activated and returned, so SetUpObject reparents that object.
   /// spawned is never set to true.
   /// </summary>
   private GameObject CreateItemFromList(int index, out bool spawned, bool forceCopy = false)
   {
      spawned = false;
      if (furnitureCategory == FurnitureCategory.Remove)
         index = 0;

      if (alreadySpawned != null && alreadySpawned.Count > index && index >= 0)
      {
         if (forceCopy)
         {
            var item = Instantiate(alreadySpawned[index]);
            return item;
         }
         alreadySpawned[index].SetActive(true);
         return alreadySpawned[index];
      }

      return null;
   }

   private void CreateItem(int index)
   {
      // Together with the index-0 mapping, a Remove list builds only the -1 entry, which displays
      // the item to remove; normal lists get null for -1 and build nothing.
      if (furnitureCategory == FurnitureCategory.Remove && index >= 0)
         return;

      var spawned = false;
      GameObject item = CreateItemFromList(index, out spawned);

      if (item == null)
         return;

      SetUpObject(item, index);
   }

   private void SetUpObject(GameObject item, int index)
   {
      GameObject parent = GetParent();
      parent.name = item.name + "_parent";
      parent.transform.SetParent(gameObject.transform);
      ClearObjectTransform(parent);
      // worldPositionStays is true, so the item keeps its scene pose while the wrapper sits at
      // this object's origin.
      item.transform.SetParent(parent.transform, true);
      createdObjects[index] = item;
      animators[index] = parent.GetComponent<Animator>();
   }

   private void ClearObjectTransform(GameObject item)
   {
      item.transform.localPosition = Vector3.zero;
      item.transform.localScale = Vector3.one;
      item.transform.localRotation = Quaternion.identity;
   }

   public void SetMemento(Memento memento)
   {
      FurnitureMemento furnitureMemento = memento as FurnitureMemento;
      // SetItem switches without animation and turns the outline off, so the saved outline state
      // must be applied after it; the cast needs a FurnitureMemento, or this line throws.
      SetItem(furnitureMemento.activeIndex, false);
      EnableOutline(furnitureMemento.outlineEnabled);
   }

   /// <summary>
   /// A slot with no outline, which EnableOutline allows, keeps its outline off.
   /// </summary>
   public override Memento CreateMemento()
   {
      return new FurnitureMemento(this, activeIndex, outline != null && outline.IsActive());
   }
}
