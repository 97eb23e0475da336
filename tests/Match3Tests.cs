/*
 * Plays match-3 boards in a scene built by hand. Match3Scene's constructor points GAME_DATA_PATH
 * at a new temp folder, resets the engine, seeds Random and adds the managers and assistants;
 * Dispose resets the engine again and deletes that folder. Each test starts a level through Play,
 * makes moves through Swap or the AI, and then asserts on SessionInfo.current, the slots, the
 * goals and the rule's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Managers;
using UniRx;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

/// <summary>
/// What the Match3 scene held, built by hand: the managers the level path needs, the level and
/// session assistants, and a Flower graphic of three layers. Random is seeded so refills repeat.
/// </summary>
public abstract class Match3Scene : IDisposable
{
	protected readonly MinigameManager minigame;
	protected readonly BoosterManager boosters;
	/// <summary>
	/// A new Guid per instance gives each test its own save folder, so a saved game never carries
	/// over from one test to the next.
	/// </summary>
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "m3-tests-" + Guid.NewGuid().ToString("N"));

	protected Match3Scene()
	{
		// Set before the engine reset and before any component is added, so everything the scene
		// saves goes under dataPath.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		EngineHost.Reset();
		// Seed 1 makes the refills and the AI's choices the same on every run, which the cascade
		// and flower assertions depend on.
		UnityEngine.Random.InitState(1);

		var managers = new GameObject("ManagersContainer");
		minigame = managers.AddComponent<MinigameManager>();
		boosters = managers.AddComponent<BoosterManager>();
		// A single booster, described by the first entry of each of the three lists; both passive
		// lists are set to empty.
		boosters.listOfBoosters = new List<IBooster> { Content.GetPrefab<IBooster>("FireworkBooster") };
		boosters.boosterName = new List<string> { "FireworkBooster" };
		boosters.enabledLevel = new List<int> { 1 };
		boosters.listOfPassiveBoosters = new List<IBooster>();
		boosters.passiveBoostersEnabledLevel = new List<int>();
		var flowerGraphic = new GameObject("FlowerGraphic");
		// Three child layers; the flower test expects a new flower to start at layer 3.
		for (int i = 0; i < 3; i++) new GameObject("Layer" + i).transform.SetParent(flowerGraphic.transform);
		managers.AddComponent<GraphicVersionManager>().sandwichVersions = new List<GameObject> { flowerGraphic };
		managers.AddComponent<ManagersContainer>();

		new GameObject("CorutineProvider").AddComponent<CorutineProvider>();
		new GameObject("LevelAssistant").AddComponent<LevelAssistant>();
		var field = new GameObject("Match3");
		field.AddComponent<SessionAssistant>();
		field.AddComponent<FieldAssistant>();
		field.AddComponent<BoosterAssistant>();
		field.AddComponent<ControlAssistant>();
		field.AddComponent<GameCamera>();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		// Recursive, so everything the game wrote under dataPath goes too.
		Directory.Delete(dataPath, true);
	}

	/// <summary>
	/// The cast assumes the design's rule is a MatchThreeSwapRule and throws InvalidCastException
	/// for any other rule. The half second lets the board build before the first swap.
	/// </summary>
	protected static MatchThreeSwapRule Play(LevelDesign design)
	{
		SessionAssistant.main.StartSession(design);
		EngineHost.Run(0.5f);
		return (MatchThreeSwapRule)SessionInfo.current.rule;
	}

	protected static Slot At(int x, int y)
	{
		return Slot.all[new Int2(x, y)];
	}

	/// <summary>The player's swap of two neighbours, then time for the board to settle.</summary>
	protected static void Swap(MatchThreeSwapRule rule, Slot a, Slot b)
	{
		// The routine runs on the rule's own coroutines. The two seconds cover the swap, any swap
		// back, the matches, the falls and the refill.
		rule.StartCoroutine(rule.SwapByPlayerRoutine(a, b));
		EngineHost.Run(2f);
	}
}

public class Match3Tests : Match3Scene
{
	[Fact]
	public void ASwapThatMatchesSpendsAMoveRemovesTheChipsAndAdvancesTheGoal()
	{
		// On Level1, moving the red at (3,3) into (2,3) completes the row of reds at x = 0, 1 and
		// 2 on y = 3.
		var rule = Play(LevelAssistant.main.LoadDesignFromResources("Level1.xml"));
		var movesLeft = new List<int>();
		SessionInfo.current.movesEvent.Subscribe(movesLeft.Add);
		var reds = new[] { At(0, 3).chip, At(1, 3).chip, At(3, 3).chip };
		ILevelGoal goal = SessionInfo.current.GetGoals().Single();
		Assert.Equal(3, goal.GetLeft(0));

		Swap(rule, At(2, 3), At(3, 3));

		// Moves go from 10 to 9, and exactly one moves event arrives after the subscription.
		Assert.Equal(new[] { 9 }, movesLeft);
		Assert.All(reds, chip => Assert.True(chip == null, "a matched red chip is still on the board"));
		// The goal asks for three reds, so the single row of three brings it from 3 to 0.
		Assert.Equal(0, goal.GetLeft(0));
		Assert.True(goal.IsComplete());
	}

	[Fact]
	public void ASwapThatMatchesNothingIsSwappedBackAndCostsNoMove()
	{
		// On design 1, the green at (0,0) and the blue at (1,0) make no match when they trade
		// places.
		var rule = Play(Manager.Get<MinigameManager>().GetDesignAt(1));
		IChip green = At(0, 0).chip, blue = At(1, 0).chip;

		Swap(rule, At(0, 0), At(1, 0));

		Assert.Same(green, At(0, 0).chip);
		Assert.Same(blue, At(1, 0).chip);
		Assert.Equal(0, SessionInfo.current.burnedMoves);
		// A failed swap leaves the count at 10 and puts the rule back in Wait.
		Assert.Equal(10, SessionInfo.current.GetMovesCount());
		Assert.Equal(PlayingMode.Wait, rule.GetMode());
	}

	[Fact]
	public void ChipsFallIntoAMatchAndRefillSoTheMatchCascades()
	{
		var rule = Play(LevelAssistant.main.LoadDesignFromResources("Level1.xml"));
		int combos = 0;
		rule.onComboEvent.Subscribe(_ => combos++);
		// Column 0 reads G,B,Y,R,Y,Y: when the red goes, the yellow above falls onto the two below.
		IChip fallingYellow = At(0, 2).chip, green = At(0, 0).chip;
		var lowYellows = new[] { At(0, 4).chip, At(0, 5).chip };

		Swap(rule, At(2, 3), At(3, 3));

		Assert.True(combos >= 1);
		Assert.True(fallingYellow == null);
		Assert.All(lowYellows, chip => Assert.True(chip == null, "the yellows below were not matched by the fall"));
		Assert.Same(green, At(0, 4).chip);
		// The refill is expected to leave every slot holding a chip.
		Assert.All(Slot.all.Values, slot => Assert.NotNull(slot.chip));
		// The whole cascade comes from one swap, so it costs one move.
		Assert.Equal(1, SessionInfo.current.burnedMoves);
	}

	[Fact]
	public void TheAIPlayerWinsLevelOneThroughTheGamesTestPath()
	{
		bool won = false;
		LevelAssistant.RunAI();
		// The subscription is made when a level starts, because the rule is only read from
		// SessionInfo.current after TestLevel has begun the level.
		Project.onLevelStart.AddListener(() => SessionInfo.current.rule.onSuccessEvent.Subscribe(_ => won = true));

		LevelAssistant.TestLevel(1);
		// Five seconds of engine time are enough for the AI to clear level one.
		EngineHost.Run(5f);

		Assert.True(won);
		Assert.Equal(PlayingMode.Finished, SessionInfo.current.rule.GetMode());
		Assert.True(SessionInfo.current.GetGoals().All(g => g.IsComplete()));
	}

	[Fact]
	public void OutOfMovesWaitsWhileTheGameOffersMovesAndAnAddedMovePlaysOn()
	{
		var rule = Play(Manager.Get<MinigameManager>().GetDesignAt(3));
		int noMoves = 0, lost = 0;
		// As Minigame.OnNoMoves: the game offers more moves and the rule must wait for the answer.
		rule.noMovesEvent.Subscribe(_ => { noMoves++; minigame.waitingForNoMoreMoves = true; });
		rule.onLoseEvent.Subscribe(_ => lost++);

		// The swap spends the design's last move, and the three extra seconds let the rule reach
		// its no-moves handling.
		Swap(rule, At(2, 3), At(3, 3));
		EngineHost.Run(3f);

		Assert.Equal(1, noMoves);
		Assert.Equal(0, SessionInfo.current.GetMovesCount());
		// While waitingForNoMoreMoves is set, the rule stays Finished and does not raise its lose
		// event.
		Assert.Equal(PlayingMode.Finished, rule.GetMode());

		// As Minigame.AddMoves after a purchase.
		SessionInfo.current.AddMove();
		minigame.waitingForNoMoreMoves = false;
		EngineHost.Run(1f);

		// With one move added and the wait flag cleared, the rule goes back to Wait; the lose
		// event never fired, so lost stays 0.
		Assert.Equal(PlayingMode.Wait, rule.GetMode());
		Assert.Equal(1, SessionInfo.current.GetMovesCount());
		Assert.Equal(0, lost);
	}

	[Fact]
	public void AFlowerLosesALayerPerAdjacentMatchAndItsLastLayerWinsTheLevel()
	{
		var rule = Play(LevelAssistant.main.LoadDesignFromResources("Level2.xml"));
		bool won = false;
		rule.onSuccessEvent.Subscribe(_ => won = true);
		var flower = (Flower)At(1, 4).block;
		Assert.Equal(3, flower.layer);

		// The red match above it and the yellow cascade to its left each take one layer.
		Swap(rule, At(2, 3), At(3, 3));

		// Two adjacent matches, the red row and the yellow cascade, take the flower from 3 layers
		// to 1.
		Assert.Equal(1, flower.layer);
		Assert.False(won);

		// The AI plays on until a match next to the flower takes its last layer.
		rule.StartCoroutine(AIPlayer.Create(SessionInfo.current).Work(SessionInfo.current));
		// Twenty seconds of AI play, starting from the same seeded board.
		EngineHost.Run(20f);

		Assert.True(flower == null);
		// After the flower is gone, the session's live-ops table holds 1 under "Flower".
		Assert.Equal(1, SessionInfo.current.GetPossibleLiveOps()["Flower"]);
		Assert.True(won);
	}
}
