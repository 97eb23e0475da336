/*
 * Dialogue step that turns the event chest highlight in the event lobby on or off. OnDialogueStart
 * captures the lobby state before any step's Logic runs, so Logic uses the state that was current
 * when the dialogue began. The action type is stored as its enum integer in the "eventType"
 * attribute.
 */
using System;
using System.Collections;
using System.Xml.Linq;
using Common.Managers;
using UniRx;
using UnityEngine;

public class ActionHighlightEventChest : ActionInfo
{
	public enum EventActionType
	{
		Show,
		Hide
	}

	public EventActionType actionType;

	/// <summary>
	/// Stays null when the current state at dialogue start is not an EventLobbyState.
	/// </summary>
	private States.EventLobbyState eventLobbyState;

	public override void OnDialogueStart()
	{
		eventLobbyState = (Manager.Get<StateMachineManager>().currentState as States.EventLobbyState);
	}

	public override void Deserialize(XElement xml)
	{
		XAttribute attribute = xml.Attribute("eventType");
		if (attribute != null)
		{
			// 0 reads as Show and 1 as Hide, matching the integer Serialize writes.
			actionType = (EventActionType)int.Parse(attribute.Value);
		}
	}

	public override IEnumerator Logic()
	{
		switch (actionType)
		{
		case EventActionType.Show:
			eventLobbyState.HighlightEventChest(highlighted: true);
			break;
		case EventActionType.Hide:
			eventLobbyState.HighlightEventChest(highlighted: false);
			break;
		}
		yield return null;
	}

	public override void Serialize(XElement xml)
	{
		xml.Add(new XAttribute("eventType", (int)actionType));
	}

	private void Highlight(bool enabled)
	{
		eventLobbyState.HighlightDayRepresentation(enabled);
	}
}
