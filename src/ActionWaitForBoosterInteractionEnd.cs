using System;
using System.Collections;
using System.Xml.Linq;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Dialogue step that holds the dialogue until the booster assistant reports a booster starting to
/// play. It polls a flag set by that subscription every 0.1 seconds.
/// </summary>
public class ActionWaitForBoosterInteractionEnd : ActionInfo
{
	public bool boosterInteracted;

	public override IEnumerator Logic()
	{
		// Subscribing when Logic starts means a start signalled before this step runs is not seen.
		MonoBehaviourAssistant<BoosterAssistant>.main.onBoosterStartPlaying.Subscribe(delegate(string b)
		{
			boosterInteracted = true;
		});
		while (!boosterInteracted)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	public override string GetDetails()
	{
		return "wait for booster interaction end";
	}

	public override void Deserialize(XElement xml)
	{
	}

	public override void Serialize(XElement xml)
	{
	}
}
