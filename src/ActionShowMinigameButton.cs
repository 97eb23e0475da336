/*
 * Dialogue action that asks the current Gameplay state to show the tutorial minigame button and
 * stores no XML data.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;

public class ActionShowMinigameButton : ActionInfo
{
    public override IEnumerator Logic()
    {
        var gameplay = Manager.Get<StateMachineManager>().currentState as States.Gameplay;
        
        // When another state is current, it waits one frame and ends without showing the button.
        if (gameplay == null)
        {
            yield return null;
        }
        else
            gameplay.TutorialMinigameButton();
        yield return 0;
    }

    public override string GetDetails()
    {
        return "Show minigame button :|";
    }

    public override void Deserialize(XElement xml)
    {
        
    }

    public override void Serialize(XElement xml)
    {

    }
}
