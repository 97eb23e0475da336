/*
 * Plays the firework booster on level 1's board through real input: it is stocked, started with
 * TryToRunBooster and given 0.2 s, and then a slot is tapped with a mouse press and release. One
 * test lets it strike and checks the finish event, the stock, the struck greens and the moves. The
 * other cancels it before the tap and checks that nothing changed.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class BoosterTests : Match3Scene
{
	/// <summary>The player's tap on a slot (press, then release a frame later).</summary>
	static void Tap(Slot slot)
	{
		// Turns the slot's world position into a screen point through the game camera, so the
		// press lands on it; each step is one 1/30 s frame.
		Vector3 point = GameCamera.camera.WorldToScreenPoint(slot.transform.position);
		Input.HostSetMouse(point, true);
		EngineHost.Frame(1 / 30f);
		Input.HostSetMouse(point, false);
		EngineHost.Frame(1 / 30f);
	}

	[Fact]
	public void AFireworkOnATappedChipStrikesItsColourAndTakesOneFromTheStock()
	{
		Play(LevelAssistant.main.LoadDesignFromResources("Level1.xml"));
		boosters.AddBooster("FireworkBooster", 2);
		var finished = new List<string>();
		BoosterAssistant.main.onBoosterFinish.Subscribe(finished.Add);
		var greens = Slot.all.Values.Where(s => s.chip.colored.color == ItemColor.Green).Select(s => s.chip).ToList();

		boosters.TryToRunBooster("FireworkBooster");
		EngineHost.Run(0.2f);
		Tap(At(0, 0));
		EngineHost.Run(3f);

		Assert.Equal(new[] { "FireworkBooster" }, finished);
		Assert.Equal(1, boosters.GetBoosterCount("FireworkBooster"));
		Assert.All(greens, chip => Assert.True(chip == null, "a green chip was not struck"));
		Assert.Equal(0, SessionInfo.current.burnedMoves);
	}

	[Fact]
	public void ABoosterCancelledBeforeItsTargetKeepsTheStock()
	{
		Play(LevelAssistant.main.LoadDesignFromResources("Level1.xml"));
		boosters.AddBooster("FireworkBooster", 2);
		IChip green = At(0, 0).chip;

		boosters.TryToRunBooster("FireworkBooster");
		EngineHost.Run(0.2f);
		Assert.True(boosters.IsBoosterActive("FireworkBooster"));
		boosters.CancelBooster();
		Tap(At(0, 0));
		EngineHost.Run(3f);

		Assert.Equal(2, boosters.GetBoosterCount("FireworkBooster"));
		Assert.Same(green, At(0, 0).chip);
		Assert.False(boosters.IsBoosterActive("FireworkBooster"));
	}
}
