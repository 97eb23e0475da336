using System;
using System.IO;
using Common.Utils;
using GameServer;
using UnityEngine;

/// <summary>
/// The start (GameScene) against a server stand-in of the test's own, set up first, in a data
/// folder of its own that goes with the test; the test starts the game when its server is ready.
/// </summary>
public abstract class ServedGame : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "served-" + Guid.NewGuid().ToString("N"));
	protected readonly Server server = Server.Start();
	/// <summary>This install's id, as the game makes it at its first start.</summary>
	protected readonly string player;
	protected GameScene scene;

	protected ServedGame()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		EngineHost.Reset();
		player = PlayerId.GetId();
	}

	public void Dispose()
	{
		scene?.Dispose();
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		EngineHost.Reset();
		if (Directory.Exists(dataPath)) CommonScene.DeleteDataFolder(dataPath);
	}
}
