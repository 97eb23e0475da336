using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common.Behaviours;
using Common.Managers;
using GameServer;
using States;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Yurowm.GameCore;

/// <summary>
/// A match-3 level from the room, through the start (GameScene, against a server stand-in) and the
/// program's commands: play, win, out of moves, retry, the special contents of the shipped levels,
/// the skill bands, the clapper bar and the combo overlay.
/// </summary>
public class LevelPlayTests : ServedGame
{
	/// <summary>
	/// The server's settings: diamonds for winning level 1, level 2 a hard one, one move a purchase,
	/// and skill steps that a win or a loss alone decides. The start comes with the first level played, after a test's own
	/// settings.
	/// </summary>
	public LevelPlayTests()
	{
		server.SetSetting("level.reward.hc.1", "3");
		server.SetSetting("level.hard", "Level 2");
		server.SetSetting("minigame.buymovement.moves", 1);
		server.SetSetting("skill.value.normal.won.game", "0.6");
		server.SetSetting("skill.value.normal.lost.game", "-1.2");
		server.SetSetting("skill.value.normal.streak", "0");
		// The same refills each run: the engine's random numbers and the chip bag's shuffles.
		UnityEngine.Random.InitState(7);
		typeof(RandomBag).GetField("random", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new System.Random(7));
	}

	[Fact]
	public void APlayersSwapsSpendAMoveEachAndUpdateTheCountersWhileAMissOrATapChangesNothing()
	{
		MatchThreeSwapRule rule = StartLevel(2);
		Shows("  1,4 Flower layer=3");

		// The reds of row 3 beside the flower, then the yellows falling in column 0: two layers off.
		Program.Swap(2, 3, "right");

		Assert.Equal(14, SessionInfo.current.GetMovesCount());
		Shows("    movesCount \"14\"");
		Shows("  1,4 Flower layer=1");
		Assert.All(Slot.all.Values, slot => Assert.True(slot.chip != null || slot.block != null, "a slot was not refilled"));

		// Two different plain chips whose swap makes no match: swapped back, no move spent.
		var moves = rule.FindMoves();
		Slot a = Slot.all.Values.First(s => s.chip is SimpleChip && s[Side.Right] != null && s[Side.Right].chip is SimpleChip
			&& s.color != s[Side.Right].color && !moves.Any(m => m.from == s.position && m.to == s[Side.Right].position));
		IChip first = a.chip, second = a[Side.Right].chip;
		Program.Swap(a.position.x, a.position.y, "right");
		Assert.Same(first, a.chip);
		Assert.Same(second, a[Side.Right].chip);
		Program.Tap(a.position.x, a.position.y);
		Assert.Same(first, a.chip);
		Assert.Equal(14, SessionInfo.current.GetMovesCount());

		// Moves read off the board, until the flower's last layer wins the level: each costs one move.
		for (int left = 14; !(scene.stateMachine.currentState is MinigameWin) && left > 0; left--)
		{
			Shows("        counter \"1\"");
			MatchThreeSwapRule.Move move = rule.FindMoves().OrderByDescending(m => m.solution.potential).First();
			Program.Swap(move.from.x, move.from.y, move.to.x > move.from.x ? "right" : "down");
			Assert.Equal(left - 1, SessionInfo.current.GetMovesCount());
			if (SessionInfo.current.rule.GetMode() == PlayingMode.Wait)
				Shows("    movesCount \"" + (left - 1) + "\"");
		}
	}

	[Fact]
	public void AWinAddsAndShowsTheRewardsGivesTheLifeBackAndTheNextLevelIsTheNextFileOfTheMap()
	{
		StartLevel(1);
		DeveloperModeBehaviour.get.isDeveloper = true;
		var currency = Manager.Get<CurrencyManager>();
		var energy = Manager.Get<EnergyManager>();
		int coins = currency.currency.Value, diamonds = currency.hardCurrency.Value, claps = currency.clapperCurrency.Value;
		int lives = energy.currentEnergy.Value;

		Program.Swap(2, 3, "right");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no win screen");
		Shows("    softRewardText \"100\"");
		Shows("    hardRewardText \"3\"");
		// Nine of ten moves left, over the level's half: the clapper.
		Shows("    clapperText \"+1\"");
		Assert.Equal(coins + 100, currency.currency.Value);
		Assert.Equal(diamonds + 3, currency.hardCurrency.Value);
		Assert.Equal(claps + 1, currency.clapperCurrency.Value);

		Program.Click(scene, "continueButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "not back in the room");
		Assert.Equal(lives + 1, energy.currentEnergy.Value);
		Assert.Equal(2, Manager.Get<MinigameManager>().currentLevel);
		Assert.Equal("Level 2", Manager.Get<MinigameManager>().GetDesign().name);

		// Level 2, a hard one, won without a bonus phase (the level screen's win button): no clapper this time.
		PlayFromRoom(2);
		Program.Click(scene, "winButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no second win screen");
		Assert.DoesNotContain("    clapperText \"+1\"", Lines());
		Shows("    hardLevelText \"Hard level\"");
		Assert.Equal(claps + 1, currency.clapperCurrency.Value);
	}

	[Fact]
	public void OutOfMovesBoughtMovesPlayOnAtARisingPriceThenDecliningRetryingAndQuittingLeadBackToTheRoom()
	{
		StartLevel(3);
		var currency = Manager.Get<CurrencyManager>();
		var energy = Manager.Get<EnergyManager>();
		int diamonds = currency.hardCurrency.Value;

		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "no offer");
		Shows("    buttonText \"5 <sprite=\"diamondIcon\" index=0>\"");
		Program.Click(scene, "mainButton");
		Assert.True(scene.stateMachine.currentState is Minigame, "still " + scene.stateMachine.currentState);
		Assert.Equal(1, SessionInfo.current.GetMovesCount());
		Assert.Equal(diamonds - 5, currency.hardCurrency.Value);

		MatchThreeSwapRule.Move move = ((MatchThreeSwapRule)SessionInfo.current.rule).FindMoves().First();
		Program.Swap(move.from.x, move.from.y, move.to.x > move.from.x ? "right" : "down");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "no second offer");
		Shows("    buttonText \"10 <sprite=\"diamondIcon\" index=0>\"");

		Program.Click(scene, "cancelButton");
		Assert.True(scene.stateMachine.currentState is DontGiveUpState);
		Program.Click(scene, "cancelButton");
		Assert.True(scene.stateMachine.currentState is RetryState);
		SessionInfo lost = SessionInfo.current;
		int lives = energy.currentEnergy.Value;
		Program.Click(scene, "playButton");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => SessionInfo.current != lost && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "no retry");
		Assert.Equal(lives - 1, energy.currentEnergy.Value);
		Assert.Equal(1, SessionInfo.current.GetMovesCount());

		Program.Click(scene, "quitMinigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(scene.stateMachine.currentState is RetryState);
		Program.Click(scene, "cancelButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "not back in the room");
		Assert.Equal(3, Manager.Get<MinigameManager>().currentLevel);
		string exception = EngineHost.Logs.FirstOrDefault(line => line.Contains("Exception"));
		Assert.True(exception == null, exception);
	}

	[Fact]
	public void OutOfMovesWithTooFewDiamondsGoesThroughTheShopAndOnClosingItToDontGiveUp()
	{
		StartLevel(3);
		Assert.True(Manager.Get<CurrencyManager>().TryToBuyHardCurrency(Manager.Get<CurrencyManager>().hardCurrency.Value));

		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "no offer");
		Program.Click(scene, "mainButton");
		Shows("  headerText \"NO DIAMONDS\"");
		Program.Click(scene, "mainButton");
		Assert.IsType<BookmarkShop>(scene.stateMachine.currentState);
		Program.Click(scene, "closeButton");
		Program.Run(1f);
		Assert.Equal("DontGiveUpState Minigame Gameplay", string.Join(" ", Program.Stack(scene.stateMachine).Select(state => state.GetType().Name)));
	}

	[Fact]
	public void WithMovesForAnAdTheOfferPlaysTheAdAndAddsTheMoves()
	{
		server.SetSetting("moremoves.type", "AD");
		StartLevel(3);
		int diamonds = Manager.Get<CurrencyManager>().hardCurrency.Value;

		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "no offer");
		Shows("    buttonText \"WATCH ADD <sprite=\"tvIcon\" index=0>\"");
		Program.Click(scene, "mainButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.GetMovesCount() == 1), "the moves were not added");
		Assert.Equal(diamonds, Manager.Get<CurrencyManager>().hardCurrency.Value);
	}

	[Fact]
	public void AFailedAdForMovesLeadsToDontGiveUpThenRetryWithTheLevelUnderIt()
	{
		server.SetSetting("moremoves.type", "AD");
		StartLevel(3);

		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "no offer");
		AdNetwork.RewardedVideo.FailNextVideo = true;
		Program.Click(scene, "mainButton");

		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is DontGiveUpState), "no don't-give-up offer: " + scene.stateMachine.currentState);
		Program.Click(scene, "cancelButton");
		Assert.Equal("RetryState Minigame Gameplay", string.Join(" ", Program.Stack(scene.stateMachine).Select(state => state.GetType().Name)));
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}

	[Fact]
	public void LevelFourShowsItsSandwichesFlowerPigsAndPaintAndMatchesBesideThemPeelAndTakeThem()
	{
		StartLevel(4);
		foreach (string content in new[] { "1,1 Sandwich layer=2", "5,1 ColoredSandwich color=Red layer=2", "3,3 ColoredFlower color=Blue layer=2", "1,4 Pig", "5,4 Pig", "3,5 Paint layer=2 over B" })
			Shows("  " + content);

		// Each designed match takes one layer (a cascade after it may take more).
		Program.Swap(2, 0, "down");
		Peeled(new Int2(1, 1));
		Program.Swap(6, 2, "down");
		Peeled(new Int2(5, 1));
		Program.Swap(3, 1, "down");
		Peeled(new Int2(3, 3));
		Program.Swap(2, 5, "down");
		Peeled(new Int2(3, 5));
		Assert.DoesNotContain("  1,4 Pig", Lines());
		Assert.True(SessionInfo.current.GetGoals().Single().GetCollected(0) >= 1);
	}

	[Fact]
	public void LevelFiveShowsItsShelvesAndGeneratorAMatchBesideAShelfPeelsItAndBesideTheGeneratorThrowsABubble()
	{
		StartLevel(5);
		foreach (string content in new[] { "1,1 Shelf3x3 layer=9", "6,2 SmallGenerator bubble=true", "4,5 Shelf2x2 layer=2" })
			Shows("  " + content);
		Shows("  B999YGPY");
		Shows("  G999BP#Y");

		// Three reds matched above the big shelf: a layer each.
		Program.Swap(3, 0, "right");
		var shelf = (Shelf2x2)Slot.all[new Int2(1, 1)].block;
		Assert.True(shelf.layer <= 6, "layers left: " + shelf.layer);
		Shows("  1,1 Shelf3x3 layer=" + shelf.layer);

		// Yellows matched beside the generator: it throws a bubble (on the board, or already taken by a match).
		Program.Swap(6, 3, "right");
		Assert.NotNull(Slot.all[new Int2(6, 2)].block as SmallGenerator);
		Assert.True(ILiveContent.GetAll<Bubble>(b => b.slot != null).Count + SessionInfo.current.GetGoals().Single().GetCollected(2) >= 1, "no bubble");
	}

	[Fact]
	public void LevelSixShowsDustBroomIceAndWaterABroomTakenCostsTheDustHealthAndTheReactionsRunAfterTheMove()
	{
		StartLevel(6);
		foreach (string content in new[] { "0,1 Broom", "2,3 Dust health=3", "3,4 Dust health=3", "6,6 Water" })
			Shows("  " + content);
		Assert.Contains(Lines(), line => line.StartsWith("  6,3 Ice over "));
		IChip onWater = Slot.all[new Int2(6, 6)].chip;

		// The reds of row 0 take the broom beside them.
		Program.Swap(2, 0, "down");

		var dust = (Dust)Slot.all[new Int2(2, 3)].block;
		Assert.True(dust.health <= 2, "health " + dust.health);
		Shows("  3,4 Dust health=" + dust.health);
		Assert.Equal(2, ILiveContent.GetAll<Ice>(i => i.slot != null).Count);
		Assert.True(onWater == null, "the water did not drain its chip");
		Assert.NotNull(Slot.all[new Int2(6, 6)].chip);
		Assert.True(ILiveContent.GetAll<LifeBuoyChip>(c => c.slot != null).Count >= 1, "no lifebuoy on the board");
	}

	[Fact]
	public void TheSkillBandSetsBonusMovesAndTheColourBagAndAWinOrALossMovesTheSkill()
	{
		// Skill 0, the steady band: no bonus moves, runs of two colours from the bag.
		StartLevel(1);
		var skill = Manager.Get<PlayerSkillManager>();
		Assert.Equal(10, SessionInfo.current.GetMovesCount());
		Assert.Equal(2, ChipBag.get.colorBag.allowedSequence);
		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no win");
		Program.Click(scene, "continueButton");
		Assert.Equal(0.6, skill.GetSkillValue(), 3);
		Assert.Equal(1, skill.GetWinStreak());

		// The skilled band: one colour at a time; then a loss, which turns the streak to one loss.
		PlayFromRoom(2);
		Assert.Equal(15, SessionInfo.current.GetMovesCount());
		Assert.Equal(1, ChipBag.get.colorBag.allowedSequence);
		Program.Click(scene, "quitMinigameBtn");
		Program.Click(scene, "mainButton");
		Program.Click(scene, "cancelButton");
		Assert.Equal(-0.6, skill.GetSkillValue(), 3);
		Assert.Equal(-1, skill.GetWinStreak());

		// The struggling band: a fifth more moves, runs of three; a win turns the streak to one win.
		DeveloperModeBehaviour.get.isDeveloper = true;
		PlayFromRoom(2);
		Assert.Equal(18, SessionInfo.current.GetMovesCount());
		Assert.Equal(3, ChipBag.get.colorBag.allowedSequence);
		Program.Click(scene, "winButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "no win");
		Program.Click(scene, "continueButton");
		Assert.Equal(1, skill.GetWinStreak());
	}

	[Fact]
	public void TheComboOverlayShowsAtTheThirdMatchOfAMoveAndTheClapperBarFollowsTheGoals()
	{
		// Rows 3 and 4 swapped in the middle match at once; column 0 then falls into a third match.
		LevelDesign design = LevelDesign.Deserialize(XElement.Parse(
			"<level name='Combo' number='7' moves='10'><goal type='CollectionGoal'><target content='SimpleChip' color='Red' count='3'/><target content='SimpleChip' color='Green' count='9'/></goal>"
			+ "<field><row>YPY</row><row>GYP</row><row>GPY</row><row>RBR</row><row>BRB</row><row>GYP</row></field></level>"));
		MatchThreeSwapRule rule = StartLevel(7, design);
		Image bar = scene.canvas.GetComponentsInChildren<Image>().First(i => i.name == "bar");
		Assert.Equal(0f, bar.fillAmount);
		bool comboShown = false;
		rule.onHitCounterChangedEvent.Subscribe(c =>
		{
			if (c.oldValue < 3 && c.newValue >= 3) comboShown = scene.canvas.transform.Find("comboContent(Clone)") != null;
		});

		Program.Swap(1, 3, "down");
		Program.Run(2f);

		Assert.True(comboShown, "no combo overlay at the third match");
		float completion = SessionInfo.current.GetGoals().Single().GetCompletionPercent();
		Assert.True(completion > 0);
		Assert.Equal(completion * 0.75, bar.fillAmount, 3);
	}

	[Fact]
	public void TheOutOfMovesViewTakenFromAGenericPopupsParameterRunsItsActionOnTheMainButton()
	{
		var view = new GameObject("OutOfMoves").AddComponent<OutOfMovesStateConnector>();
		Placeholder.Fill(view);
		int pressed = 0;
		view.Init(new GenericPopup.GenericPopupParam("OUT OF MOVES", "PLAY ON", null, () => pressed++));
		view.mainButton.onClick.Invoke();
		Assert.Equal(1, pressed);
	}

	[Fact]
	public void AHomeScreenRoomWithoutALockIconIsEnteredWithoutAnError()
	{
		scene = new GameScene();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		((LevelRepresentation)UnityEngine.Object.FindObjectOfType<LevelThingsContainer>().GetActiveLevel()).lockIcon = null;

		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		string exception = EngineHost.Logs.FirstOrDefault(line => line.Contains("Exception"));
		Assert.True(exception == null, exception);
	}

	/// <summary>The start, the new player's way into the room (the tutorial up to its minigame button), then the level of that number.</summary>
	MatchThreeSwapRule StartLevel(int number, LevelDesign design = null)
	{
		scene = new GameScene();
		CommonScene.ThroughTheTutorialIntoTheRoom(scene);
		return PlayFromRoom(number, design);
	}

	/// <summary>
	/// From the room: the minigame button and the booster popup's play button, until the level waits
	/// for a move. A design given stands in the level cache under its number.
	/// </summary>
	MatchThreeSwapRule PlayFromRoom(int number, LevelDesign design = null)
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "not in the room");
		Manager.Get<MinigameManager>().currentData.currentLevel = number;
		if (design != null) Manager.Get<MinigameManager>().indexToDesign[number] = design;
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current != null && SessionInfo.current.design.number == number
			&& SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "level " + number + " did not start");
		Program.Run(1f);
		return (MatchThreeSwapRule)SessionInfo.current.rule;
	}

	/// <summary>The layered block at that slot lost a layer or more (its line on the screen says so), or is gone.</summary>
	void Peeled(Int2 at)
	{
		var block = Slot.all[at].block as ILayered;
		Assert.True(block == null || block.layer < 2, "not peeled at " + at);
		if (block != null) Assert.Contains(Lines(), line => line.StartsWith("  " + at.x + "," + at.y + " ") && line.Contains(" layer=" + block.layer));
	}

	/// <summary>The screen holds that line (the screen is shown when not).</summary>
	void Shows(string line)
	{
		string screen = Program.Screen(scene.canvas.transform);
		Assert.True(screen.Split('\n').Contains(line), "no line \"" + line + "\" on the screen:\n" + screen);
	}

	List<string> Lines()
	{
		return Program.Screen(scene.canvas.transform).Split('\n').ToList();
	}
}

/// <summary>The match-3 scene built by hand, as Match3Tests has it: the chip bag is off there.</summary>
public class DustTests : Match3Scene
{
	[Fact]
	public void TheLastDustGoneTakesTheBroomsOffTheBoardAndOutOfTheGeneratorsWithTheChipBagOff()
	{
		new GameObject("DustManager").AddComponent<DustManager>().textPrefab = Placeholder.Prefab("DustText");
		// The reds of row 0 take the broom at (0,1): the dust of health 1 goes, then the other broom.
		MatchThreeSwapRule rule = Play(LevelDesign.Deserialize(XElement.Parse(
			"<level name='Dust' number='1' moves='5' broomProb='0.5'><goal type='CollectionGoal'><target content='Dust' count='1'/></goal>"
			+ "<field><row>RRGY</row><row>#BRG</row><row>PG#B</row><row>#YBP</row></field><content x='0' y='1' type='Broom'/>"
			+ "<content x='2' y='2' type='Dust' health='1' sprite='0'/><content x='0' y='3' type='Broom'/></level>")));

		Swap(rule, At(2, 0), At(2, 1));

		Assert.Empty(ILiveContent.GetAll<Dust>());
		Assert.Empty(ILiveContent.GetAll<Broom>());
		Assert.All(Slot.all.Values.Select(s => s.GetModifier(m => m is SlotGeneratorExtended)).OfType<SlotGeneratorExtended>(),
			generator => Assert.DoesNotContain(generator.cases, c => c.content is Broom));
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}
}
