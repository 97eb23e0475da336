/*
 * Dialogue action that fades the dialogue's top and bottom gradient images in or out. Logic picks
 * Show or Hide from the stored type. The static helpers run one float animation that writes the
 * same alpha into whichever gradients are present. OnDialogueComplete also calls Hide, so the
 * gradients fade away when the dialogue ends.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Utils;

public class ActionGradient : ActionInfo
{
    public enum ActionType
    {
        Show,
        Hide
    }

    public ActionType type;

    public override IEnumerator Logic()
    {
        switch (type)
        {
            case ActionType.Show:
                Show(dialogue);
                break;
            // Any type other than Show hides, including a value cast from an unknown integer.
            default:
                Hide(dialogue);
                break;
        }

        yield return 0;
    }

    public override string GetDetails()
    {
        return type.ToString();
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

    public static void Show(Dialogue dialogue)
    {
        // The fade starts from the top gradient's current alpha (the bottom's when there is no top),
        // so an interrupted fade continues from where it stopped.
        FloatAnimator.CreateNewAnimation(
            value =>
            {
                if (dialogue.gradientTop != null)
                    dialogue.gradientTop.color = dialogue.gradientTop.color.WithAlpha(value);
                if (dialogue.gradientBottom != null)
                    dialogue.gradientBottom.color = dialogue.gradientBottom.color.WithAlpha(value);
            },
            dialogue.gradientTop != null ? dialogue.gradientTop.color.a : dialogue.gradientBottom.color.a,
            .5f,
            .5f, () => { },
            true,
            EaseType.InOutQuad
        );
    }

    public static void Hide(Dialogue dialogue)
    {
        // When dialogue tests false, nothing is animated and the gradients keep their alpha.
        if (dialogue) 
        {
            FloatAnimator.CreateNewAnimation(
                value =>
                {
                    if (dialogue.gradientTop != null)
                        dialogue.gradientTop.color = dialogue.gradientTop.color.WithAlpha(value);
                    if (dialogue.gradientBottom != null)
                        dialogue.gradientBottom.color = dialogue.gradientBottom.color.WithAlpha(value);
                },
                dialogue.gradientTop != null ? dialogue.gradientTop.color.a : dialogue.gradientBottom.color.a,
                0,
                .5f, () => { },
                true,
                EaseType.InOutQuad
            );
        }
    }

    public override void OnDialogueComplete()
    {
        Hide(dialogue);
    }

    public override void OnDialogueCreated() { }
}
