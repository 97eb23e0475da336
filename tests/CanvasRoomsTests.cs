using System.Linq;
using Common.Behaviours;
using Common.Managers;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// The canvas rooms from the start with GAME_ROOMS=loft: the room chooser (the home screen when the
/// rooms are canvas rooms) opens the room screen, where a category is bought through its story
/// dialogue's furniture choice or the item panel, a level is played, and the way back leads to the
/// chooser; the furniture is there after a restart. The chooser's tutorial buttons.
/// </summary>
public class CanvasRoomsTests : StartedGame
{
	public CanvasRoomsTests() : base("loft") { }

	static LevelRuntimeData Loft => Manager.Get<LevelManager>().GetPlayerLevel(0);

	void EnterTheRoom()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomChooser), "no room chooser");
		Program.Click(scene, "enterLevel");
		Assert.True(scene.stateMachine.currentState is RoomGameplay, "the room did not open");
	}

	[Fact]
	public void ACanvasRoomIsFurnishedThroughItsStoryAndItemPanelPlayedAndKeptAfterARestart()
	{
		DeveloperModeBehaviour.get.isDeveloper = true;
		EnterTheRoom();
		// The sofa: a first tap opens its buy button, a second buys it for the starting coins and
		// starts its story, whose furniture choice offers variants 1 and 2; the second card is variant 2.
		Program.Click(scene, "button");
		Program.Click(scene, "button");
		Assert.Contains("A new sofa! Which colour?", Screen());
		Program.Click(scene, "mainButton");
		Program.Click(scene, "card", 2);
		Program.Run(4f);
		Assert.Contains("Green, calm.", Screen());
		Assert.Equal(2, Loft.GetPlacedObject("Sofa"));
		Program.Click(scene, "mainButton");
		Assert.Equal(0, Manager.Get<CurrencyManager>().currency.Value);

		// The lamp, with the developer coins: no story, the item panel's second variant, OK.
		Program.Click(scene, "runDialogButton");
		Program.Click(scene, "button");
		Program.Click(scene, "button");
		Program.Click(scene, "item1");
		Program.Click(scene, "okButton");
		Assert.Equal(1, Loft.GetPlacedObject("Lamp"));
		Assert.DoesNotContain("itemPanel", Screen());
		// Tapping the placed sofa opens the panel again: a preview, then cancel puts the sofa back.
		Program.Click(scene, "Green");
		Program.Click(scene, "item0");
		Assert.Contains("Blue [button]", Screen());
		Program.Click(scene, "cancelButton");
		Assert.Contains("Green [button]", Screen());
		Assert.DoesNotContain("itemPanel", Screen());

		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "the level did not start");
		Program.Run(1f);
		Program.Click(scene, "winButton");
		Program.Click(scene, "continueButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomGameplay), "no way back from the level");
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("couldn't be started"));
		Program.Click(scene, "toLevelChangeBtn");
		Assert.True(scene.stateMachine.currentState is RoomChooser);

		Restart();
		EnterTheRoom();
		string screen = Screen();
		Assert.Contains("Green [button]", screen);
		Assert.Contains("Paper [button]", screen);
	}

	[Fact]
	public void ASkippedTutorialStaysSkippedAndRestoreStartsItAgain()
	{
		DeveloperModeBehaviour.get.isDeveloper = true;
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomChooser), "no room chooser");
		Assert.Equal(TutorialEnum.DialogZoom, Manager.Get<TutorialManager>().GetStep());
		Program.Run(0.1f);
		Program.Click(scene, "skipTutorial");
		Assert.True(Manager.Get<TutorialManager>().IsFinished());
		Assert.Contains("Who should help us move in?", Screen());

		Restart();
		DeveloperModeBehaviour.get.isDeveloper = true;
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomChooser), "no room chooser after the restart");
		Assert.True(Manager.Get<TutorialManager>().IsFinished());
		Program.Run(0.1f);
		Program.Click(scene, "restoreTut");
		Assert.False(PlayerPrefs.HasKey(TutorialManager.SAVE_KEY));

		Restart();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomChooser), "no room chooser after restoring");
		Assert.Equal(TutorialEnum.DialogZoom, Manager.Get<TutorialManager>().GetStep());
	}

	[Fact]
	public void TheItemPanelOverASlotWithNoOutlineAndAFlatAndASolidVariantKeepsTheSolidOnesPreview()
	{
		DeveloperModeBehaviour.get.isDeveloper = true;
		EnterTheRoom();
		// The lamp with no outline and a solid second variant, and two preview cameras to place it under.
		FurnitureListCanvas lamp = Object.FindObjectsOfType<FurnitureListCanvas>().First(f => f.name == "Lamp");
		lamp.outline = null;
		lamp.alreadySpawned[1] = new GameObject("Stone");
		ItemsRender.get.cameras = new[] { new GameObject("camera0").AddComponent<Camera>(), new GameObject("camera1").AddComponent<Camera>() };
		ItemsRender.get.placedItems = new GameObject[2];

		// The developer coins, then the lamp's buy button tapped twice opens its item panel.
		Program.Click(scene, "runDialogButton");
		Program.Click(scene, "button", 2);
		Program.Click(scene, "button");
		Program.Run(0.5f);
		Assert.Contains("furnitureName \"Lamp\"", Screen());
		Assert.True(ItemsRender.get.placedItems[1] != null, "the solid variant's preview is gone");
	}
}
