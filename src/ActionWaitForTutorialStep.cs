/*
 * Dialogue action that blocks until the tutorial manager reports a chosen step, stored as an
 * integer in the type attribute.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;

public class ActionWaitForTutorialStep : ActionInfo
{
    public TutorialEnum tutorialEnum;

    public override IEnumerator Logic()
    {
        TutorialManager tutorial = Manager.Get<TutorialManager>();
        // The step is checked at once and then every 0.1 seconds, and the action ends only when it
        // matches.
        while (tutorial.GetStep() != tutorialEnum)
        {
            yield return new WaitForSeconds(.1f);
        }
    }

    public override string GetDetails()
    {
        return "Wait for tutorial to change state :|";
    }

    public override void Deserialize(XElement xml)
    {
        var typeAtt = xml.Attribute("type");
        if (typeAtt != null)
            tutorialEnum = (TutorialEnum) int.Parse(typeAtt.Value);
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("type", (int) tutorialEnum));
    }
}
