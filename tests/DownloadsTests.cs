using System;
using System.IO;
using System.Linq;
using Common.Managers;
using GameServer;
using Newtonsoft.Json.Linq;
using States;
using UnityEngine;
using Xunit;

/// <summary>
/// The downloads from the server's files route, through the start against a server stand-in set up
/// first: the level pack (at most once a day, unpacked into the data folder, then read by the level
/// list) and the room bundles the model names (those the rooms reached allow, by priority).
/// </summary>
public class DownloadsTests : ServedGame
{
	[Fact]
	public void TheLevelPackIsUnpackedIntoTheDataFolderReadByTheLevelListAndFetchedOnceADay()
	{
		Boot();
		// Unpacking runs on a thread of its own: frames go on until the level list has read it.
		Assert.True(CommonScene.RunUntil(() => EngineHost.Logs.Any(l => l.EndsWith("LevelMap loaded from INTERNET")), 60f), "the downloaded level map was not read");
		Assert.True(File.Exists(Path.Combine(dataPath, "Levels", "levelMap.json")));
		Assert.True(File.Exists(Path.Combine(dataPath, "Levels", "Level1.xml")));

		// The same day, a new start does not fetch it again.
		scene.Dispose();
		Boot();
		Program.Run(1f);
		Assert.Single(server.Requests, r => r.StartsWith("GET /files/HomeDesign/Levels.tar.gz"));
	}

	[Fact]
	public void TheRoomBundlesTheRoomsReachedAllowAreFetchedByPriority()
	{
		server.SetSetting("download.rooms.configs", JArray.Parse(@"[
			{ 'roomReq': 0, 'bundleName': 'room2', 'files': [], 'version': 1, 'priority': 5 },
			{ 'roomReq': 9, 'bundleName': 'room3', 'files': [], 'version': 1, 'priority': 0 },
			{ 'roomReq': 0, 'bundleName': 'christmas', 'files': [], 'version': 1, 'priority': 1 } ]"));
		Boot();
		Assert.True(CommonScene.RunUntil(() => AssetBundleManager.instance.assetBundles.Count == 2), "the bundles were not fetched");
		Assert.Equal(new[] { "christmas", "room2" }, server.Requests.Where(r => r.StartsWith("GET /files/match/assetbundle/")).Select(r => r.Substring(r.LastIndexOf('/') + 1)));
	}

	[Fact]
	public void NoBundleIsFetchedWhileEveryRoomNeedsMoreRoomsThanReached()
	{
		server.SetSetting("download.rooms.configs", JArray.Parse("[ { 'roomReq': 9, 'bundleName': 'room3', 'files': [], 'version': 1, 'priority': 0 } ]"));
		Boot();
		Program.Run(1f);
		Assert.DoesNotContain(server.Requests, r => r.Contains("assetbundle"));
		Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
	}

	[Fact]
	public void ABundleMissingFromTheServerOrUnreadableIsPassedOverAndTheNextOneFetched()
	{
		// An empty file on the server stand-in: a download that is no bundle.
		string unreadable = Path.Combine(AppContext.BaseDirectory, "GameServerData", "files", "match", "assetbundle", "unreadable");
		File.WriteAllBytes(unreadable, new byte[0]);
		try
		{
			server.SetSetting("download.rooms.configs", JArray.Parse(@"[
				{ 'roomReq': 0, 'bundleName': 'missing', 'files': [], 'version': 1, 'priority': 0 },
				{ 'roomReq': 0, 'bundleName': 'unreadable', 'files': [], 'version': 1, 'priority': 1 },
				{ 'roomReq': 0, 'bundleName': 'room2', 'files': [], 'version': 1, 'priority': 2 } ]"));
			Boot();
			Assert.True(CommonScene.RunUntil(() => AssetBundleManager.instance.assetBundles.ContainsKey("room2")), "the bundle after them was not fetched");
		}
		finally
		{
			File.Delete(unreadable);
		}
	}

	/// <summary>The start, until the home screen shows and the model has arrived.</summary>
	void Boot()
	{
		EngineHost.Reset();
		scene = new GameScene();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser && Manager.Get<ModelManager>().modelDownloaded), "no home screen");
	}

	[Fact]
	public void ALevelPackAnsweredWithAnErrorStatusIsNotHandedOnToBeUnpacked()
	{
		Boot();
		var downloads = Manager.Get<LevelDownloadManager>();
		bool handedOn = false;
		var getData = typeof(LevelDownloadManager).GetMethod("GetData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		downloads.StartCoroutine((System.Collections.IEnumerator)getData.Invoke(downloads, new object[] { scene.serverUrl + "/files/HomeDesign/Missing.tar.gz", (Action<byte[]>)(bytes => handedOn = true) }));
		Program.Run(2f);
		Assert.Contains(server.Requests, r => r.StartsWith("GET /files/HomeDesign/Missing.tar.gz"));
		Assert.False(handedOn);
	}
}
