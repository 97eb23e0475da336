/*
 * Dialogue action that limits which slots accept interaction through the static Slot.interactive
 * list. The list is emptied when the dialogue starts. During Logic it is either set from this
 * action's slots or cleared with touch disabled, and it goes back to null when the dialogue
 * completes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

public class ActionLimitInteraction : ActionInfo
{
    public List<Int2> slots = new List<Int2>();
    public bool disable;

    public override IEnumerator Logic()
    {
        if (disable)
        {
            Slot.interactive = null;
            SessionInfo.current.rule.enableTouch = false;
        }
        else
        {
            // A copy is stored, so later changes to slots do not alter Slot.interactive.
            Slot.interactive = new List<Int2>(slots);
        }

        yield break;
    }

    public override void Deserialize(XElement xml)
    {
        var slotsAtt = xml.Attribute("slots");
        if (slotsAtt != null)
            slots = slotsAtt.Value.Split(';').Select(x => Int2.Parse(x)).ToList();

        var disableAtt = xml.Attribute("disable");
        if (disableAtt != null)
            disable = disableAtt.Value == "1";
    }

    public override void Serialize(XElement xml)
    {
        if (slots.Count > 0)
        {
            xml.Add(new XAttribute("slots", string.Join(";", slots.Select(x => x.ToString()).ToArray())));
        }

        xml.Add(new XAttribute("disable", disable ? 1 : 0));
    }

    public override void OnDialogueStart()
    {
        Slot.interactive = new List<Int2>();
    }

    public override void OnDialogueComplete()
    {
        Slot.interactive = null;
    }
}
