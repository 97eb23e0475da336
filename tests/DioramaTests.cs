using Common.Managers;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// The diorama reward screen (GetDioramaState), as the event lobby pushes it at the event's end:
/// shown with its claim button; a tap closes it and hands back once.
/// </summary>
public class DioramaTests : StartedGame
{
	[Fact]
	public void TheDioramaIsShownAndClaimedOnce()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		int claimed = 0;
		Manager.Get<StateMachineManager>().PushState<GetDioramaState>(new GetDioramaState.GetDioramaStartParameter
		{
			sprite = Resources.Load<Sprite>("Sprites/Christmas"),
			onReturn = () => claimed++
		});
		Assert.Contains("\"CLAIM\"", Program.Screen(scene.canvas.transform));

		Program.Click(scene, "tapButton");
		Program.Click(scene, "tapButton");
		Assert.Equal(1, claimed);
		Assert.True(scene.stateMachine.currentState is LevelChooser);
	}
}
