using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start as the program makes it (GameScene, with its own server stand-in), in a data folder of
/// its own that goes with the test.
/// </summary>
public abstract class StartedGame : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
	protected GameScene scene;

	protected StartedGame()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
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

	public void Dispose()
	{
		scene.Dispose();
		EngineHost.Reset();
		CommonScene.DeleteDataFolder(dataPath);
	}
}
