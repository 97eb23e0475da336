using System;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Managers.States;
using States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start as the program makes it (GameScene, with its own server stand-in): boot to the home
/// screen, the version check that opens the update screen, the end at Application.Quit, and the
/// server's time.
/// </summary>
public class StartTests : StartedGame
{
	[Fact]
	public void BootReachesTheHomeScreenWithTheRoomTitleFromTheServerAndAPlayButton()
	{
		Assert.True(CommonScene.RunUntil(() => Top() is LevelChooser && Title() == "Living Room"), "no home screen with the room's title");

		Button play = Find<Button>("enterLevel");
		Assert.True(play.isActiveAndEnabled && play.interactable);
	}

	[Theory]
	[InlineData("4", true)]
	[InlineData("3", false)]
	public void AServerVersionAboveTheGamesOpensTheUpdateScreenWhoseButtonOpensTheStore(string serverVersion, bool update)
	{
		scene.server.SetVersion("android", serverVersion);
		// The home screen asks for the version as the first screen did; boot settles on one screen or the other.
		Assert.True(CommonScene.RunUntil(() => Top() is UpdateState || (Top() is LevelChooser && Title() != null)));
		CommonScene.RunUntil(() => false, 0.5f);

		Assert.Equal(update, Top() is UpdateState);
		if (update)
		{
			Find<Button>("button").OnPointerClick(null);
			Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier, EngineHost.Logs);
		}
	}

	[Fact]
	public void DeleteAllPrefsEndsTheStartAndTheNextStartIsANewPlayer()
	{
		Assert.True(CommonScene.RunUntil(() => Top() is LevelChooser), "no home screen");
		DeveloperModeBehaviour.get.isDeveloper = true;
		Manager.Get<TutorialManager>().Skip();
		Manager.Get<CurrencyManager>().AddCurrency(100);
		Program.Run(0.1f);

		Program.Click(scene, "deleteAllPrefs");
		// The start runs no frame after the quit, so nothing (a new player id first) is saved over the wiped prefs.
		Program.Run(10f);
		Assert.False(PlayerPrefs.HasKey("player.id"));

		Restart();
		Assert.True(CommonScene.RunUntil(() => Top() is LevelChooser), "no home screen after the restart");
		Assert.Equal(TutorialEnum.DialogZoom, Manager.Get<TutorialManager>().GetStep());
		Assert.Equal(600, Manager.Get<CurrencyManager>().currency.Value);
	}

	[Fact]
	public void TheServersTimeRunsOnWhenAPollFails()
	{
		TimeManager time = Manager.Get<TimeManager>();
		Assert.True(CommonScene.RunUntil(() => time.now.HasValue), "no time from the server");
		DateTime before = time.GetCurrentTime();

		// The server goes away: the next poll (every 80 s) fails, and the time goes on from the last answer.
		scene.server.Stop();
		Program.Run(90f);
		Assert.InRange(time.GetCurrentTime(), before.AddSeconds(85), before.AddSeconds(95));
	}

	State Top()
	{
		return scene.stateMachine.currentState;
	}

	string Title()
	{
		TMP_Text title = Find<TMP_Text>("levelTitle");
		return title == null ? null : title.text;
	}

	/// <summary>The component T of the active object of that name under the canvas.</summary>
	T Find<T>(string name) where T : Component
	{
		return scene.canvas.GetComponentsInChildren<T>().FirstOrDefault(c => c.gameObject.name == name);
	}
}
