/*
 * Dust is a multi-hit block whose health drops by one whenever a Broom is reported as about to be
 * destroyed. At level creation a breadth-first search groups touching Dust of equal health so only
 * the first block of each group spawns a shared health label at the group's centre. When a block
 * reaches zero it is hard-destroyed and, half a second later, a one-time check runs that, if no
 * Dust remains on any slot, removes every Broom from the field, the generators and the chip bag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Linq;
using UniRx;
using UnityEngine.Events;
using Yurowm.GameCore;

public class Dust : IBlock, IHealth, INeedToBeSetup, ICustomColored
{
    /// <summary>
    /// Marks a block already claimed by a group's search; only ever set to true here, so each block
    /// joins one group per level.
    /// </summary>
    [NonSerialized] public bool visited;

    private Animation textAnimation;
    private TextMesh textMesh;
    /// <summary>
    /// Static, so shared by all Dust: reset whenever any Dust initializes and set once the broom
    /// cleanup has run.
    /// </summary>
    public static bool deathCheckPerformed;
    
    public int health
    {
        get;
        set;
    }
    
    public int destroyReward
    {
        get
        {
            return 1;
        }
    }

    public int dealDamageReward
    {
        get
        {
            return 1;
        }
    }

    public ItemColor color
    {
        get
        {
            return ItemColor.Dust;
        }
        set
        {
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onLevelCreate.AddListener(Bfs);
        Dust.deathCheckPerformed = false;

    }

    /// <summary>
    /// Only the block that starts a search keeps textMesh and textAnimation; blocks it reaches are
    /// marked visited and later return early, leaving their label fields null. Neighbours join only
    /// with equal health, e.g. slots at (0,0) and (2,0) both with health 3 put one label reading 3
    /// at (1,0).
    /// </summary>
    public void Bfs()
    {
        if (visited)
        {
            return;
        }
        Queue<Slot> queue = new Queue<Slot>();
        Side[] sides = Utils.straightSides;
        visited = true;
        queue.Enqueue(slot);
        Vector2 positionSum = Vector2.zero;
        int count = 0;
        while (queue.Count > 0)
        {
            Slot item = queue.Dequeue();
            positionSum += (Vector2)item.transform.position;
            count++;
            for (int i = 0; i < sides.Length; i++)
            {
                Side side = sides[i];
                Slot nslot = null;
                if (item.nearSlot.TryGetValue(side, out nslot) && !(nslot == null))
                {
                    Dust slotContent = nslot.GetComponentInChildren<Dust>();
                    if (slotContent != null && !slotContent.visited && slotContent.health == this.health)
                    {
                        queue.Enqueue(nslot);
                        slotContent.visited = true;
                    }
                }
            }
        }
        GameObject textBox = DustManager.Instance.InstantiateText((positionSum / count), health);
        textAnimation = textBox.GetComponent<Animation>();
        textMesh = textBox.GetComponent<TextMesh>();
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        if (textMesh != null)
        {
            GameObject.Destroy(textMesh);
        }
    }

    public void OnChangeHealth(int health)
    {
        if (textMesh != null)
        {
            textMesh.text = health.ToString();
        }
        if (textAnimation != null)
        {
            textAnimation.Play("UpdateText");
        }
        // Each block reaching zero schedules its own check; the static flag lets only the first
        // one that finds no Dust do the cleanup.
        if (health <= 0)
        {
            DestroyHard();
            Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(l => DeathCheck());
        }
    }
    
    void DeathCheck()
    {
        if (deathCheckPerformed)
        {
            return;
        }
        List<SlotGeneratorExtended> generators = new List<SlotGeneratorExtended>();
        List<Broom> brooms = new List<Broom>();
        // Any slot still holding Dust aborts the check without setting the flag, so a later death
        // can retry.
        foreach (KeyValuePair<Int2, Slot> slot in Slot.all)
        {
            if (slot.Value.GetCurrentContent() is Dust)
            {
                return;
            }
            SlotGeneratorExtended modifier = slot.Value.GetModifier(GeneratorChecker) as SlotGeneratorExtended;
            if (modifier != null)
            {
                generators.Add(modifier);
            }
            if (slot.Value.chip is Broom)
            {
                brooms.Add(slot.Value.chip as Broom);
            }
        }
        foreach (Broom broom in brooms)
        {
            broom.DestroyHard();
        }
        foreach (SlotGeneratorExtended generator in generators)
        {
            generator.cases.RemoveAll(item => item.content.name.ToUpper().Contains("BROOM"));
        }
        if (ChipBag.active) Singleton<ChipBag>.get.RemoveBrooms();
        Dust.deathCheckPerformed = true;
    }
    
    bool GeneratorChecker(ISlotModifier modifier)
    {
        return modifier.GetType().Name.Contains("SlotGeneratorExtended");
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    public System.Collections.IEnumerator Destroying()
    {
		sound.Play("Destroying");
        yield return animator.PlayAndWait("Destroying");
    }

    /// <summary>
    /// No position is checked, so every listening Dust loses one health per Broom, e.g. health 2
    /// reaches 0 after two Broom destructions.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
    {
        if (content is Broom)
        {
            Damage(1);
        }
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        health = info["health"].Int;
        graphicSet = info["sprite"].Int;
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("health", health));
        xContent.Add(new XAttribute("sprite", graphicSet));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["health"].Int = int.Parse(xContent.Attribute("health").Value);
        slotContent["sprite"].Int = int.Parse(xContent.Attribute("sprite").Value);
    }

    public void Damage(int damage)
    {
        health -= damage;
        OnChangeHealth(health);
    }

    public void OnSetup(Slot slot)
    {
        
    }
}
