/*
 * Dialogue action that raises the home design funnel event named MINIGAME_TUTORIAL_ENDED, then
 * waits one frame. GetDetails shows the same name, and no XML data is stored.
 */
using System.Collections;
using System.Xml.Linq;

public class FunnelAction : ActionInfo
{
    public override IEnumerator Logic()
    {
        HomeDesignFunnel.Instance.RaiseFunnelEvent(HomeDesignFunnelType.MINIGAME_TUTORIAL_ENDED.ToString());
        yield return null;
    }

    public override string GetDetails()
    {
        return HomeDesignFunnelType.MINIGAME_TUTORIAL_ENDED.ToString();
    }

    public override void Deserialize(XElement xml)
    {
    }

    public override void Serialize(XElement xml)
    {
    }
}
