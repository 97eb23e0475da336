/*
 * Dialogue step that waits until the state machine's current state is the Minigame state, then
 * asks it to highlight the booster named in the "boosterName" attribute.
 */
using System;
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UniRx;
using UnityEngine;

public class ActionHighlightBooster : ActionInfo
{
	public string boosterName;

	public override IEnumerator Logic()
	{
		States.Minigame state = Manager.Get<StateMachineManager>().currentState as States.Minigame;
		// Checks again once per frame; while no Minigame state is current, the step does not
		// finish.
		while (state == null)
		{
			state = Manager.Get<StateMachineManager>().currentState as States.Minigame;
			yield return null;
		}
		state.HighlightBooster(boosterName);
	}

	public override string GetDetails()
	{
		return string.Format("Highlight booster {0}", boosterName);
	}

	public override void Deserialize(XElement xml)
	{
		XAttribute attribute = xml.Attribute("boosterName");
		if (attribute != null)
		{
			boosterName = attribute.Value;
		}
	}

	public override void Serialize(XElement xml)
	{
		xml.Add(new XAttribute("boosterName", boosterName));
	}
}
