using System.IO;
using Common.Managers;
using UnityEngine;
using Xunit;

/// <summary>
/// Server addresses by key as the URL changer overrides them, and requests built from them.
/// </summary>
public class RequestTests
{
	[Fact]
	public void TheUrlChangerRedirectsOneKeyAndAFileIsFetchedFromTheAddressAsGiven()
	{
		CommonScene.Reset();
		var server = GameServer.Server.Start();
		try
		{
			CommonScene.Managers(CommonScene.Offline, typeof(StateMachineManager));
			new GameObject("UtilScript").AddComponent<UtilScript>().enabled = false;
			new GameObject("States").AddComponent<UrlChangerState>().uiPrefabResource = "UI/UrlChanger";

			// The developer types the server's address and the key "files", then saves it.
			Manager.Get<StateMachineManager>().PushState<UrlChangerState>(null);
			var changer = Manager.Get<CanvasManager>().canvas.GetComponentInChildren<UrlChangerConnector>();
			changer.inputUrl.text = server.BaseUrl + "/";
			changer.inputPart.text = "files";
			changer.setPartUrlBtn.onClick.Invoke();

			var connection = Manager.Get<ConnectionInfoManager>();
			Assert.Equal(server.BaseUrl, connection.GetUrl("files"));
			Assert.Equal(CommonScene.Offline, connection.GetUrl("model"));

			// The file's address comes from "files" with the path in the query; the file itself is
			// fetched from that address with the empty path.
			string body = null;
			CDNDownloader.DownloadFromCDN("offerpacks.json", www => body = www.text);
			Assert.True(CommonScene.RunUntil(() => body != null));

			Assert.Equal(new[] { "GET /DownloadFile/Path?filePath=offerpacks.json", "GET /files/offerpacks.json" }, server.Requests);
			Assert.Equal(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "GameServerData", "files", "offerpacks.json")), body);
		}
		finally
		{
			server.Stop();
		}
	}
}
