using System;
using Yurowm.GameCore;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// A new player's way from the start (GameScene, its own server stand-in) to a match-3 level, as the
/// program's commands make it: enter the room, the first-run tutorial up to its minigame button, the
/// booster popup's play button, then a swipe on the board.
/// </summary>
public class PlayFromStartTests : StartedGame
{
	[Fact]
	public void ANewPlayerEntersTheRoomStartsTheFirstLevelAndWinsItWithAMatchingSwap()
	{
		CommonScene.ThroughTheTutorialIntoTheRoom(scene);
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "the level did not start");
		Program.Run(1f); // the board's camera flies in
		SessionInfo session = SessionInfo.current;
		Assert.Equal(10, session.GetMovesCount());

		// Level 1: the red at (3,3) swapped left makes a row of three reds, the level's goal.
		Program.Swap(2, 3, "right");

		Assert.Equal(9, session.GetMovesCount());
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "the level was not won");
		// Each screen on the way started whole (a state that throws in StartState still shows its buttons).
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}
}
