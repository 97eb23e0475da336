using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start as StartedGame makes it, in a data folder kept across restarts (a new GameScene on the
/// same PlayerPrefs), with the rooms GAME_ROOMS names when given (e.g. the canvas room "loft").
/// </summary>
public abstract class RestartableGame : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "restart-" + Guid.NewGuid().ToString("N"));
	protected GameScene scene;

	protected RestartableGame(string rooms = null)
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		Environment.SetEnvironmentVariable("GAME_ROOMS", rooms);
		EngineHost.Reset();
		scene = new GameScene();
	}

	/// <summary>The game quits and starts again on the same saved data (its server stand-in starts afresh).</summary>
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
