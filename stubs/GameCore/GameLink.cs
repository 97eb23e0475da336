// Part of the match-3 engine stand-in: where the library calls into the game's own classes
// (BoosterManager, MinigameManager, LevelManager, ChipBag, TargetCounterColor, Dialogue).
using Common.Managers;

internal static class GameLink
{
    /// <summary>The game's manager of that class (null when it or the managers are not there).</summary>
    static T GetManager<T>() where T : Manager
    {
        return ManagersContainer.get == null ? null : Manager.Get<T>();
    }

    /// <summary>BoosterManager.UseBooster: one use of the booster off the player's stock.</summary>
    public static void UseBooster(string booster)
    {
        var manager = GetManager<BoosterManager>();
        if (manager != null) manager.UseBooster(booster);
    }

    /// <summary>MinigameManager.waitingForNoMoreMoves: the game is offering the player more moves.</summary>
    public static bool WaitingForMoves()
    {
        var manager = GetManager<MinigameManager>();
        return manager != null && manager.waitingForNoMoreMoves;
    }

    /// <summary>MinigameManager.targetCounter / colorTargetCounter: the goal counter prefabs.</summary>
    public static TargetCounter CounterPrefab(bool colored)
    {
        var manager = GetManager<MinigameManager>();
        if (manager == null) return null;
        return colored && manager.colorTargetCounter != null ? manager.colorTargetCounter : manager.targetCounter;
    }

    /// <summary>TargetCounterColor.color: a colour counter shows its target's colour.</summary>
    public static void PaintCounter(TargetCounter counter, ItemColor color)
    {
        var colorCounter = counter as TargetCounterColor;
        if (colorCounter != null) colorCounter.color = color;
    }

    /// <summary>LevelManager.GetUnlockedLevelName: the room being played.</summary>
    public static string RoomName()
    {
        var manager = GetManager<LevelManager>();
        return manager == null ? "" : manager.GetUnlockedLevelName() ?? "";
    }

    /// <summary>Dialogue.StartDialogue: a level's tutorial, Resources/Dialogues/&lt;level name&gt;, runs when its session starts.</summary>
    public static void StartLevelDialogue(string level)
    {
        if (GetManager<DialogueManager>() != null && UnityEngine.Resources.Load<UnityEngine.TextAsset>("Dialogues/" + level) != null)
            Dialogue.StartDialogue(level);
    }

    /// <summary>ChipBag.get.CreateChip when ChipBag.active (and its bags are set up); false otherwise.</summary>
    public static bool CreateChipFromBag(Slot slot, UnityEngine.Vector3 offset)
    {
        if (!ChipBag.active || ChipBag.get.colorBag == null) return false;
        ChipBag.get.CreateChip(slot, offset);
        return true;
    }
}
