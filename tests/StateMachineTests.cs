using System.Collections.Generic;
using Common.Managers;
using States;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// The state stack as the game's own states join it: each state's UI sits under the canvas, hidden
/// while the state is frozen and destroyed when it finishes.
/// </summary>
public class StateMachineTests
{
	static StateMachineManager Scene()
	{
		CommonScene.Reset();
		CommonScene.Managers(CommonScene.Offline, typeof(StateMachineManager), typeof(TranslationsManager), typeof(FacebookManager));
		// States report to UtilScript; switched off so that its Start doesn't boot the game.
		new GameObject("UtilScript").AddComponent<UtilScript>().enabled = false;
		var states = new GameObject("States");
		states.AddComponent<Empty>().uiPrefabResource = "UI/Empty";
		states.AddComponent<FeedbackState>().uiPrefabResource = "UI/Feedback";
		states.AddComponent<UpdateState>().uiPrefabResource = "UI/Update";
		states.AddComponent<RoomChooser>().uiPrefabResource = "UI/RoomChooser";
		return Manager.Get<StateMachineManager>();
	}

	/// <summary>The UI of the state started last.</summary>
	static GameObject LastUi()
	{
		Transform canvas = Manager.Get<CanvasManager>().canvas.transform;
		return canvas.GetChild(canvas.childCount - 1).gameObject;
	}

	[Fact]
	public void PushFreezesTheTopAndPopFinishesItAndUnfreezesTheOneBelow()
	{
		var machine = Scene();
		Assert.False(machine.IsCurrentStateA<Empty>());
		machine.PopState(); // an empty stack stays empty
		Assert.Null(machine.currentState);

		machine.SetState<Empty>();
		GameObject emptyUi = LastUi();
		machine.PushState<FeedbackState>(null);
		GameObject feedbackUi = LastUi();
		Assert.True(machine.IsCurrentStateA<FeedbackState>());
		Assert.False(emptyUi.activeSelf);
		Assert.True(feedbackUi.activeSelf);

		// The support form's cancel button pops it.
		feedbackUi.GetComponent<FeedbackStateConnector>().buttonCancel.onClick.Invoke();
		EngineHost.Frame(1f / 30f);
		Assert.True(machine.IsCurrentStateA<Empty>());
		Assert.True(feedbackUi == null);
		Assert.True(emptyUi.activeSelf);
	}

	[Fact]
	public void SetStateReplacesOnlyTheTop()
	{
		var machine = Scene();
		machine.SetState<Empty>();
		GameObject emptyUi = LastUi();
		machine.PushState<FeedbackState>(null);
		GameObject feedbackUi = LastUi();

		machine.SetState<UpdateState>();
		EngineHost.Frame(1f / 30f);
		Assert.True(machine.IsCurrentStateA<UpdateState>());
		Assert.True(feedbackUi == null);
		Assert.False(emptyUi.activeSelf);

		machine.PopState();
		Assert.True(machine.IsCurrentStateA<Empty>());
		Assert.True(emptyUi.activeSelf);
	}

	[Fact]
	public void APushFromInsideStartStateTakesEffectAfterThatStartState()
	{
		var machine = Scene();
		var entered = new List<string>();
		UtilScript.get.onStateChange.Subscribe(entered.Add);
		SharedState.readyToUpdate = true; // the server has told of a newer version

		// RoomChooser may force the update: its start pushes UpdateState.
		machine.SetState<RoomChooser>();
		GameObject roomUi = Manager.Get<CanvasManager>().canvas.transform.GetChild(0).gameObject;

		Assert.Equal(new[] { "RoomChooser", "UpdateState" }, entered);
		Assert.True(machine.IsCurrentStateA<UpdateState>());
		Assert.False(roomUi.activeSelf);
	}
}
