using System;
using System.IO;
using System.Threading;
using Common.Managers;
using UnityEngine;
using Xunit;

/// <summary>
/// The pieces of the game's first scene that the shared-code tests need, built by hand: a
/// ManagersContainer holding a ConnectionInfoManager, a CanvasManager and the given managers,
/// configured while inactive and then switched on, as a loaded scene is.
/// </summary>
static class CommonScene
{
	/// <summary>A fresh world; PlayerPrefs in a new folder unless keepPrefs (a restart of the game).</summary>
	public static void Reset(bool keepPrefs = false)
	{
		if (!keepPrefs)
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "t-common-" + Guid.NewGuid().ToString("N")));
		EngineHost.Reset();
		SharedState.readyToUpdate = false;
	}

	/// <summary>Deletes a data folder; the game unpacks downloaded levels into it on a worker thread that may still run.</summary>
	public static void DeleteDataFolder(string path)
	{
		for (int tries = 1; ; tries++)
		{
			try { Directory.Delete(path, true); return; }
			catch (IOException) when (tries < 50) { Thread.Sleep(100); }
		}
	}

	/// <summary>A loopback address nothing listens on: the server is unreachable.</summary>
	public const string Offline = "http://127.0.0.1:9";

	public static GameObject Managers(string homeUrl, params Type[] managers)
	{
		new GameObject("CorutineProvider").AddComponent<CorutineProvider>();
		var go = new GameObject("Managers");
		go.SetActive(false);
		var connection = go.AddComponent<ConnectionInfoManager>();
		connection.gameName = "home-design";
		connection.homeURL = homeUrl;
		go.AddComponent<CanvasManager>().canvas = new GameObject("Canvas").AddComponent<Canvas>();
		foreach (Type manager in managers) go.AddComponent(manager);
		go.AddComponent<ManagersContainer>();
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// A new player's way from the home screen into the first room, as the program's commands make it:
	/// the tutorial buys the sofa with the starting coins and tries the table (no money), up to its
	/// minigame button.
	/// </summary>
	public static void ThroughTheTutorialIntoTheRoom(GameScene scene)
	{
		Assert.True(RunUntil(() => scene.stateMachine.currentState is States.LevelChooser), "no home screen");
		Program.Click(scene, "enterLevel");
		Assert.True(RunUntil(() => scene.stateMachine.currentState is States.Gameplay), "the room did not open");
		Program.Click(scene, "button");
		Program.Click(scene, "okButton");
		Program.Click(scene, "button");
	}

	/// <summary>Runs frames of 1/30 s until done, for at most that many seconds of game time; false on timeout.</summary>
	public static bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		for (int frames = (int)(seconds * 30); !done(); frames--)
		{
			if (frames <= 0) return false;
			EngineHost.Frame(1f / 30f);
		}
		return true;
	}
}
