// Stand-in for the match-3 engine library's Sandwich (library not available): a layered blocker that
// holds no chip; a chip matched next to it (or any hit) takes a layer off, the last one destroys it
// ("layer" and "sprite" in the level file).
using System.Collections;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class Sandwich : IBlock, ILayered, IDestroyable, INeedToBeSetup, IGraphicVersion
{
    public GameObject iconObject;
    public GameObject[] layerObjects = new GameObject[0];

    public int layer { get; set; }
    public int destroyReward { get { return 3; } }
    public int destroyLayerReward { get { return 1; } }

    public override bool CanItContainChip() { return false; }

    /// <summary>A chip matched next to it hits it.</summary>
    protected override bool hitByNeighbourMatch { get { return true; } }

    public virtual int GetLayerCount() { return 3; }

    /// <summary>The layer pieces are the children of the icon object.</summary>
    public virtual void LateChangeGraphicVersion(int idx = -1)
    {
        layerObjects = new GameObject[iconObject.transform.childCount];
        for (int i = 0; i < layerObjects.Length; i++)
            layerObjects[i] = iconObject.transform.GetChild(i).gameObject;
    }

    public virtual void ChangeGraphicVersion()
    {
        LateChangeGraphicVersion();
    }

    /// <summary>Shows the pieces of the remaining layers only.</summary>
    public virtual void OnChangeLayer(int layer)
    {
        for (int i = 0; i < layerObjects.Length; i++)
            if (layerObjects[i]) layerObjects[i].SetActive(i < layer);
    }

    public virtual IEnumerator Destroying(bool isForced)
    {
        OnChangeLayer(0);
        yield break;
    }

    public virtual void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;
        LateChangeGraphicVersion();
        OnChangeLayer(layer);
    }

    public virtual void OnSetup(Slot slot)
    {
        if (layer <= 0) layer = GetLayerCount();
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute("sprite", graphicSet));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
    }
}
