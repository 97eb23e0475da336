using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Behaviours;
using Common.Managers;
using Common.Utils;
using States;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Yurowm.GameCore;

/// <summary>
/// Boosters as the player meets them from the start (GameScene): the level screen's booster
/// buttons, the booster shops, the passive boosters picked before a level, and the developers'
/// AI self-play from the room screen.
/// </summary>
public class BoostersFromStartTests : StartedGame
{
	BoosterManager boosters => Manager.Get<BoosterManager>();

	/// <summary>The room screen with the first-run tutorial done up to its minigame button, then the player at that level.</summary>
	void ToTheRoom(int level)
	{
		CommonScene.ThroughTheTutorialIntoTheRoom(scene);
		Manager.Get<MinigameManager>().currentData.currentLevel = level;
	}

	/// <summary>The pre-level popup's play button, then the level until the board waits for the player.</summary>
	void Play()
	{
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "the level did not start");
		Program.Run(3f);
	}

	static bool Shown<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().Any();
	}

	static BoosterCounterButton Button(string booster)
	{
		return Object.FindObjectsOfType<BoosterCounterButton>().Single(b => b.boosterName == booster);
	}

	[Fact]
	public void ACrossFromItsButtonStrikesTheTappedRowAndColumnAndTheCounterGoesDownAndIsSaved()
	{
		ToTheRoom(2);
		Program.Click(scene, "minigameBtn");
		Play();
		// Level 2's buttons: Glove, Firework, Cross, ObjectSwap; (4,0)'s row and column miss the flower at (1,4).
		var struck = Slot.all.Values.Where(s => s.position.x == 4 || s.position.y == 0).Select(s => s.chip).ToList();

		Program.Click(scene, "boosterButton(Clone)", 3);
		Assert.True(boosters.IsBoosterActive("CrossBooster"));
		Program.Tap(4, 0);
		Program.Run(2f);

		Assert.All(struck, chip => Assert.True(chip == null, "a chip of the row or column was not struck"));
		Assert.Equal(15, SessionInfo.current.GetMovesCount());
		Assert.Equal("2", Button("CrossBooster").text.text);
		Assert.Contains("\"CrossBooster\":2", PlayerPrefs.GetString("player.boosters"));
		Assert.True(CommonScene.RunUntil(() => (scene.server.GetPlayerData(PlayerId.GetId())?.boosters ?? "").Contains("\"CrossBooster\":2")), "not saved to the server");
	}

	[Fact]
	public void AnEmptyBoosterOpensTheShopWhosePackDiamondsBuyAndWithTooFewTheNoDiamondsPopupWhoseShopLeadsBackToTheLevel()
	{
		ToTheRoom(2);
		Program.Click(scene, "minigameBtn");
		Play();
		boosters.AddBooster("GloveBooster", -boosters.GetBoosterCount("GloveBooster"));
		var currency = Manager.Get<CurrencyManager>();
		Assert.Equal(5, currency.hardCurrency.Value);

		Program.Click(scene, "boosterButton(Clone)", 1);
		Assert.True(Shown<BoosterShop>());
		// The server's packs of the glove: three for ninety diamonds, one for five.
		Program.Click(scene, "buyPack", 2);

		Assert.Equal(0, currency.hardCurrency.Value);
		Assert.Equal(1, boosters.GetBoosterCount("GloveBooster"));
		Assert.Contains("\"GloveBooster\":1", PlayerPrefs.GetString("player.boosters"));
		Assert.False(Shown<BoosterShop>());
		Assert.Equal("1", Button("GloveBooster").text.text);

		boosters.AddBooster("GloveBooster", -1);
		Program.Click(scene, "boosterButton(Clone)", 1);
		Program.Click(scene, "buyPack", 2);
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
		Assert.Equal(0, boosters.GetBoosterCount("GloveBooster"));
		Assert.True(Shown<BoosterShop>());

		// Its shop, closed, leads back to the level as it was.
		int moves = SessionInfo.current.GetMovesCount();
		Program.Click(scene, "mainButton");
		Assert.IsType<BookmarkShop>(scene.stateMachine.currentState);
		Program.Click(scene, "closeButton", 2);
		Program.Run(1f);
		Assert.IsType<Minigame>(scene.stateMachine.currentState);
		Assert.Equal(moves, SessionInfo.current.GetMovesCount());
	}

	[Fact]
	public void ThePassiveShopsBuyButtonBuysTheOfferItShowsOnce()
	{
		ToTheRoom(3);
		boosters.AddBooster("StartBombsBooster", -boosters.GetBoosterCount("StartBombsBooster"));
		// A second offer for the passive booster (the server's is three for sixty).
		Manager.Get<ModelManager>().iap.boosterToPackage["StartBombsBooster"].Add(new IAPModel.BoosterPackage("StartBombsBooster", 2, 1, true));
		Manager.Get<CurrencyManager>().AddHardCurrency(100);
		Program.Click(scene, "minigameBtn");

		Program.Click(scene, "prefab(Clone)", 1);
		Assert.True(Shown<BoosterShopWithDescription>());
		Program.Click(scene, "buyPack");

		Assert.Equal(103, Manager.Get<CurrencyManager>().hardCurrency.Value);
		Assert.Equal(1, boosters.GetBoosterCount("StartBombsBooster"));
		Assert.False(Shown<BoosterShopWithDescription>());
	}

	[Fact]
	public void AChosenPassiveBoosterPlaysAsTheLevelStartsAndItsStockGoesDownWhileALockedOneShowsItsLevel()
	{
		ToTheRoom(3);
		Program.Click(scene, "minigameBtn");
		var counters = Object.FindObjectsOfType<PassiveBoosterCounter>();
		Assert.Equal(new[] { "3", "3" }, counters.Select(c => c.counter.text));
		Assert.Equal("LEVEL 4", counters[1].requiredLevelText.text);
		Assert.False(counters[0].locked.activeSelf);
		Assert.True(counters[1].locked.activeSelf);

		Program.Click(scene, "prefab(Clone)", 1);
		Play();

		// The start bombs: three chips turned into bombs, with no tap (a bomb that lands in a match goes off).
		Assert.Equal(3, SessionInfo.current.GetPossibleLiveOps().Where(op => op.Key.StartsWith("Create")).Sum(op => op.Value));
		Assert.Contains(Slot.all.Values, s => s.chip is IBomb);
		Assert.Equal(2, boosters.GetBoosterCount("StartBombsBooster"));
		Assert.Equal(1, SessionInfo.current.GetMovesCount());
	}

	[Fact]
	public void ALevelWhoseDialogueSkipsThePassivePopupPlaysNoPassiveBoosterChosenForAnEarlierLevel()
	{
		ToTheRoom(3);
		DeveloperModeBehaviour.get.isDeveloper = true;
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "prefab(Clone)", 1);
		Play();
		Assert.Equal(2, boosters.GetBoosterCount("StartBombsBooster"));
		WinThenStartLevelTenWhoseDialogueSkipsThePopup<Gameplay>(scene);
	}

	/// <summary>
	/// The level on show won, back in the room (its state given), then level 10, whose dialogue waits for
	/// the first move: no popup, so the start bombs chosen before are not played and stay at two.
	/// </summary>
	internal static void WinThenStartLevelTenWhoseDialogueSkipsThePopup<TRoom>(GameScene scene) where TRoom : Common.Managers.States.State
	{
		Program.Click(scene, "winButton");
		Program.Click(scene, "continueButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is TRoom), "not back in the room");

		Manager.Get<MinigameManager>().currentData.currentLevel = 10;
		Program.Click(scene, "minigameBtn");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.design.number == 10), "level 10 did not start");
		Program.Run(3f);
		Assert.Equal(2, Manager.Get<BoosterManager>().GetBoosterCount("StartBombsBooster"));
	}

	[Fact]
	public void TheAIToolPlaysTheLevelTheSetNumberOfTimesWithOneAIPlayerAndLogsItsStatistics()
	{
		ToTheRoom(1);
		DeveloperModeBehaviour.get.isDeveloper = true;
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "cancelButton");
		AISupervisor.get.numberOfTries = 3;

		Program.Click(scene, "runAIBtn");
		Assert.True(CommonScene.RunUntil(() => EngineHost.Logs.Any(line => line.Contains("movesUsage")), 60f), "no statistics");

		// Level 1 is won by its first move: the goal completes at move 1 of 10 in each try.
		string stats = EngineHost.Logs.Last(line => line.Contains("movesUsage"));
		Assert.Contains("min CollectionGoal:Red SimpleChip:1", stats);
		Assert.Contains("wins:1", stats);
		Assert.Contains("movesUsage:0.1", stats);
		Assert.Equal(3, AISupervisor.get.currentTest);
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the AI's level did not close");
		Assert.Equal(1f, Time.timeScale);
		var listeners = (List<System.Delegate>)typeof(UnityEventBase).GetField("listeners", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Project.onLevelStart);
		Assert.Single(listeners);
	}
}

/// <summary>The passive boosters from the canvas rooms' screen (GAME_ROOMS=loft, RoomGameplay).</summary>
public class CanvasRoomBoostersFromStartTests : StartedGame
{
	public CanvasRoomBoostersFromStartTests() : base("loft") { }

	[Fact]
	public void ALevelWhoseDialogueSkipsThePassivePopupPlaysNoPassiveBoosterChosenForAnEarlierLevel()
	{
		DeveloperModeBehaviour.get.isDeveloper = true;
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is RoomChooser), "no room chooser");
		Program.Click(scene, "enterLevel");
		Manager.Get<MinigameManager>().currentData.currentLevel = 3;
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "prefab(Clone)", 1);
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "level 3 did not start");
		Program.Run(3f);
		Assert.Equal(2, Manager.Get<BoosterManager>().GetBoosterCount("StartBombsBooster"));
		BoostersFromStartTests.WinThenStartLevelTenWhoseDialogueSkipsThePopup<RoomGameplay>(scene);
	}
}
