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
		Boot();
	}

	[Fact]
	public void AVariantIsPreviewedCancelledThenBoughtAndSavedAndTheNextCategoryIsRefusedForWantOfCoins()
	{
		EnterFirstRoomAfterTheTutorial();
		PlacablesList sofa = Furniture("Sofa");

		Click("button");
		Click("item1");
		Assert.Equal(1, sofa.activeIndex);
		Click("cancelButton");
		Assert.Equal(-1, sofa.activeIndex);
		Assert.DoesNotContain("itemPanel", Screen());

		Click("button");
		Click("okButton");
		Assert.Equal(0, sofa.activeIndex);
		Assert.Equal(0, Manager.Get<CurrencyManager>().currency.Value);
		Assert.Contains("coinTextHolder \"0\"", Screen());
		Assert.Contains("\"Sofa\":0", PlayerPrefs.GetString(LevelManager.LEVELS_SAVE_KEY));
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(PlayerId.GetDataId())?.levels?.Contains("\"Sofa\":0") == true), "the levels did not reach the server");

		// The table's variants change the table alone; it costs 600 too: the no-money message, and
		// the panel closes with nothing bought.
		Click("button");
		Click("item1");
		Assert.Equal(1, Furniture("Table").activeIndex);
		Assert.Equal(0, sofa.activeIndex);
		Click("okButton");
		Assert.Contains("\"Not enough coins!\"", Screen());
		Assert.False(Manager.Get<LevelManager>().GetPlayerLevel(0).WasCategoryBought("Table"));
		Assert.Equal(-1, Furniture("Table").activeIndex);
	}

	[Fact]
	public void EveryCategoryBoughtFinishesTheRoomUnlocksTheNextOneAndARestartKeepsIt()
	{
		EnterFirstRoomAfterTheTutorial();
		Click("runDialogButton");
		Click("button");
		Click("okButton");
		Click("button");
		Click("item1");
		Click("okButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "the finished room did not go back to the home screen");
		Program.Run(2f);
		Assert.Contains("levelTitle \"Kitchen\"", Screen());
		Assert.True(PlayButton().interactable);
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the second room did not open");
		Assert.Contains("categoryText \"Fridge\"", Screen());

		scene.Dispose();
		EngineHost.Reset();
		Boot();
		LevelRuntimeData first = Manager.Get<LevelManager>().GetPlayerLevel(0);
		Assert.True(first.isFinished);
		Click("nextLevel");
		Assert.True(PlayButton().interactable);
		Click("previousLevel");
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Furniture("Table").activeIndex == 1), "the saved furniture is not placed");
		Assert.Equal(0, Furniture("Sofa").activeIndex);
	}

	[Fact]
	public void FurnitureBoughtAfterTheServersCopyReplacedTheRoomsIsStillSavedOnThisDevice()
	{
		EnterFirstRoomAfterTheTutorial();
		server.PushPlayerData(PlayerId.GetDataId(), new PlayerRecord { levels = "{\"0\":{\"_unlocked\":true,\"boughtItems\":[\"Table\"],\"placedItems\":{\"Table\":1}}}" });
		// The coins' save gets the server's copy back (205), rooms included.
		Click("runDialogButton");
		Assert.True(CommonScene.RunUntil(() => Manager.Get<LevelManager>().GetPlayerLevel(0).WasCategoryBought("Table")), "the server's rooms were not applied");

		Click("button");
		Click("okButton");
		Assert.Contains("\"Sofa\":0", PlayerPrefs.GetString(LevelManager.LEVELS_SAVE_KEY));
	}

	[Fact]
	public void TheHomeScreensUnlockResetDeleteAndRestoreButtonsChangeTheSavedGame()
	{
		Click("unlock");
		Click("nextLevel");
		Click("nextLevel");
		Assert.Contains("levelTitle \"Bedroom\"", Screen());
		Assert.True(PlayButton().interactable);

		Click("reset");
		Click("previousLevel");
		Assert.False(PlayButton().interactable);
		Assert.False(Manager.Get<LevelManager>().GetPlayerLevel(2).unlocked);

		Click("deleteAllPrefs");
		Assert.False(PlayerPrefs.HasKey(LevelManager.LEVELS_SAVE_KEY));
		Click("unlock");
		Click("restoreTut");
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
		server.PushPlayerData(PlayerId.GetDataId(), new PlayerRecord { events = "[{\"eventName\":\"Christmas\",\"days\":3,\"unlocked\":true,\"rewardConsumed\":true,\"daysUnlocked\":[0],\"daysFinished\":[0,1,2]}]" });
		Click("runDialogButton");
		Click("toLevelChangeBtn");
		for (int i = 0; i < 3; i++)
		{
			Click("nextLevel");
		}
		Click("enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Screen().Contains("categoryText \"Tree\"")), "the event room did not open");
		Click("runDialogButton");
		Click("button");
		Click("okButton");
		Click("button");
		Click("okButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "the finished room did not go back to the home screen");
		Program.Run(2f);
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
		Click("winButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no win screen");
		Click("continueButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "not back in the room");
		Click("minigameBtn");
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
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
	}

	/// <summary>The start, until the home screen shows and the model has arrived.</summary>
	void Boot()
	{
		scene = new GameScene();
		// The developer buttons these tests press come with developer mode, as in a developer build.
		DeveloperModeBehaviour.get.isDeveloper = true;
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
		return Program.Screen(scene.canvas.transform);
	}

	Button PlayButton()
	{
		return scene.canvas.GetComponentsInChildren<Button>().First(b => b.gameObject.name == "enterLevel");
	}

	PlacablesList Furniture(string name)
	{
		return Manager.Get<LevelManager>().levelThings.GetActiveLevel().furnitureList.First(f => f.name == name);
	}
}
