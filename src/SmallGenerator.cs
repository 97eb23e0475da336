/*
 * Board block that holds no chip and, when hit, places one configured piece into a random suitable
 * slot. Initialize subscribes to content destruction so that chips destroyed by matching beside
 * the block hit it, and OnKill unsubscribes. Setup data sets the graphic sets and four flags, and
 * SetReference picks the piece from those flags. Serialize and Deserialize store the same six
 * values as XML attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

using Common.Managers;

using UnityEngine;

using Solsalor.GameCore;
using Solsalor.Serialization;

public class SmallGenerator : IBlock, ISpawnObjects, INeedToBeSetup, IRockedChipTarget, IMatchValue
{       [ContentSelector]
    public NodeEffect nodeEffect;
    public  Transform emitter;

    public int spawnObjectsGraphicSet { get; set; }
    public bool             bubble      { get; set; }
    public bool             stone       { get; set; }
    public bool             origami     { get; set; }
    public bool             snowflake   { get; set; }

    [ContentSelector]
    public Bubble bubbleRef;
    [ContentSelector]
    public StoneChip    stoneRef;
    [ContentSelector]
    public StoneChip origamiRef;
    [ContentSelector]
    public StoneChip snowflakeRef;

    /// <summary>
    /// The piece placed on each hit. While it is unset, hits spawn nothing.
    /// </summary>
    ISlotContent reference;

    public new SpriteRenderer renderer;

    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
    }

    void OnContentDestroyed(ISlotContent content)
    {
        // Only destruction caused by matching counts, and content without a context is ignored.
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;
        // Only chips count, and only within a FourSideDistanceTo of 1 from this block's slot. Each
        // such chip hits the block once.
        if (content is IChip && slot.position.FourSideDistanceTo(content.slot.position) <= 1)
            slot.HitAndScore();
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
    }

    public override int Hit(HitContext context)
    {
        animator.Play("Hit");
        sound.Play("Hit");
        EditPearl();
        return base.Hit(context);
    }

    void EditPearl()
    {
        if (!reference)
            return;

        var availableSlots = new List<Slot>(Slot.allActive.Values);

        // Chips and blocks may only replace a default chip, in a slot that has a chip and no
        // block.
        if (reference is IChip || reference is IBlock)
            availableSlots.RemoveAll(x => x.block || !x.chip || !(x.chip is IDefaultSlotContent));
        else if (reference is ISlotModifier)
        {
            // Modifiers skip slots that already hold a modifier of the same type, and slots whose
            // current content cannot be destroyed. Any other reference type keeps all active
            // slots.
            var modifierType = reference.GetType();
            availableSlots.RemoveAll(x => x.CheckModifier(m => m.GetType() == modifierType) ||
                                          x.GetCurrentContent() && !(x.GetCurrentContent() is IDestroyable));
        }

        Slot target = null;

        // With no slot left, the hit spawns nothing.
        if (availableSlots.Count > 0)
            target = Utils.GetRandom(availableSlots);
        else return;

        reference.graphicSetOverride = spawnObjectsGraphicSet;

        reference.transform.Reset();

        // With both an effect and an emitter, the effect flies from the emitter to the target
        // slot, and the piece is added only when it arrives. Otherwise it is added at once.
        if (nodeEffect && this.emitter) {
            var effect = Content.Emit<NodeEffect>(nodeEffect);
            effect.transform.SetParent(FieldAssistant.main.sceneFolder);
            effect.transform.Reset();

            effect.transform.position = emitter.transform.position;

            effect.SetTarget(target.transform);

            effect.onReach = delegate {
                FieldAssistant.main.Add(reference, target, ItemColor.Unknown, true);
            };
            
            effect.Play();
        } else {
            FieldAssistant.main.Add(reference, target, ItemColor.Unknown, true);
        }
    }

    void SetReference() {
        // The first true flag wins, in the order bubble, stone, origami, snowflake. With no flag
        // set, the reference is left unchanged.
        if (bubble) reference = bubbleRef;
        else if (stone) reference          = stoneRef;
        else if (origami) reference        = origamiRef;
        else if (snowflake) reference      = snowflakeRef;
    }

    void LateChangeGraphicVersion()
    {
        renderer.sprite = Manager.Get<GraphicVersionManager>().GetGeneratorVersion(graphicSet);
    }

    public new void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        graphicSet       = info["sprite"].Int;
        spawnObjectsGraphicSet = info["spawnObjectsGraphicSet"].Int;
        bubble = info["bubble"].Bool;
        stone = info["stone"].Bool;
        origami = info["origami"].Bool;
        snowflake = info["snowflake"].Bool;

        // Graphics are applied from the loaded set, and then the reference is chosen from the
        // flags just read.
        LateChangeGraphicVersion();

        SetReference();
    }

    #region Serialization

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        // Every attribute must be present: a missing one makes Attribute return null, and .Value
        // then throws. bool.Parse accepts the true/false text that Serialize writes.
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
        slotContent["spawnObjectsGraphicSet"].Int = int.Parse(xContent.Attribute("spawnObjectsGraphicSet").Value);
        slotContent["bubble"].Bool = bool.Parse(xContent.Attribute("bubble").Value);
        slotContent["stone"].Bool = bool.Parse(xContent.Attribute("stone").Value);
        slotContent["origami"].Bool = bool.Parse(xContent.Attribute("origami").Value);
        slotContent["snowflake"].Bool = bool.Parse(xContent.Attribute("snowflake").Value);
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("sprite", graphicSet));
        xContent.Add(new XAttribute("spawnObjectsGraphicSet", spawnObjectsGraphicSet));
        xContent.Add(new XAttribute("bubble", bubble));
        xContent.Add(new XAttribute("stone", stone));
        xContent.Add(new XAttribute("origami", origami));
        xContent.Add(new XAttribute("snowflake", snowflake));
    }

    #endregion

    public void OnSetup(Slot slot)
    {
        
    }

    public int match => 5;
}
