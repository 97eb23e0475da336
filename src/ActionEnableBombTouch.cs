/*
 * Dialogue action that writes a stored value into the session rule's enableTouch flag, saved to
 * and loaded from an enableBomb attribute as 1 or 0.
 */
using System.Collections;
using System.Xml.Linq;

public class ActionEnableBombTouch : ActionInfo
{
    public bool enableBombTouch;

    public override IEnumerator Logic()
    {
        SessionInfo.current.rule.enableTouch = enableBombTouch;
        yield return 0;
    }

    public override void Deserialize(XElement xml)
    {
        var enableBombAtt = xml.Attribute("enableBomb");
        // Any value other than "1" reads as false, and a missing attribute leaves the field
        // unchanged.
        if (enableBombAtt != null)
            enableBombTouch = enableBombAtt.Value == "1";
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("enableBomb", enableBombTouch ? 1 : 0));
    }
}
