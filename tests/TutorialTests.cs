using Common.Managers;
using Common.Utils;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial (TutorialManager) as a new player meets it from the start: the home screen, the first
/// room's zoom dialogue, the wall with no money, the first level; its step kept over a restart, its
/// end told to the server (skipping it and starting it again: CanvasRoomsTests, the room chooser's buttons).
/// </summary>
public class TutorialTests : StartedGame
{
	static TutorialEnum Step => Manager.Get<TutorialManager>().GetStep();

	[Fact]
	public void ANewPlayersTutorialGoesStepByStepKeepsItsStepOverARestartAndTellsTheServerItsEnd()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Assert.Equal(TutorialEnum.DialogZoom, Step);
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		Assert.True(Dialogue.isDialogActive, "the zoom dialogue did not start");
		Program.Click(scene, "button");
		Program.Click(scene, "okButton");
		Assert.Equal(TutorialEnum.ShowWall, Step);

		Restart();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen after the restart");
		Assert.Equal(TutorialEnum.ShowWall, Step);
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open again");
		Program.Click(scene, "button");
		Assert.Equal((TutorialEnum)3, Step);
		Assert.Contains("minigameBtn [button]", Screen());

		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "the level did not start");
		Program.Run(1f);
		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "the level was not won");
		Assert.True(Manager.Get<TutorialManager>().IsFinished());
		Assert.True(CommonScene.RunUntil(() => scene.server.GetPlayerData(PlayerId.GetDataId())?.tutorial == "true"), "the server was not told");
	}
}
