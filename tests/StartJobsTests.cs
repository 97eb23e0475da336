using System;
using System.IO;
using System.Linq;
using Common.Managers;
using Common.Utils;
using GameServer;
using Newtonsoft.Json.Linq;
using States;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The core jobs through the full start (GameScene) against a server stand-in set up
/// first: remote settings feed the modules, the cloud save restores, saves and yields to the
/// server's copy, and analytics reach the stats route.
/// </summary>
public class StartJobsTests : ServedGame
{
	[Fact]
	public void TheServersSettingsGiveTheNewPlayersStartingCurrencyAndTheStoresProducts()
	{
		server.SetSetting("currency.start", 1234);
		server.SetSetting("hard.currency.start", 17);
		server.SetSetting("iap.package.new.0", JObject.Parse("{ 'iapIdentifier': 'server.pack', 'inSmallStore': true, 'content': { 'HC': 15 } }"));
		FakeStore.Metadata["server.pack"] = new ProductMetadata("$4.99", "Pack", "", "USD", 4.99m);
		Boot();

		var currency = Manager.Get<CurrencyManager>();
		Assert.Equal(1234, currency.currency.Value);
		Assert.Equal(17, currency.hardCurrency.Value);
		Assert.True(CommonScene.RunUntil(() => Manager.Get<IAPManager>().IsInitialized()));
		Assert.Equal("$4.99", Manager.Get<IAPManager>().GetProductPrice("server.pack"));
	}

	[Fact]
	public void OnTheFirstRunThePlayersDataIsRestoredFromTheServer()
	{
		server.PushPlayerData(player, new PlayerRecord { sc = "4321", hc = "77", minigame_progress = "12" });
		Boot();

		var currency = Manager.Get<CurrencyManager>();
		Assert.True(CommonScene.RunUntil(() => currency.currency.Value == 4321), "currency not restored: " + currency.currency.Value);
		Assert.Equal(77, currency.hardCurrency.Value);
		Assert.Equal(12, Manager.Get<MinigameManager>().currentData.currentLevel);
	}

	[Fact]
	public void ACurrencyChangeIsSavedAndA205AnswerReplacesItWithTheServersCopy()
	{
		Boot();
		var currency = Manager.Get<CurrencyManager>();

		string saved = (currency.currency.Value + 100).ToString();
		currency.AddCurrency(100);
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(player)?.sc == saved), "not saved: " + server.GetPlayerData(player)?.sc);

		server.PushPlayerData(player, new PlayerRecord { sc = "9999", hc = "55" });
		currency.AddCurrency(1);
		Assert.True(CommonScene.RunUntil(() => currency.currency.Value == 9999), "server's copy not applied: " + currency.currency.Value);
		Assert.Equal(55, currency.hardCurrency.Value);
	}

	[Fact]
	public void TheFunnelEventOfTheFirstHomeScreenReachesTheStatsRouteOncePerInstall()
	{
		Boot();
		Assert.True(CommonScene.RunUntil(() => GameLoadedStats() == 1), "GAME_LOADED not received");

		// A second start of the same install raises it again, but it was sent already: after the
		// stats' send interval (5 s) nothing more has come.
		scene.Dispose();
		EngineHost.Reset();
		Boot();
		CommonScene.RunUntil(() => false, 6f);
		Assert.Equal(1, GameLoadedStats());
	}

	/// <summary>The start, until the home screen shows and the model has arrived.</summary>
	void Boot()
	{
		scene = new GameScene();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser && Manager.Get<ModelManager>().modelDownloaded), "no home screen");
	}

	int GameLoadedStats()
	{
		return server.GetStats(player).Count(IsGameLoaded);
	}

	static bool IsGameLoaded(JObject stat)
	{
		return (string)stat["serversideId"] == "match3StartFunnel" && (string)stat["action_type"] == "GAME_LOADED";
	}
}
