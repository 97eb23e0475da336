/*
 * Drives the room game through its UI. Each test boots a GameScene with developer mode on and
 * waits for the home screen and the model. It then presses buttons by object name and asserts on
 * the state machine's current state, the canvas text from Screen, LevelManager's rooms,
 * PlayerPrefs and the server's copy of the player. The server comes from ServedGame and is kept
 * when one test restarts the game, so a restart reads back what was saved. The last tests build
 * bare GameObjects alongside the booted scene to check furniture slots, material copying, the
 * keepers and the camera cache.
 */
using System;
using System.IO;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Utils;
using GameServer;
using States;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The home screen and the rooms from the start (GameScene) against a server stand-in that outlives
/// a restart, as the program's commands make them: furnishing, finishing a room, the home screen's
/// and the room screen's buttons, the event room, the end of the levels.
/// </summary>
public class RoomsTests : ServedGame
{
	public RoomsTests()
	{
		// Every test starts at the home screen with the model loaded; tests that need a room then
		// call EnterFirstRoomAfterTheTutorial.
		Boot();
	}

	[Fact]
	public void AVariantIsPreviewedCancelledThenBoughtAndSavedAndTheNextCategoryIsRefusedForWantOfCoins()
	{
		EnterFirstRoomAfterTheTutorial();
		PlacablesList sofa = Furniture("Sofa");

		// Previewing variant 1 sets activeIndex to 1, and cancelling brings the sofa back to -1
		// with the item panel closed.
		Click("button");
		Click("item1");
		Assert.Equal(1, sofa.activeIndex);
		Click("cancelButton");
		Assert.Equal(-1, sofa.activeIndex);
		Assert.DoesNotContain("itemPanel", Screen());

		Click("button");
		// Buying the default variant 0 spends all of the player's coins, taking the counter to 0.
		Click("okButton");
		Assert.Equal(0, sofa.activeIndex);
		Assert.Equal(0, Manager.Get<CurrencyManager>().currency.Value);
		Assert.Contains("coinTextHolder \"0\"", Screen());
		Assert.Contains("\"Sofa\":0", PlayerPrefs.GetString(LevelManager.LEVELS_SAVE_KEY));
		// The null-conditional chain keeps the wait polling while the server has no record or no
		// levels yet.
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(PlayerId.GetDataId())?.levels?.Contains("\"Sofa\":0") == true), "the levels did not reach the server");

		// The table's variants change the table alone; it costs 600 too: the no-money message, and
		// the panel closes with nothing bought.
		Click("button");
		// The next category button now opens the table; previewing it moves the table alone.
		Click("item1");
		Assert.Equal(1, Furniture("Table").activeIndex);
		Assert.Equal(0, sofa.activeIndex);
		Click("okButton");
		Assert.Contains("\"Not enough coins!\"", Screen());
		Assert.False(Manager.Get<LevelManager>().GetPlayerLevel(0).WasCategoryBought("Table"));
		// The refused purchase leaves the table unbought and takes its preview back to -1.
		Assert.Equal(-1, Furniture("Table").activeIndex);
	}

	[Fact]
	public void EveryCategoryBoughtFinishesTheRoomUnlocksTheNextOneAndARestartKeepsIt()
	{
		EnterFirstRoomAfterTheTutorial();
		// Buys the sofa's default and then the table's variant 1, which completes both of the
		// room's categories.
		Click("runDialogButton");
		Click("button");
		Click("okButton");
		Click("button");
		Click("item1");
		Click("okButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "the finished room did not go back to the home screen");
		Program.Run(2f);
		// The home screen moves on to the second room, Kitchen, and its play button is enabled.
		Assert.Contains("levelTitle \"Kitchen\"", Screen());
		Assert.True(PlayButton().interactable);
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the second room did not open");
		Assert.Contains("categoryText \"Fridge\"", Screen());

		// Restarts the game against the same server: the old scene is disposed, the engine is
		// reset, and Boot runs again.
		scene.Dispose();
		EngineHost.Reset();
		Boot();
		LevelRuntimeData first = Manager.Get<LevelManager>().GetPlayerLevel(0);
		Assert.True(first.isFinished);
		// The second room stays unlocked after the restart.
		Click("nextLevel");
		Assert.True(PlayButton().interactable);
		Click("previousLevel");
		Click("enterLevel");
		// Both variants bought before the restart are placed again: the table at 1 and the sofa at
		// 0.
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Furniture("Table").activeIndex == 1), "the saved furniture is not placed");
		Assert.Equal(0, Furniture("Sofa").activeIndex);
	}

	[Fact]
	public void FurnitureBoughtAfterTheServersCopyReplacedTheRoomsIsStillSavedOnThisDevice()
	{
		EnterFirstRoomAfterTheTutorial();
		// The server's copy has only the table bought, at variant 1, with no sofa in it.
		server.PushPlayerData(PlayerId.GetDataId(), new PlayerRecord { levels = "{\"0\":{\"_unlocked\":true,\"boughtItems\":[\"Table\"],\"placedItems\":{\"Table\":1}}}" });
		// The coins' save gets the server's copy back (205), rooms included.
		Click("runDialogButton");
		Assert.True(CommonScene.RunUntil(() => Manager.Get<LevelManager>().GetPlayerLevel(0).WasCategoryBought("Table")), "the server's rooms were not applied");

		Click("button");
		Click("okButton");
		// The sofa bought after the server's rooms were applied must still appear in this device's
		// save.
		Assert.Contains("\"Sofa\":0", PlayerPrefs.GetString(LevelManager.LEVELS_SAVE_KEY));
	}

	[Fact]
	public void TheHomeScreensUnlockResetDeleteAndRestoreButtonsChangeTheSavedGame()
	{
		// Unlocking everything makes the third room, Bedroom, playable two steps to the right.
		Click("unlock");
		Click("nextLevel");
		Click("nextLevel");
		Assert.Contains("levelTitle \"Bedroom\"", Screen());
		Assert.True(PlayButton().interactable);

		// After the reset, the second room's play button is disabled and room 2 is locked again.
		Click("reset");
		Click("previousLevel");
		Assert.False(PlayButton().interactable);
		Assert.False(Manager.Get<LevelManager>().GetPlayerLevel(2).unlocked);

		Click("deleteAllPrefs");
		Assert.False(PlayerPrefs.HasKey(LevelManager.LEVELS_SAVE_KEY));
		Click("unlock");
		Click("restoreTut");
		// The wait passes once the save key is gone after restoreTut, and the server is expected
		// to have had a ClearPlayer request.
		Assert.True(CommonScene.RunUntil(() => !PlayerPrefs.HasKey(LevelManager.LEVELS_SAVE_KEY)), "the saved game was not wiped");
		Assert.Contains(server.Requests, r => r.Contains("ClearPlayer"));
	}

	[Fact]
	public void TheRoomScreensBackButtonLeavesItAndClearDataEmptiesTheCoinCounter()
	{
		EnterFirstRoomAfterTheTutorial();
		Click("clearDataBtn");
		Assert.Contains("coinTextHolder \"0\"", Screen());

		Click("toLevelChangeBtn");
		Assert.IsType<LevelChooser>(scene.stateMachine.currentState);
		Assert.Contains("levelTitle \"Living Room\"", Screen());
	}

	[Fact]
	public void TheEventRoomsPlayShowsTheLevelItNeedsThenOpensTheEventLobby()
	{
		// Three steps to the right reach the event room. Entering it before the player has reached
		// the required level shows a popup, which mainButton closes.
		for (int i = 0; i < 3; i++)
		{
			Click("nextLevel");
		}
		Click("enterLevel");
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
		Click("mainButton");

		// A player at the event's required level.
		Manager.Get<MinigameManager>().currentData.currentLevel = Manager.Get<EventManager>().requiredLevel;
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is EventLobbyState), "the event lobby did not open");
	}

	[Fact]
	public void TheEventRoomOnceItsRewardIsWonIsFurnishedAndFinishingItKeepsTheHomeScreenOnIt()
	{
		// The event's reward won (the server's copy, back on the coins' save, holds it).
		EnterFirstRoomAfterTheTutorial();
		// The server's copy marks the Christmas event's reward as consumed, with days 0 to 2
		// finished; runDialogButton brings that copy back.
		server.PushPlayerData(PlayerId.GetDataId(), new PlayerRecord { events = "[{\"eventName\":\"Christmas\",\"days\":3,\"unlocked\":true,\"rewardConsumed\":true,\"daysUnlocked\":[0],\"daysFinished\":[0,1,2]}]" });
		Click("runDialogButton");
		Click("toLevelChangeBtn");
		for (int i = 0; i < 3; i++)
		{
			Click("nextLevel");
		}
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Screen().Contains("categoryText \"Tree\"")), "the event room did not open");
		// Two purchases furnish the event room's two categories.
		Click("runDialogButton");
		Click("button");
		Click("okButton");
		Click("button");
		Click("okButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "the finished room did not go back to the home screen");
		Program.Run(2f);
		// After the event room is finished, the home screen stays on Christmas rather than moving
		// to another room.
		Assert.Contains("levelTitle \"Christmas\"", Screen());
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}

	[Fact]
	public void WithNoLevelLeftTheMinigameButtonShowsTheEndScreenWhoseContinueReturnsAndTheEventStillNeedsItsLevel()
	{
		EnterFirstRoomAfterTheTutorial();
		// The last of the shipped levels, the model's last, won.
		Manager.Get<MinigameManager>().currentData.currentLevel = MinigameManager.MaxLevelNumber;
		Click("minigameBtn");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current != null), "the last level did not start");
		Program.Run(1f);
		// The developer win button ends the level at once.
		Click("winButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no win screen");
		Click("continueButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "not back in the room");
		Click("minigameBtn");
		// With no level left, the minigame button opens EndGame instead of starting a level.
		Assert.IsType<EndGame>(scene.stateMachine.currentState);
		Assert.Contains("You have played every level", Screen());

		Click("continueButton");
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);
		Click("toLevelChangeBtn");
		for (int i = 0; i < 3; i++)
		{
			Click("nextLevel");
		}
		Click("enterLevel");
		// The end screen does not lift the event's level requirement, so the event room still
		// shows its popup.
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
	}

	[Fact]
	public void TheBuyButtonLeftOverByARoomOfTwoCategoriesIsGoneWhenTheOthersAreHidden()
	{
		EnterFirstRoomAfterTheTutorial();
		// Three buttons are made and the third, with no category, destroyed; hiding all but the sofa's passes over it.
		BuyButtons buttons = UnityEngine.Object.FindObjectOfType<BuyButtons>();
		BuyItemButton sofa = buttons.FindItemButtonForList(Furniture("Sofa"));
		// Only the sofa's button may stay visible after this call, and the table's is hidden.
		buttons.HideButtons(sofa);
		Assert.True(sofa.gameObject.activeSelf);
		Assert.False(buttons.FindItemButtonForList(Furniture("Table")).gameObject.activeSelf);
	}

	[Fact]
	public void ASlotWithOnlyAPrePlacedObjectAndNoOutlineStartsEmptyAndItsUndoSnapshotPutsTheObjectBack()
	{
		FurnitureList rug = new GameObject("Rug").AddComponent<FurnitureList>();
		GameObject placed = new GameObject("placedRug");
		rug.alreadySpawned.Add(placed);
		// Init hides the pre-placed object while no variant is chosen.
		rug.Init();
		Assert.False(placed.activeSelf);

		rug.SetItem(0, false);
		Memento snapshot = rug.CreateMemento();
		rug.Clear();
		// The snapshot was taken after SetItem(0), so restoring it after Clear shows the object
		// again at index 0.
		snapshot.Restore();
		Assert.True(placed.activeSelf);
		Assert.Equal(0, rug.activeIndex);
	}

	[Fact]
	public void AMaterialCopiedTwiceOntoTwoTargetsGivesEachItsOwnBackWhenTurnedOff()
	{
		FurnitureList rug = Slot("Rug", "wool"), sofa = Slot("Sofa", "velvet"), chair = Slot("Chair", "oak");
		ChangeTargetsMaterial change = rug.gameObject.AddComponent<ChangeTargetsMaterial>();
		change.targets = new[] { sofa, chair };
		// The rug's material is copied onto the sofa and the chair twice. The first copy's
		// originals must survive the second one, so that turning the component off can give each
		// target its own material back.
		change.Apply(true);
		change.Apply(false);
		Assert.Equal("wool", sofa.GetComponentInChildren<MeshRenderer>().material.name);

		change.enabled = false;
		Assert.Equal("velvet", sofa.GetComponentInChildren<MeshRenderer>().material.name);
		Assert.Equal("oak", chair.GetComponentInChildren<MeshRenderer>().material.name);
	}

	[Fact]
	public void TheKeepersHoldTheAxesAndTheWorldScaleTheyKeep()
	{
		// An offset on an axis not followed leaves the kept object's own coordinate alone.
		PositionKeeper keeper = new GameObject("anchor").AddComponent<PositionKeeper>();
		keeper.transform.position = new Vector3(5, 5, 5);
		keeper.keptObject = new GameObject("label");
		keeper.allowX = false;
		// The kept object starts at the origin. With the anchor at (5,5,5) and an offset of
		// (1,1,0), y becomes 5+1 = 6, z becomes 5+0 = 5, and x is not followed, so it stays 0: the
		// result is (0,6,5).
		keeper.positionOffset = new Vector3(1, 1, 0);

		// A vase twice the size of its shelf stays that size in the world when the shelf grows.
		GameObject shelf = new GameObject("shelf");
		GameObject vase = new GameObject("vase");
		vase.transform.SetParent(shelf.transform);
		vase.transform.localScale = new Vector3(2, 2, 2);
		vase.AddComponent<ScaleKeeper>();
		Program.Run(0.5f);
		// When the shelf grows from scale 1 to 4, the vase's world scale can stay 2 only if its
		// local scale drops to 0.5, since 4 × 0.5 = 2.
		shelf.transform.localScale = new Vector3(4, 4, 4);
		Program.Run(0.5f);

		Assert.True(keeper.keptObject.transform.position == new Vector3(0, 6, 5), keeper.keptObject.transform.position.ToString());
		Assert.True(vase.transform.lossyScale == new Vector3(2, 2, 2), vase.transform.lossyScale.ToString());
	}

	[Fact]
	public void ARoomCameraMadeAfterTheOldOneWasDestroyedIsTheOneFound()
	{
		UnityEngine.Object.Destroy(CameraCache.GetTaggedCamera("RoomCamera").gameObject);
		// Unity destroys the object at the end of the frame, so a short run comes before the new
		// camera is made. The cache must then return the new camera, not the destroyed one.
		Program.Run(0.1f);
		Camera made = new GameObject("RoomCamera") { tag = "RoomCamera" }.AddComponent<Camera>();
		Assert.Same(made, CameraCache.GetTaggedCamera("RoomCamera"));
	}

	/// <summary>The start, until the home screen shows and the model has arrived.</summary>
	void Boot()
	{
		scene = new GameScene();
		// The developer buttons these tests press come with developer mode, as in a developer build.
		DeveloperModeBehaviour.get.isDeveloper = true;
		// Waits for both the home screen and the model, since the tests read values that come from
		// the model.
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser && Manager.Get<ModelManager>().modelDownloaded), "no home screen");
		Program.Run(0.1f);
	}

	/// <summary>A returning player whose tutorial is over (as the server's data restores it) enters the first room.</summary>
	void EnterFirstRoomAfterTheTutorial()
	{
		Manager.Get<TutorialManager>().Skip();
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Screen().Contains("categoryText")), "the room did not open");
	}

	void Click(string name)
	{
		Program.Click(scene, name);
	}

	string Screen()
	{
		// The text is matched by pairs of an object name and its quoted text, such as
		// coinTextHolder "0".
		return Program.Screen(scene.canvas.transform);
	}

	Button PlayButton()
	{
		// First throws if no button named enterLevel is on the canvas.
		return scene.canvas.GetComponentsInChildren<Button>().First(b => b.gameObject.name == "enterLevel");
	}

	/// <summary>A furniture slot whose mesh has the named material.</summary>
	static FurnitureList Slot(string name, string material)
	{
		FurnitureList slot = new GameObject(name).AddComponent<FurnitureList>();
		GameObject mesh = new GameObject(name + "Mesh");
		mesh.transform.SetParent(slot.transform);
		// The material name is all the material test compares.
		mesh.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = material };
		return slot;
	}

	PlacablesList Furniture(string name)
	{
		// Looks only in the active room; First throws if that room has no slot with the given
		// name.
		return Manager.Get<LevelManager>().levelThings.GetActiveLevel().furnitureList.First(f => f.name == name);
	}
}
