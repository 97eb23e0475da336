/*
 * Dialogue step that waits for the Minigame state to become current and subscribes to its booster
 * click event. It then holds the dialogue until a click sets boosterClicked, checking every 0.1
 * seconds.
 */
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UniRx;
using UnityEngine;

public class ActionWaitForBoosterActivation : ActionInfo
{
	/// <summary>
	/// Not reset by Logic, so a second run on the same instance ends at its first check.
	/// </summary>
	public bool boosterClicked;

	public override IEnumerator Logic()
	{
		States.Minigame state = Manager.Get<StateMachineManager>().currentState as States.Minigame;
		while (state == null)
		{
			yield return null;
			state = Manager.Get<StateMachineManager>().currentState as States.Minigame;
		}
		state.boosterClickEvent.Subscribe(delegate
		{
			boosterClicked = true;
		});
		while (!boosterClicked)
		{
			yield return new WaitForSeconds(0.1f);
		}
	}

	public override string GetDetails()
	{
		return "wait for booster activation";
	}

	public override void Deserialize(XElement xml)
	{
	}

	public override void Serialize(XElement xml)
	{
	}
}
