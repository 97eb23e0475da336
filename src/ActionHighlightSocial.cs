/*
 * Tutorial-style action that waits for the gameplay state, asks it to highlight or unhighlight the
 * social button, and, when highlighting, blocks until that button is clicked; the flag round-trips
 * through an XML "social" attribute.
 */
using System;
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using TMPro;
using UnityEngine;

public class ActionHighlightSocial : ActionInfo
{
    public bool socialEnabled;

    private bool wasButtonClicked = false;

    public override IEnumerator Logic()
    {
        // Reset so a rerun of Logic waits for a fresh click.
        wasButtonClicked = false;
        States.Gameplay gameplay =  Manager.Get<StateMachineManager>().currentState as States.Gameplay;
        while (gameplay == null)
        {
           yield return new WaitForSeconds(.1f);
           gameplay =  Manager.Get<StateMachineManager>().currentState as States.Gameplay;
        }
        
        gameplay.HighlightSocialButton(socialEnabled, OnButtonClicked);

        // With socialEnabled false the coroutine ends right after the call, without waiting.
        while (socialEnabled && !wasButtonClicked)
        {
            yield return null;
        }
    }

    private void OnButtonClicked()
    {
        wasButtonClicked = true;
    }

    public override string GetDetails()
    {
        return $"Highlight social button";
    }

    public override void Deserialize(XElement xml)
    {
        XAttribute attribute = xml.Attribute("social");
        if (attribute != null)
        {
            this.socialEnabled =  bool.Parse(attribute.Value);
        }
        
    }

    public override void Serialize(XElement xml)
    {
        xml.Add(new XAttribute("social", this.socialEnabled));
    }
}
