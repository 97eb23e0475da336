/*
 * Dialogue action that shows or hides an on-field helper over a list of slots. Logic reuses the
 * first live DialogueHelper or emits a new one. The slot list, looping mode and autohide flag come
 * from XML, with the slots joined by semicolons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Yurowm.GameCore;
using Object = UnityEngine.Object;

public class ActionHelper : ActionInfo
{
    public List<Int2> slots = new List<Int2>();
    public DialogueHelper.LoopingMode looping = 0;
    public bool autohide = true;

    public override IEnumerator Logic()
    {
        DialogueHelper handler = ILiveContent.GetAll<DialogueHelper>().FirstOrDefault();

        if (slots.Count > 0)
        {
            // A newly emitted helper is added to the dialogue's helpers and parented under the
            // scene folder. An existing helper is hidden first, and Logic waits for that before
            // showing the new slots.
            if (!handler)
            {
                handler = Content.Emit<DialogueHelper>();
                dialogue.helpers.Add(handler);
                handler.transform.SetParent(FieldAssistant.main.sceneFolder);
            }
            else
                yield return handler.StartCoroutine(handler.Hide());

            handler.loopingMode = looping;
            handler.autohide = autohide;
            handler.StartCoroutine(handler.Show(slots));
        }
        else if (handler)
            handler.StartCoroutine(handler.Hide());
    }


    public override void Deserialize(XElement xml)
    {
        var slotsAtt = xml.Attribute("slots");
        if (slotsAtt != null)
            slots = slotsAtt.Value.Split(';').Select(Int2.Parse).ToList();

        var loopingAtt = xml.Attribute("looping");
        if (loopingAtt != null)
            looping = (DialogueHelper.LoopingMode) int.Parse(loopingAtt.Value);

        var autoHideAtt = xml.Attribute("autohide");
        if (autoHideAtt != null)
            autohide = autoHideAtt.Value == "1";
    }

    public override void Serialize(XElement xml)
    {
        if (slots.Count > 0)
        {
            xml.Add(new XAttribute("slots", string.Join(";", slots.Select(x => x.ToString()).ToArray())));
        }

        xml.Add(new XAttribute("looping", (int) looping));
        xml.Add(new XAttribute("autohide", autohide ? 1 : 0));
    }
}
