/*
 * Dialogue action that zooms the Gameplay state onto the sofa or returns from that zoom, then
 * waits until the gameplay reports that something was bought.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UnityEngine;

public class ActionZoomOnSofa : ActionInfo
{
    public enum ActionType
    {
        Zoom,
        Unzoom,
    }

    public ActionType type;

    public override IEnumerator Logic()
    {
        var gameplay = Manager.Get<StateMachineManager>().currentState as States.Gameplay;
        
        // Outside Gameplay it waits one frame and ends without zooming.
        if (gameplay == null)
        {
            yield return null;
            yield break;
        }

        switch (type)
        {
            case ActionType.Zoom:
                gameplay.TutorialSofa();
                break;

            case ActionType.Unzoom:
                gameplay.ReturnZoomFromSofaZoom();
                break;
        }

        // This wait runs for both types and is checked every 0.1 seconds, and it never ends while
        // nothing has been bought.
        while (!gameplay.somethingWasBought)
        {
            yield return new WaitForSeconds(.1f);
        }
    }

    public override string GetDetails()
    {
        return "Zoom on sofa :| " + type;
    }

    public override void Deserialize(XElement xml)
    {
        var typeAtt = xml.Attribute("type");
        if (typeAtt != null)
            type = (ActionType) int.Parse(typeAtt.Value);
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("type", (int) type));
    }
}
