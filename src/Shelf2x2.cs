/*
 * A block that covers several slots, cannot hold a chip and is peeled away in layers. It listens
 * for slot contents about to be destroyed. A chip cleared by matching in a slot straight beside
 * the block, but not inside it, makes the block take a hit. Layer visuals are child objects of a
 * graphic-version prefab placed under the spawner, optionally shuffled, and each layer change
 * shows more of them. Setup must load the graphics before applying the layer, because
 * OnChangeLayer indexes layerObjects.
 */
using UnityEngine;
using System.Collections;
using Yurowm.GameCore;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Common.Managers;

public class Shelf2x2 : IBigBlock, INeedToBeSetup, ILayered, 
    IDestroyable, IRandom, IGraphicVersion {
    public GameObject spawner;
    GameObject[] layerObjects;

    public int destroyReward { get { return 4; } }
    public int destroyLayerReward { get { return 1; } }

    public int layer { get; set; }
    List<Slot> hitterSlots;

    public bool random { get; set; }

    public override void Initialize() {
        base.Initialize();
        // The listener added here is removed in OnKill, so a killed shelf stops reacting to
        // destroyed contents.
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
    }

    public override void OnKill() {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
    }

    public virtual int GetLayerCount() {
        return 4;
    }

    public void OnChangeLayer(int layer) {
        sound.Play("LayerDown");
        animator.Play("LayerDown");

        // Objects from index 0 up to (count - layer) are shown, so lower layers reveal more. For
        // example, with 4 children and layer 1, indices 0 to 2 are active. Objects that are
        // already active are skipped, so each object's effect plays only when it first appears.
        for (int i = 0; i < layerObjects.Length - layer; i++) {
            if (layerObjects[i].IsActive())
                continue;

            layerObjects[i].SetActive(true);
            var effector = GetComponentInChildren<IEffect>(true);
            if (effector) {
                effector.gameObject.SetActive(true);
                effector.Play();
            }
        }
    }

    public void LateChangeGraphicVersion(int idx = -1) {
        // An idx of -1 means the shelf's own graphicSet is used.
        var thisInstance = Manager.Get<GraphicVersionManager>().GetShelfVersion(idx == -1 ? graphicSet : idx);
        thisInstance.transform.SetParent(spawner.transform);
        thisInstance.transform.localPosition = Vector3.zero;
        thisInstance.transform.localScale = Vector3.one;

        layerObjects = new GameObject[thisInstance.transform.childCount];
        for (int i = 0; i < layerObjects.Length; i++) {
            layerObjects[i] = thisInstance.transform.GetChild(i).gameObject;
            // Every layer object starts hidden; OnChangeLayer decides which ones to show.
            layerObjects[i].SetActive(false);
        }
        if (random) { 
            for (int i = 0; i < layerObjects.Length; i++) {
                var layer = layerObjects[i];
                // Each position is swapped with a random index from 0 to count - 1 (the integer
                // Range excludes its maximum), which reorders the sequence in which pieces appear
                // as layers drop.
                var rand = Random.Range(0, layerObjects.Length);
                layerObjects[i] = layerObjects[rand];
                layerObjects[rand] = layer;
            }
        }
    }

    public override bool CanItContainChip() {
        return false;
    }

    public IEnumerator Destroying(bool isForced) {
        // Only an unforced destruction is counted in the live-ops stats.
        if(!isForced)
            SessionInfo.current.AddPossibleLiveOps(StatName, 1);

        // Layer 0 makes every layer object visible.
        OnChangeLayer(0);
        yield break;
    }

    void OnContentDestroyed(ISlotContent content) {
        // Destructions with no context, or caused by anything other than matching, are ignored.
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;
        if (content is IChip && hitterSlots.Contains(content.slot))
            slot.HitAndScore();
    }

    public override IEnumerator GetAnimationNames() {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames() {
        yield return "Hit";
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent) {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
        slotContent["random"].Bool = bool.Parse(xContent.Attribute("random").Value);
    }

    public override void Serialize(XElement xContent) {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute("sprite", graphicSet));
        xContent.Add(new XAttribute("random", random));
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info) {
        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;
        random = info["random"].Bool;

        Debug.Log(name + " " + random);
        LateChangeGraphicVersion();
        OnChangeLayer(layer);
        OnSetup(slot);
    }

    public void OnSetup(Slot slot) {
        var core = GetSlots();

        // The hitter slots are the straight-line neighbours of every slot the block covers, with
        // duplicates removed. The block's own slots are taken out next, so only cells outside the
        // block can hit it.
        hitterSlots = core
            .SelectMany(s => s.nearSlot).Where(s => s.Key.IsStraight())
            .Select(s => s.Value)
            .Distinct()
            .ToList();

        hitterSlots.RemoveAll(s => core.Contains(s));
    }
}
