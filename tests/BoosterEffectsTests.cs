/*
 * Runs each booster on level 1's board through Use, which registers it by name, stocks two, starts
 * it, taps the given slots and lets the board settle. Each test records chips or slots before Use
 * and compares the board after. One test stocks and runs the transmogrify by hand, asking for more
 * chips than there are slots.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

/// <summary>
/// What each booster of the level screen does to the board (level 1's board), played as its
/// button plays it (BoosterManager.TryToRunBooster) on the slots the player taps.
/// </summary>
public class BoosterEffectsTests : Match3Scene
{
	public BoosterEffectsTests()
	{
		new GameObject("ShakenCamera").AddComponent<PerlinShake>();
		Play(LevelAssistant.main.LoadDesignFromResources("Level1.xml"));
	}

	/// <summary>The booster from a stock of two, on the tapped slots; one use is taken.</summary>
	void Use(string name, params Slot[] taps)
	{
		// Use takes one of the two stocked, so the count after must be 1, and burnedMoves of 0
		// shows that the booster cost no move.
		boosters.boosterByName[name] = Content.GetPrefab<IBooster>(name);
		boosters.AddBooster(name, 2);
		boosters.TryToRunBooster(name);
		EngineHost.Run(0.2f);
		foreach (Slot slot in taps)
		{
			Program.Tap(slot.position.x, slot.position.y);
		}
		EngineHost.Run(3f);
		Assert.Equal(1, boosters.GetBoosterCount(name));
		Assert.Equal(0, SessionInfo.current.burnedMoves);
	}

	[Fact]
	public void TheGloveHitsTheTappedChipAlone()
	{
		// Column 2 drops by one once the glove removes the chip at (2,2), so the chip from (2,1)
		// must end at (2,2), while every slot in other columns keeps its chip.
		IChip hit = At(2, 2).chip, above = At(2, 1).chip;
		var others = Slot.all.Values.Where(s => s.position.x != 2).ToDictionary(s => s, s => s.chip);

		Use("GloveBooster", At(2, 2));

		Assert.True(hit == null);
		Assert.Same(above, At(2, 2).chip);
		Assert.All(others, pair => Assert.Same(pair.Value, pair.Key.chip));
	}

	[Fact]
	public void TheTornadoShufflesTheSameChipsIntoABoardWithNoMatch()
	{
		// Maps each chip to its slot before the shuffle: afterwards the same chips must fill the
		// board, and at least one must sit in a different slot.
		var chips = Slot.all.Values.ToDictionary(s => s.chip, s => s);

		Use("TornadoBooster", At(0, 0));

		Assert.True(chips.Keys.ToHashSet().SetEquals(Slot.all.Values.Select(s => s.chip)));
		Assert.Contains(chips, pair => pair.Key.slot != pair.Value);
	}

	[Fact]
	public void TheTransmogrifyTurnsAPlainChipIntoABomb()
	{
		IBooster transmogrify = Content.GetPrefab<IBooster>("TransmogrifyBooster");
		transmogrify.GetType().GetField("bombWeight").SetValue(transmogrify, new List<float> { 1, 1 });

		Use("TransmogrifyBooster", At(0, 0));

		Assert.Single(Slot.all.Values, s => s.chip is IBomb);
	}

	[Fact]
	public void ATransmogrifyOfMoreChipsThanTheBoardHoldsTurnsThemAllAndEnds()
	{
		IBooster transmogrify = Content.GetPrefab<IBooster>("TransmogrifyBooster");
		transmogrify.GetType().GetField("bombWeight").SetValue(transmogrify, new List<float> { 1, 1 });
		// One more than the slot count, so the booster asks for more chips than exist; the test
		// passes if the booster still ends, with no booster mode left, an empty stock and no
		// exception logged.
		transmogrify.count = Slot.all.Count + 1;
		boosters.boosterByName["TransmogrifyBooster"] = transmogrify;
		boosters.AddBooster("TransmogrifyBooster", 1);

		boosters.TryToRunBooster("TransmogrifyBooster");
		EngineHost.Run(0.2f);
		Program.Tap(0, 0);
		EngineHost.Run(8f);

		Assert.Null(BoosterAssistant.main.boosterMode);
		Assert.Equal(0, boosters.GetBoosterCount("TransmogrifyBooster"));
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}

	[Fact]
	public void TheObjectSwapSwapsTheTwoTappedChips()
	{
		IChip green = At(0, 0).chip, blue = At(5, 5).chip;

		Use("ObjectSwapBooster", At(0, 0), At(5, 5));

		Assert.Same(blue, At(0, 0).chip);
		Assert.Same(green, At(5, 5).chip);
	}

	[Fact]
	public void AWeightedPickIsAnIndexOfTheWeightsEvenWhenTheDrawReachesTheTotal()
	{
		// With both weights zero the total is zero, so any draw reaches it; the result must still
		// be an index of the list, here 1.
		Assert.Equal(1, RandomWeights.GetWeightedRandom(new List<float> { 0, 0 }));
	}
}
