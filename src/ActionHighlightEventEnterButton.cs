/*
 * Dialogue action that reads and writes an eventType attribute holding Show or Hide as an integer.
 * On dialogue start it keeps the current state machine state when that state is a LevelChooser,
 * and Logic only waits one frame.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;

public class ActionHighlightEventEnterButton : ActionInfo
{
    public enum EventActionType
    {
        Show = 0,
        Hide = 1
    }

    public EventActionType actionType;

    private States.LevelChooser levelChooserState;

    public override void OnDialogueStart()
    {
        // The as cast leaves the field null when any other state is current.
        levelChooserState = Manager.Get<StateMachineManager>().currentState as States.LevelChooser;
    }

    public override void Deserialize(XElement xml)
    {
        var typeAtt = xml.Attribute("eventType");
        if (typeAtt != null)
            actionType = (EventActionType) int.Parse(typeAtt.Value);
            
    }

    public override IEnumerator Logic()
    {
        yield return null;
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("eventType", (int) actionType));
    }

    private void Highlight(bool enabled)
    {
    }
}
