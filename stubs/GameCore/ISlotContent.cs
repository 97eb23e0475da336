// Stand-in for the match-3 engine library's ISlotContent (library not available): anything that sits
// in a slot (chip, block, modifier). Hits peel layers or destroy; destruction raises
// Project.onSlotContentPrepareToDestroy, plays IDestroyable.Destroying, counts for the goals and kills.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public abstract class ISlotContent : ILiveContent
{
    /// <summary>Contents whose destruction is still playing out; the rule waits for none.</summary>
    internal static int destroyingCount;

    [NonSerialized] public Slot slot;
    [NonSerialized] public HitContext context;
    public int graphicSet;
    /// <summary>When set (0 or more) on a prefab, the contents made from it take this graphic set.</summary>
    public int graphicSetOverride = -1;

    bool _destroying;
    ContentSound _sound;
    ContentAnimator _animator;

    public IColored colored { get { return this as IColored; } }
    public bool destroying { get { return _destroying; } }
    public virtual bool isActiveContent { get { return !_destroying && slot != null; } }
    public virtual bool IsSelectable { get { return true; } }
    public virtual string StatName { get { return name; } }

    public ContentSound sound
    {
        get
        {
            if (_sound == null) _sound = GetComponent<ContentSound>() ?? gameObject.AddComponent<ContentSound>();
            return _sound;
        }
    }

    public ContentAnimator animator
    {
        get
        {
            if (_animator == null) _animator = GetComponent<ContentAnimator>() ?? gameObject.AddComponent<ContentAnimator>();
            return _animator;
        }
    }

    public virtual void Serialize(XElement xContent) { }
    public virtual void Deserialize(XElement xContent, SlotContent slotContent) { }
    public virtual IEnumerator GetAnimationNames() { yield break; }
    public virtual IEnumerator GetSoundNames() { yield break; }

    /// <summary>
    /// A layered content loses a layer (destroyed after the last one); an IDestroyable content is
    /// destroyed; anything else takes the hit and stays. Returns the score it gives.
    /// </summary>
    public virtual int Hit(HitContext context)
    {
        if (_destroying) return 0;
        this.context = context;
        var layered = this as ILayered;
        if (layered != null && layered.layer > 1)
        {
            layered.layer--;
            layered.OnChangeLayer(layered.layer);
            return layered.destroyLayerReward;
        }
        if (layered != null || this is IDestroyable)
        {
            if (layered != null) layered.layer = 0;
            StartDestroying(false);
            return this is IDestroyable ? ((IDestroyable)this).destroyReward : 1;
        }
        return 0;
    }

    /// <summary>Destroys the content whatever it is (no layers, forced).</summary>
    public void DestroyHard()
    {
        if (_destroying) return;
        if (context == null) context = new HitContext(HitReason.Unknown);
        StartDestroying(true);
    }

    void StartDestroying(bool isForced)
    {
        _destroying = true;
        destroyingCount++;
        Project.onSlotContentPrepareToDestroy.Invoke(this);
        if (SessionInfo.current != null) SessionInfo.current.OnContentDestroyed(this);
        if (slot != null) slot.Unlink(this);
        if (isActiveAndEnabled)
            StartCoroutine(Destroying(isForced));
        else
            Finish();
    }

    IEnumerator Destroying(bool isForced)
    {
        var destroyable = this as IDestroyable;
        if (destroyable != null)
        {
            IEnumerator routine = destroyable.Destroying(isForced);
            if (routine != null) yield return StartCoroutine(routine);
        }
        OnDestroyed();
        Finish();
    }

    void Finish()
    {
        destroyingCount--;
        Kill();
    }

    /// <summary>After Destroying has played, before the content is killed (bombs explode here).</summary>
    protected virtual void OnDestroyed() { }

    /// <summary>Shows the content in a colour; colours are not drawn, so there is nothing to do.</summary>
    public static void Repaint(ISlotContent content, ItemColor color) { }

    /// <summary>Shows the content with that many layers; layers are not drawn, so there is nothing to do.</summary>
    public static void Relayer(ISlotContent content, int layer) { }
}
