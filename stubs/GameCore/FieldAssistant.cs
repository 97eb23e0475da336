// Stand-in for the match-3 engine library's FieldAssistant (library not available): builds the board of
// a level design (slots, the design's contents, generators, chips without ready matches) and places
// contents in slots during play.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class FieldAssistant : MonoBehaviourAssistant<FieldAssistant>
{
    Transform _sceneFolder;

    static FieldAssistant()
    {
        // A test's EngineHost.Reset wipes the scene: the board's static state goes with it (and the game's chip bag is off).
        EngineHost.OnReset += () =>
        {
            Slot.all.Clear();
            Slot.allActive.Clear();
            Slot.interactive = null;
            SessionInfo.current = null;
            ILiveContent.live.Clear();
            ISlotContent.destroyingCount = 0;
            IEffect.playing = 0;
            Project.onSlotContentPrepareToDestroy = new UnityEngine.Events.UnityEvent<ISlotContent>();
            Project.onLevelCreate = new UnityEngine.Events.UnityEvent();
            Project.onLevelStart = new UnityEngine.Events.UnityEvent();
            ChipBag.active = false;
        };
    }

    /// <summary>The parent of the board's objects.</summary>
    public Transform sceneFolder
    {
        get
        {
            if (_sceneFolder == null) _sceneFolder = new GameObject("Field").transform;
            return _sceneFolder;
        }
        set { _sceneFolder = value; }
    }

    public void BuildField(LevelDesign design)
    {
        for (int y = 0; y < design.rows.Count; y++)
            for (int x = 0; x < design.rows[y].Length; x++)
            {
                if (design.rows[y][x] == '-') continue;
                var slot = new GameObject("Slot " + x + " " + y).AddComponent<Slot>();
                slot.transform.SetParent(sceneFolder, false);
                slot.transform.localPosition = new Vector3(x, -y, 0);
                slot.position = new Int2(x, y);
                Slot.all[slot.position] = slot;
                Slot.allActive[slot.position] = slot;
            }
        foreach (Slot slot in Slot.all.Values)
            foreach (Side side in System.Enum.GetValues(typeof(Side)))
            {
                Slot near;
                if (Slot.all.TryGetValue(slot.position + side.ToInt2(), out near)) slot.nearSlot[side] = near;
            }

        foreach (SlotContent info in design.contents)
        {
            Slot slot;
            if (!Slot.all.TryGetValue(info.position, out slot)) continue;
            ISlotContent content = Place(info.prefab, slot, info["color"].ItemColor);
            var setup = content as INeedToBeSetup;
            if (setup != null) setup.OnSetupByContentInfo(slot, info);
        }

        // The top slot of each column makes new chips.
        foreach (Slot slot in Slot.all.Values.Where(s => s[Side.Up] == null))
        {
            slot.generator = true;
            var generator = Place(Content.GetPrefab<SlotGeneratorExtended>(), slot, ItemColor.Unknown) as SlotGeneratorExtended;
            generator.cases.Add(new SlotGeneratorExtended.Case { content = Content.GetPrefab<SimpleChip>(), weight = 1 - design.broomProb });
            if (design.broomProb > 0)
                generator.cases.Add(new SlotGeneratorExtended.Case { content = Content.GetPrefab<Broom>(), weight = design.broomProb });
        }
    }

    /// <summary>Chips for the design's chip letters and random ones ('.') that make no ready match.</summary>
    public void FillChips(LevelDesign design)
    {
        foreach (Slot slot in Slot.all.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x))
        {
            if (slot.chip != null || (slot.block != null && !slot.block.CanItContainChip())) continue;
            char letter = design.rows[slot.position.y][slot.position.x];
            ItemColor color = LevelDesign.ColorOfLetter(letter);
            if (color == ItemColor.Unknown)
            {
                if (letter != '.') continue;
                var colors = SessionInfo.current.colorMask.Values.Where(c => !MakesMatch(slot, c)).ToList();
                if (colors.Count == 0) colors = SessionInfo.current.colorMask.Values.ToList();
                color = colors[Random.Range(0, colors.Count)];
            }
            Add(Content.GetPrefab<SimpleChip>(), slot, color);
        }
    }

    static bool MakesMatch(Slot slot, ItemColor color)
    {
        return SameColor(slot, Side.Left, color) && SameColor(slot[Side.Left], Side.Left, color)
            || SameColor(slot, Side.Up, color) && SameColor(slot[Side.Up], Side.Up, color);
    }

    static bool SameColor(Slot slot, Side side, ItemColor color)
    {
        Slot near = slot == null ? null : slot[side];
        return near != null && near.chip != null && near.chip.colored != null && near.chip.colored.color == color;
    }

    ISlotContent Place(ISlotContent prefab, Slot slot, ItemColor color)
    {
        ISlotContent content = Content.Emit(prefab);
        if (prefab.graphicSetOverride >= 0) content.graphicSet = prefab.graphicSetOverride;
        var colored = content as IColored;
        if (content is Broom)
            colored.color = ItemColor.Dust;
        else if (colored != null && !(content is ICustomColored))
        {
            if (color >= ItemColor.Uncolored)
                color = SessionInfo.current != null && SessionInfo.current.colorMask.Count > 0
                    ? SessionInfo.current.colorMask.Values.ElementAt(Random.Range(0, SessionInfo.current.colorMask.Count))
                    : ItemColor.Red;
            colored.color = color;
        }
        slot.Link(content);
        content.Initialize();
        return content;
    }

    /// <summary>Places a new content in a slot during play, replacing what it cannot share the slot with.</summary>
    public T Add<T>(T prefab, Slot slot, ItemColor color = ItemColor.Unknown, bool setup = true) where T : ISlotContent
    {
        if (prefab == null || slot == null) return null;
        if (prefab is IChip && slot.chip != null) Remove(slot.chip, slot);
        if (prefab is IBlock)
        {
            if (slot.block != null) Remove(slot.block, slot);
            if (!((IBlock)(ISlotContent)prefab).CanItContainChip() && slot.chip != null) Remove(slot.chip, slot);
        }
        var content = (T)Place(prefab, slot, color);
        var needsSetup = content as INeedToBeSetup;
        if (needsSetup != null && setup) needsSetup.OnSetup(slot);
        return content;
    }

    public T Add<T>(T prefab, Int2 position, ItemColor color = ItemColor.Unknown) where T : ISlotContent
    {
        Slot slot;
        return Slot.all.TryGetValue(position, out slot) ? Add(prefab, slot, color) : null;
    }

    public T Add<T>(Int2 position) where T : ISlotContent
    {
        return Add(Content.GetPrefab<T>(), position);
    }

    /// <summary>On a random slot holding a plain chip.</summary>
    public T Add<T>() where T : ISlotContent
    {
        var slots = Slot.GetInteractiveSlots().Where(s => s.block == null && s.chip is IDefaultSlotContent && !s.chip.destroying).ToList();
        if (slots.Count == 0) return null;
        return Add(Content.GetPrefab<T>(), slots[Random.Range(0, slots.Count)]);
    }

    /// <summary>A new chip made by a generator (offset: where it comes from, relative to the slot).</summary>
    public ISlotContent CreateNewContent(ISlotContent prefab, Slot slot, Vector3 offset, ItemColor color)
    {
        ISlotContent content = Add(prefab, slot, color);
        var chip = content as IChip;
        if (chip != null) chip.falling = true;
        return content;
    }

    static void Remove(ISlotContent content, Slot slot)
    {
        slot.Unlink(content);
        content.Kill();
    }
}
