using System;
using System.Collections;
using System.Xml.Linq;
using UniRx;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Dialogue step that holds the dialogue until the booster assistant signals that a booster has
/// finished. It checks the flag every 0.1 seconds.
/// </summary>
public class ActionWaitForBoosterUseFinish : ActionInfo
{
	public bool boosterFinished;

	public override IEnumerator Logic()
	{
		// The booster name passed to the callback is ignored; any finish ends the wait.
		MonoBehaviourAssistant<BoosterAssistant>.main.onBoosterFinishEvent.Subscribe(delegate(string b)
		{
			boosterFinished = true;
		});
		while (!boosterFinished)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	public override string GetDetails()
	{
		return "wait for booster finish";
	}

	public override void Deserialize(XElement xml)
	{
	}

	public override void Serialize(XElement xml)
	{
	}
}
