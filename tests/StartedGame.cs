using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start as the program makes it (GameScene, with its own server stand-in), in a data folder of
/// its own that goes with the test and is kept across restarts, with the rooms GAME_ROOMS names when
/// given (e.g. the canvas room "loft").
/// </summary>
public abstract class StartedGame : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	protected GameScene scene;

	protected StartedGame(string rooms = null)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_ROOMS", rooms);
		EngineHost.Reset();
		scene = new GameScene();
	}

	/// <summary>A restart of the game: a new start (with its own server stand-in) on the same data folder.</summary>
	protected void Restart()
	{
		scene.Dispose();
		EngineHost.Reset();
		scene = new GameScene();
	}

	/// <summary>What the screen shows now, as the start's screen command prints it.</summary>
	protected string Screen()
	{
		return Program.Screen(scene.canvas.transform);
	}

	public void Dispose()
	{
		scene.Dispose();
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("GAME_ROOMS", null);
		CommonScene.DeleteDataFolder(dataPath);
	}
}
