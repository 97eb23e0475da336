using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// One step of a match-3 dialogue or tutorial (Resources/Dialogues/&lt;name&gt;). In the file each
/// step is an element named after its class, e.g. &lt;ActionDelay&gt;1.5&lt;/ActionDelay&gt; or
/// &lt;ActionHelper slots="2:3;4:3"/&gt;, and the class reads its own attributes and text in
/// Deserialize. Dialogue runs the steps' Logic one after another and tells every step of each
/// dialogue event.
/// </summary>
public abstract class ActionInfo
{
    private static Dictionary<string, Type> actionTypes;

    /// <summary>
    /// The dialogue that runs this step; set when the dialogue is created and when it starts.
    /// </summary>
    public Dialogue dialogue;

    public virtual void OnDialogueCreated()
    {
    }

    public virtual void OnDialogueStart()
    {
    }

    /// <summary>
    /// Called on every step of the dialogue when any step (this one included) starts.
    /// </summary>
    public virtual void OnActionStart(ActionInfo action)
    {
    }

    /// <summary>
    /// Called on every step of the dialogue when any step (this one included) completes.
    /// </summary>
    public virtual void OnActionComplete(ActionInfo action)
    {
    }

    public virtual void OnDialogueComplete()
    {
    }

    public abstract IEnumerator Logic();

    public abstract void Serialize(XElement xml);

    public abstract void Deserialize(XElement xml);

    /// <summary>
    /// A short description of the step's settings, for lists of steps.
    /// </summary>
    public virtual string GetDetails()
    {
        return "";
    }

    /// <summary>
    /// The step the element describes: a new instance of the ActionInfo class named like the
    /// element, filled by its Deserialize. Null when no step class has that name.
    /// </summary>
    public static ActionInfo Parse(XElement xml)
    {
        if (actionTypes == null)
        {
            actionTypes = typeof(ActionInfo).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(ActionInfo)) && !type.IsAbstract)
                .ToDictionary(type => type.Name);
        }

        Type actionType;
        if (!actionTypes.TryGetValue(xml.Name.LocalName, out actionType))
        {
            return null;
        }

        ActionInfo action = (ActionInfo)Activator.CreateInstance(actionType);
        action.Deserialize(xml);
        return action;
    }
}
