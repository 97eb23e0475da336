// Stand-in for the match-3 engine library's content interfaces (library not available): what a
// content can be (destroyable, layered, coloured, ...) as the board logic asks it.
using System.Collections;
using Yurowm.GameCore;

/// <summary>Removed by a hit; Destroying plays out before the content goes.</summary>
public interface IDestroyable
{
    int destroyReward { get; }
    bool destroying { get; }
    IEnumerator Destroying(bool isForced);
}

/// <summary>Loses one layer per hit; destroyed when the last one goes.</summary>
public interface ILayered
{
    int layer { get; set; }
    int destroyLayerReward { get; }
    int GetLayerCount();
    void OnChangeLayer(int layer);
}

/// <summary>OnSetupByContentInfo when built from a level file, OnSetup when added during play.</summary>
public interface INeedToBeSetup
{
    void OnSetupByContentInfo(Slot slot, SlotContent info);
    void OnSetup(Slot slot);
}

public interface IColored
{
    ItemColor color { get; set; }
}

public interface IGraphicVersion
{
    void LateChangeGraphicVersion(int idx = -1);
}

public interface ISpawnObjects
{
    int spawnObjectsGraphicSet { get; set; }
    bool bubble { get; set; }
    bool stone { get; set; }
    bool origami { get; set; }
    bool snowflake { get; set; }
}

public interface IMatchValue
{
    int match { get; }
}

public interface IRockedChipTarget { }

/// <summary>The ordinary content of a slot (a plain chip).</summary>
public interface IDefaultSlotContent { }

namespace Yurowm.GameCore
{
    /// <summary>A colour of its own that never matches chips.</summary>
    public interface ICustomColored : IColored { }

    public interface IHealth
    {
        int health { get; set; }
    }

    public interface IRandom
    {
        bool random { get; set; }
    }

    /// <summary>A chip that explodes when destroyed.</summary>
    public interface IBomb { }

    public interface IChipMix { }

    public interface IAnimated
    {
        IEnumerator GetAnimationNames();
    }

    public interface ILevelRuleExclusive
    {
        bool IsCompatibleWith(LevelRule rule);
    }
}
