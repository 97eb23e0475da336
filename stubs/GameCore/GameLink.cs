// Part of the match-3 engine stand-in: where the library calls into the game's own classes
// (BoosterManager, MinigameManager, LevelManager, ChipBag, TargetCounterColor). They are reached by
// class and member name, so that the library compiles before (and without) those game files.
using System;
using System.Reflection;
using Common.Managers;

internal static class GameLink
{
    const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    static Type GameType(string name)
    {
        return typeof(GameLink).Assembly.GetType(name);
    }

    /// <summary>The game's manager of that class (null when it or the managers are not there).</summary>
    public static Manager GetManager(string name)
    {
        Type type = GameType(name);
        return type == null || ManagersContainer.get == null ? null : Manager.Get(type);
    }

    /// <summary>A field or property of an object (or of a class, for a static one: target = class name).</summary>
    public static object Get(object target, string member)
    {
        if (target == null) return null;
        Type type = target as Type ?? target.GetType();
        object instance = target is Type ? null : target;
        FieldInfo field = type.GetField(member, Members);
        if (field != null) return field.GetValue(instance);
        PropertyInfo property = type.GetProperty(member, Members);
        return property == null ? null : property.GetValue(instance);
    }

    public static void Set(object target, string member, object value)
    {
        if (target == null) return;
        PropertyInfo property = target.GetType().GetProperty(member, Members);
        if (property != null) property.SetValue(target, value);
    }

    public static object Call(object target, string method, params object[] args)
    {
        if (target == null) return null;
        Type type = target as Type ?? target.GetType();
        MethodInfo info = type.GetMethod(method, Members);
        return info == null ? null : info.Invoke(target is Type ? null : target, args);
    }

    // ---- the joins ----

    /// <summary>BoosterManager.UseBooster: one use of the booster off the player's stock.</summary>
    public static void UseBooster(string booster)
    {
        Call(GetManager("BoosterManager"), "UseBooster", booster);
    }

    /// <summary>MinigameManager.waitingForNoMoreMoves: the game is offering the player more moves.</summary>
    public static bool WaitingForMoves()
    {
        return Get(GetManager("MinigameManager"), "waitingForNoMoreMoves") as bool? == true;
    }

    /// <summary>MinigameManager.targetCounter / colorTargetCounter: the goal counter prefabs.</summary>
    public static TargetCounter CounterPrefab(bool colored)
    {
        Manager manager = GetManager("MinigameManager");
        var counter = colored ? Get(manager, "colorTargetCounter") as TargetCounter : null;
        return counter != null ? counter : Get(manager, "targetCounter") as TargetCounter;
    }

    /// <summary>TargetCounterColor.color: a colour counter shows its target's colour.</summary>
    public static void PaintCounter(TargetCounter counter, ItemColor color)
    {
        if (counter.GetType().Name == "TargetCounterColor") Set(counter, "color", color);
    }

    /// <summary>LevelManager.GetUnlockedLevelName: the room being played.</summary>
    public static string RoomName()
    {
        return Call(GetManager("LevelManager"), "GetUnlockedLevelName") as string ?? "";
    }

    /// <summary>ChipBag.get.CreateChip when ChipBag.active (and its bags are set up); false otherwise.</summary>
    public static bool CreateChipFromBag(Slot slot, UnityEngine.Vector3 offset)
    {
        Type bagType = GameType("ChipBag");
        if (bagType == null || Get(bagType, "active") as bool? != true) return false;
        object bag = Get(bagType, "get");
        if (Get(bag, "colorBag") == null) return false;
        Call(bag, "CreateChip", slot, offset);
        return true;
    }
}
