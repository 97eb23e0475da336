// Stand-in for the match-3 engine library's boosters (library not available): a booster is a content
// prefab whose Run plays it; BoosterAssistant runs it, first letting the player pick its target(s).
using System;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;

public abstract class IBooster : ILiveContent
{
    public Sprite icon;
    public Sprite grayScaleIcon;
    /// <summary>How many times one use works (e.g. how many chips a transmogrify turns).</summary>
    public int count = 1;

    public virtual string GetDescription()
    {
        return name;
    }

    public int GetCount()
    {
        return count;
    }

    public abstract IEnumerator Run();
}

/// <summary>Played on a slot the player taps (cfw).</summary>
public abstract class IMultipleUseBooster : IBooster
{
    public Slot cfw { get; set; }

    /// <summary>True once the booster was cancelled (it is no longer the one running).</summary>
    public bool IsCanceled()
    {
        return !ReferenceEquals(BoosterAssistant.main.boosterMode, this);
    }
}

namespace Yurowm.GameCore
{
    /// <summary>Played on two slots the player taps: cfw, then slotTarget.</summary>
    public abstract class ITwoTargetsBooster : IBooster
    {
        public Slot cfw { get; set; }
        public Slot slotTarget { get; set; }
        public GameObject selectParticleInstance { get; set; }
    }

    /// <summary>Played at once, with no target.</summary>
    public abstract class ISingleUseBooster : IBooster
    {
    }
}
