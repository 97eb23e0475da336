/*
 * Dialogue action that enables touch and waits for the player to make one move. Unless skip is
 * set, it also waits for the board to settle, then disables touch again.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

public class ActionWaitNextMove : ActionInfo
{
    public bool skipMatching = false;

    public bool enableBomb = true;

    public override IEnumerator Logic()
    {
        SessionInfo.current.rule.enableTouch = enableBomb;
        
        int moves = SessionInfo.current.GetMovesCount();

        // Polls every frame until the session's move count differs from the value saved at the
        // start.
        while (moves == SessionInfo.current.GetMovesCount())
            yield return 0;

        if (!skipMatching)
        {
            // Waiting for Gravity first stops a Wait mode seen before the cascade starts from
            // ending the step early.
            while (SessionInfo.current.rule.GetMode() != PlayingMode.Gravity)
                yield return 0;
            while (SessionInfo.current.rule.GetMode() != PlayingMode.Wait)
                yield return 0;
        }

        SessionInfo.current.rule.enableTouch = false;
        yield return new WaitForSeconds(0.1f);
    }

    public override void Deserialize(XElement xml)
    {
        var skipAtt = xml.Attribute("skip");
        if (skipAtt != null)
            skipMatching = skipAtt.Value == "1";
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("skip", skipMatching ? 1 : 0));
    }
}
