using System;
using System.Linq;
using Common.Managers;
using States;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The home screen and the rooms from the start (GameScene, its own server stand-in), as the
/// program's commands make them: browsing, the event room's play button.
/// </summary>
public class RoomsTests : StartedGame
{
	[Fact]
	public void TheEventRoomsPlayShowsTheLevelItNeedsThenOpensTheEventLobby()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		for (int i = 0; i < 3; i++)
		{
			Program.Click(scene, "nextLevel");
		}
		Program.Click(scene, "enterLevel");
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
		Program.Click(scene, "mainButton");

		// A player past the event's required level (as after the first level won).
		Manager.Get<MinigameManager>().currentData.currentLevel = 2;
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is EventLobbyState), "the event lobby did not open");
	}
}
