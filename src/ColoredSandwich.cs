/*
 * Implements a layered, colored block that never holds a chip and loses layers when chips are
 * matched next to it. Initialize subscribes to content-destroy events and OnKill unsubscribes. A
 * match-caused destruction of a chip within distance 1, of this block's color or without a colored
 * part, hits this slot. Layers are the children of a graphic version parented under iconObject.
 * Each drop in layer destroys the children from the end down to the new layer index. Serialize
 * writes the color, layer and sprite attributes, Deserialize copies them into SlotContent, and
 * OnSetupByContentInfo reads them back.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;

public class ColoredSandwich : IBlock, ILayered, IDestroyable, INeedToBeSetup, IColored, IGraphicVersion
{
    public GameObject iconObject;
    public GameObject[] layerObjects;

    protected ItemColor _color;

    /// <summary>
    /// This name is the key passed to AddPossibleLiveOps when the block is destroyed without force.
    /// </summary>
    public override string StatName => "Sandwitch0";

    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
    }

    /// <summary>
    /// An idx of -1 means use the stored graphicSet.
    /// </summary>
    public virtual void LateChangeGraphicVersion(int idx = -1)
    {
        GameObject version = Manager.Get<GraphicVersionManager>()
            .GetSandwichVersion(idx == -1 ? graphicSet : idx);
        
        version.transform.SetParent(iconObject.transform);
        version.transform.localPosition = Vector3.zero;
        version.transform.localScale = Vector3.one;
        
        layerObjects = new GameObject[version.transform.childCount];
        for (int i = 0; i < layerObjects.Length; i++)
        {
            layerObjects[i] = version.transform.GetChild(i).gameObject;
        }
    }
    
    public int layer { get; set; }
    
    public int destroyReward => 3;
    public int destroyLayerReward => 5;
    public ItemColor color
    {
        // Reads always return Uncolored, and the assigned value is kept only in _color, which the
        // match check and Repaint use.
        get { return ItemColor.Uncolored; }
        set { _color = value; }
    }
    
    private void OnContentDestroyed(ISlotContent content)
    {
        // Only destructions with a context whose reason is Matching count; anything else is
        // ignored.
        if (content.context == null ||
            content.context.reason != HitReason.Matching) return;
        
        if (content is IChip && slot.position.FourSideDistanceTo(content.slot.position) <= 1)
        {
            // Content with no colored part counts regardless of color.
            if (content.colored == null || content.colored.color == _color)
            {
                slot.HitAndScore();
            }
        }
    }
    
    public override bool CanItContainChip() => false;
    public virtual int GetLayerCount() => 4;

    public virtual void OnChangeLayer(int layer)
    {
        sound.Play("LayerDown");
        animator.Play("LayerDown");
        
        // With 4 objects and layer 2, indices 3 and 2 are destroyed and 0 and 1 remain.
        for (int i = layerObjects.Length - 1; i >= layer; i--)
        {
            // Unity's null check skips entries already destroyed by an earlier call.
            if (layerObjects[i])
            {
                var effect = layerObjects[i].GetComponentInChildren<IEffect>(true);
                if (effect)
                {
                    effect.gameObject.SetActive(true);
                    // Detaching before Destroy keeps the effect alive, since destroying the layer
                    // object also destroys its children.
                    effect.transform.SetParent(null);
                    effect.Play();
                }

                Destroy(layerObjects[i]);
            }
        }
    }

    public virtual IEnumerator Destroying(bool isForced)
    {
        if (!isForced)
        {
            SessionInfo.current.AddPossibleLiveOps(StatName, 1);
        }
        
        // Layer 0 removes every remaining layer object.
        OnChangeLayer(0);
        yield break;
    }

    public virtual void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        color = info["color"].ItemColor;
        layer = info["layer"].Int;
        graphicSet = info["sprite"].Int;
        LateChangeGraphicVersion(-1);

        // Trims the extra layers the same way OnChangeLayer does, but with no sound, animation or
        // effects.
        for (int i = layerObjects.Length - 1; i >= layer; i--)
        {
            if (layerObjects[i])
            {
                Destroy(layerObjects[i]);
            }
        }
        ISlotContent.Repaint(this, _color);
    }
    
    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("color", (int) _color));
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute("sprite", graphicSet));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        // A missing attribute or a value that is not a number throws here.
        slotContent["color"].ItemColor = (ItemColor)int.Parse(xContent.Attribute("color").Value);
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
    }

    public void OnSetup(Slot slot)
    {
    }
}
