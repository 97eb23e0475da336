// Stand-in for the match-3 engine library's LevelDesign (library not available): a level read from
// this library's plain XML level file (see src/Resources/Levels/):
//   <level name number moves colors="Red,Green,..." [broomProb movesLeftReward]>
//     <goal type="CollectionGoal"><target content="SimpleChip" color="Red" count="10"/></goal>
//     <field><row>RGB.-</row>...</field>   one row per line, top first: a colour letter
//         (R G B Y P=Purple O=Orange K=Pink) is a chip of that colour, '.' a random chip,
//         '#' a slot with no chip, '-' no slot
//     <content x y type="Flower" .../>     a content of that class; its Deserialize reads the rest
//   </level>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class LevelDesign
{
    public static LevelDesign selected { get; set; }

    public string name;
    public int number { get; set; }
    public int movesCount;
    /// <summary>Share (0..1) of new chips that are brooms (as the game's ChipBag takes it).</summary>
    public float broomProb;
    /// <summary>Share of moves left (0..1) at a win that earns the clapper.</summary>
    public float movesLeftReward;
    public List<LevelGoalInfo> goals = new List<LevelGoalInfo>();
    public List<ItemColor> colors = new List<ItemColor>();
    /// <summary>The field rows, top first (see the format above).</summary>
    public List<string> rows = new List<string>();
    public List<SlotContent> contents = new List<SlotContent>();

    float bonusMovesPercentage;

    public int width { get { return rows.Count == 0 ? 0 : rows.Max(r => r.Length); } }
    public int height { get { return rows.Count; } }

    /// <summary>The design's moves plus the bonus percentage (10 gives 10% more, rounded).</summary>
    public int GetRealNumberOfMoves()
    {
        return movesCount + Mathf.RoundToInt(movesCount * bonusMovesPercentage / 100f);
    }

    public void SetBonusMovesPercentage(float percentage)
    {
        bonusMovesPercentage = percentage;
    }

    /// <summary>What the analytics need of the level being played, else of the selected one (null when neither is).</summary>
    public static StatInformation GetStatInfoStatic()
    {
        var session = SessionInfo.current;
        LevelDesign design = session != null ? session.design : selected;
        if (design == null) return null;
        return new StatInformation(GameLink.RoomName(), design.name, design.number, design.GetRealNumberOfMoves(),
            session != null ? session.GetMovesCount() : design.GetRealNumberOfMoves(), 0);
    }

    public static ItemColor ParseColor(string text)
    {
        int number;
        if (int.TryParse(text, out number)) return (ItemColor)number;
        return (ItemColor)Enum.Parse(typeof(ItemColor), text, true);
    }

    public static ItemColor ColorOfLetter(char letter)
    {
        switch (char.ToUpperInvariant(letter))
        {
            case 'R': return ItemColor.Red;
            case 'G': return ItemColor.Green;
            case 'B': return ItemColor.Blue;
            case 'Y': return ItemColor.Yellow;
            case 'P': return ItemColor.Purple;
            case 'O': return ItemColor.Orange;
            case 'K': return ItemColor.Pink;
            default: return ItemColor.Unknown;
        }
    }

    public static LevelDesign Deserialize(XElement xml)
    {
        var design = new LevelDesign();
        design.name = (string)xml.Attribute("name") ?? "";
        design.number = (int?)xml.Attribute("number") ?? 0;
        design.movesCount = (int?)xml.Attribute("moves") ?? 20;
        design.broomProb = (float?)xml.Attribute("broomProb") ?? 0;
        design.movesLeftReward = (float?)xml.Attribute("movesLeftReward") ?? 0.5f;
        string colors = (string)xml.Attribute("colors") ?? "Red,Green,Blue,Yellow,Purple";
        design.colors = colors.Split(',').Select(c => ParseColor(c.Trim())).ToList();

        foreach (XElement xGoal in xml.Elements("goal"))
        {
            string type = (string)xGoal.Attribute("type");
            var info = new LevelGoalInfo { prefab = Content.GetPrefab<ILevelGoal>(type) };
            if (info.prefab == null) throw new FormatException("No goal of type " + type);
            foreach (XElement xTarget in xGoal.Elements("target"))
                info.targets.Add(new LevelGoalInfo.Target
                {
                    content = (string)xTarget.Attribute("content"),
                    color = xTarget.Attribute("color") == null ? ItemColor.Unknown : ParseColor(xTarget.Attribute("color").Value),
                    count = (int)xTarget.Attribute("count")
                });
            design.goals.Add(info);
        }

        XElement field = xml.Element("field");
        if (field != null)
            design.rows = field.Elements("row").Select(r => r.Value.Trim()).ToList();

        foreach (XElement xContent in xml.Elements("content"))
        {
            string type = (string)xContent.Attribute("type");
            var content = new SlotContent
            {
                prefab = Content.GetPrefab<ISlotContent>(type),
                position = new Int2((int)xContent.Attribute("x"), (int)xContent.Attribute("y"))
            };
            if (content.prefab == null) throw new FormatException("No content of type " + type);
            content.prefab.Deserialize(xContent, content);
            design.contents.Add(content);
        }
        return design;
    }
}
