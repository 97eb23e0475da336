using System;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Managers.States;
using States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start as the program makes it (GameScene, with its own server stand-in): boot to the home
/// screen, and the version check that opens the update screen.
/// </summary>
public class StartTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
	readonly GameScene scene;

	public StartTests()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		EngineHost.Reset();
		scene = new GameScene();
	}

	public void Dispose()
	{
		scene.Dispose();
		EngineHost.Reset();
		Directory.Delete(dataPath, true);
	}

	[Fact]
	public void BootReachesTheHomeScreenWithTheRoomTitleFromTheServerAndAPlayButton()
	{
		Assert.True(RunUntil(() => Top() is LevelChooser && Title() == "Living Room"), "no home screen with the room's title");

		Button play = Find<Button>("enterLevel");
		Assert.True(play.isActiveAndEnabled && play.interactable);
	}

	[Theory]
	[InlineData("4", true)]
	[InlineData("3", false)]
	public void AServerVersionAboveTheGamesOpensTheUpdateScreenWhoseButtonOpensTheStore(string serverVersion, bool update)
	{
		scene.server.SetVersion("android", serverVersion);
		Assert.True(RunUntil(() => Top() is LevelChooser && Title() != null));
		// Both screens so far have asked for the version; the answers come in.
		Assert.True(RunUntil(() => scene.server.Requests.Count(r => r.Contains("GetCurrentVersion")) == 2));
		RunUntil(() => false, 0.5f);

		// The next screen change (here: the URL changer opened and closed) checks the flag.
		Find<Button>("urlChanger").OnPointerClick(null);
		RunUntil(() => false, 0.2f);
		Find<Button>("closeBtn").OnPointerClick(null);
		RunUntil(() => false, 0.2f);

		Assert.Equal(update, Top() is UpdateState);
		if (update)
		{
			Find<Button>("button").OnPointerClick(null);
			Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier, EngineHost.Logs);
		}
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

	/// <summary>Runs frames until done (answers from the server take real time); false on timeout.</summary>
	static bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!done())
		{
			if (DateTime.UtcNow > end) return false;
			EngineHost.Frame(1f / 30f);
			Thread.Sleep(5);
		}
		return true;
	}
}
