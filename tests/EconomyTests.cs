/*
 * Each test starts the whole game against a test server set up first, plays it through Program's
 * clicks, swaps and frames, and checks balances, lives, shop states and what the server received.
 * Boot waits for the home screen, the downloaded model and an initialized store. Restart disposes
 * the scene and boots again, and the tests rely on PlayerPrefs and the server's player record
 * surviving it. PlayTheFirstLevel is shared setup: the tutorial path into the room and a one-swap
 * win. FakeStore.PayNextPurchase and AdNetwork.RewardedVideo.FailNextVideo are set just before a
 * click to decide how the store or the ad answers it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Utils;
using GameServer;
using States;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Coins, diamonds, lives, the shop and its purchases, offers, rewarded ads and chests, through the
/// start (GameScene) against a server stand-in set up first, played with the program's commands.
/// </summary>
public class EconomyTests : ServedGame
{
	CurrencyManager Currency { get { return Manager.Get<CurrencyManager>(); } }
	EnergyManager Energy { get { return Manager.Get<EnergyManager>(); } }
	/// <summary>
	/// A text dump of the canvas, searched for entries such as name "text" or name [button]; it is
	/// rebuilt on every read, so it always reflects the latest frame.
	/// </summary>
	string Screen { get { return Program.Screen(scene.canvas.transform); } }

	[Fact]
	public void TheRoomShowsTheBalancesAWonLevelPaysCoinsThatAreSavedAndSentAndOverspendingIsRefused()
	{
		Boot();
		// The starting balances are saved on the device only.
		Assert.DoesNotContain(server.Requests, r => r.Contains("setfullcurrency"));
		PlayTheFirstLevel();

		// The counters count up to the new balances.
		Assert.True(CommonScene.RunUntil(() => Screen.Contains("coinTextHolder \"100\"")), Screen);
		// The coin counter has reached 100; one more second lets the diamond counter finish
		// counting as well.
		Program.Run(1f);
		Assert.Contains("diamondTextHolder \"5\"", Screen);
		Assert.Equal(100, PlayerPrefs.GetInt("currency_value"));
		// The player record stays null until something is sent, hence the null-conditional; coins
		// arrive as the string "100".
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(player)?.sc == "100"), "coins not sent");

		// With 5 diamonds and 100 coins, asking for 6 diamonds or 101 coins is refused and changes
		// nothing, while exactly 5 diamonds succeeds and leaves 0, both on screen and in the saved
		// pref.
		Assert.False(Currency.TryToBuyHardCurrency(6));
		Assert.False(Currency.TryToBuyCurrency(101, false));
		Assert.True(Currency.TryToBuyHardCurrency(5));
		Program.Run(0.1f);
		Assert.Contains("diamondTextHolder \"0\"", Screen);
		Assert.Equal(100, Currency.currency.Value);
		Assert.Equal(0, PlayerPrefs.GetInt("hard_currency_value"));
	}

	[Fact]
	public void ALevelCostsALifeThatComesBackOnePerRefillPeriodAlsoAcrossARestartAndInfiniteEnergyCostsNone()
	{
		Boot();
		PlayTheFirstLevel();
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "level 2 did not start");
		// The first level's cost came back with its win, so starting level 2 takes the count from
		// 10 to 9.
		Assert.Equal(9, Energy.currentEnergy.Value);
		// Quitting and confirming leads back to the room, where the counter and the refill timer
		// are shown.
		Program.Click(scene, "quitMinigameBtn");
		Program.Click(scene, "mainButton");
		Program.Click(scene, "cancelButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "no way back to the room");
		Assert.Contains("energyCount \"9\"", Screen);
		Assert.Contains("energyTimer \"+1 in ", Screen);

		// A single 900 s frame refills the missing life; a second one leaves 10, because lives are
		// capped there.
		EngineHost.Frame(900f);
		Assert.Equal(10, Energy.currentEnergy.Value);
		EngineHost.Frame(900f);
		Assert.Equal(10, Energy.currentEnergy.Value);

		// Closed with 5 lives for 2000 s: two refill periods and part of a third have passed.
		Energy.currentEnergy.Value = 5;
		Energy.Save();
		// The save time is Unix seconds with a fraction, written with the invariant culture so the
		// decimal separator is a dot on any machine; subtracting 2000 dates the last save 2000 s
		// back, and the restart must turn 5 lives into 8.
		PlayerPrefs.SetString("energy_time", (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 - 2000).ToString(CultureInfo.InvariantCulture));
		Restart();
		Assert.True(CommonScene.RunUntil(() => Energy.currentEnergy.Value == 8), "lives after the restart: " + Energy.currentEnergy.Value);

		// An argument of 1f gives one hour: after 0.1 s the lives popup's timer floors to
		// 00:59:59, and a life spent meanwhile costs nothing.
		Energy.SetInfiniteEnergy(1f);
		Energy.DecreaseEnergy();
		Assert.Equal(10, Energy.currentEnergy.Value);
		scene.stateMachine.PushState<GetMoreLivesState>();
		Program.Run(0.1f);
		Assert.Contains("timer \"00:59:59\"", Screen);
		// One 3600 s frame runs past the hour's end, so the next DecreaseEnergy costs a real life
		// again.
		EngineHost.Frame(3600f);
		Assert.False(Energy.IsEnergyInfinite());
		Energy.DecreaseEnergy();
		Assert.Equal(9, Energy.currentEnergy.Value);
	}

	[Fact]
	public void TheShopListsThePackagesAtTheStoresPricesAndAPackageIsGrantedOnceOnlyWhenTheStorePays()
	{
		Boot();
		BookmarkShop.TryToOpenShop();
		Program.Run(0.1f);
		Assert.Contains("buyButton \"BUY $0.99\"", Screen);
		Assert.Contains("buyButton \"BUY $4.99\"", Screen);

		// The first tile is the 15-diamond pack: the store answers unpaid.
		Program.Click(scene, "buyButton");
		Program.Run(1f);
		// The balance stays at the 5 starting diamonds; the server still records the payment,
		// priced "99", and leaves it unclaimed.
		Assert.Equal(5, Currency.hardCurrency.Value);
		Payment refused = server.GetPayments(player).Single();
		Assert.Equal("99", refused.price);
		Assert.False(refused.claimed);

		// The flag covers only the next purchase, so every paid click in these tests sets it
		// again.
		FakeStore.PayNextPurchase = true;
		Program.Click(scene, "buyButton");
		Assert.True(CommonScene.RunUntil(() => Currency.hardCurrency.Value == 20), "not granted: " + Currency.hardCurrency.Value);
		// Twenty more seconds must not grant the pack a second time (still 20 diamonds, one
		// claimed payment), and the shop stays open afterwards.
		Program.Run(20f);
		Assert.Equal(20, Currency.hardCurrency.Value);
		Assert.Single(server.GetPayments(player), p => p.claimed);
		Assert.Equal(1, PlayerPrefs.GetInt("iapowned.hard.currency.01"));
		Assert.IsType<BookmarkShop>(scene.stateMachine.currentState);
	}

	[Fact]
	public void AStoreWithNoPriceForTheProductsKeepsTheShopClosedBehindTheNoInternetPopup()
	{
		// Package 0 is given a product id the store has no price for, so the shop cannot be built.
		server.SetSetting("iap.package.new.0", Newtonsoft.Json.Linq.JObject.Parse("{ 'iapIdentifier': 'unknown.pack', 'content': { 'HC': 15 } }"));
		Boot();
		BookmarkShop.TryToOpenShop();
		Program.Run(0.1f);
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
		Assert.Contains("headerText \"No connection\"", Screen);
	}

	[Fact]
	public void WithNoStoreTheNoDiamondsPopupsShopButtonShowsTheNoInternetPopupWhoseButtonClosesItBackToTheNoDiamondsPopup()
	{
		server.SetSetting("iap.package.new.0", Newtonsoft.Json.Linq.JObject.Parse("{ 'iapIdentifier': 'unknown.pack', 'content': { 'HC': 15 } }"));
		Boot();
		Manager.Get<ContentManager>().ShowNoDiamonds(b => { });
		Program.Run(0.1f);
		Program.Click(scene, "mainButton");
		Assert.Contains("headerText \"No connection\"", Screen);

		// The no-diamonds popup was switched off under it, so its hide never played: it shows again.
		Program.Click(scene, "mainButton");
		Program.Run(1f);
		Assert.DoesNotContain("No connection", Screen);
		Assert.Contains("headerText \"NO DIAMONDS\"", Screen);
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
	}

	[Fact]
	public void AnOfferpackAndTheDoubleOfferSellTheirPackagesThroughTheStore()
	{
		Boot();
		var offers = Manager.Get<OfferpackManager>();
		Assert.True(CommonScene.RunUntil(() => offers.GetActiveOfferpack().Any()), "no active offerpack");
		offers.TryShowOfferpack(offers.GetActiveOfferpack()[0], false);
		Program.Run(0.1f);
		Assert.Contains("buyOfferpack \"BUY $0.99\"", Screen);
		int crosses = Manager.Get<BoosterManager>().GetBoosterCount("CrossBooster");
		FakeStore.PayNextPurchase = true;
		Program.Click(scene, "buyOfferpack");
		// The offerpack adds 30 diamonds (5 to 35), infinite energy and two cross boosters, and
		// then leaves the active list.
		Assert.True(CommonScene.RunUntil(() => Currency.hardCurrency.Value == 35), "offerpack not granted");
		Assert.True(Energy.IsEnergyInfinite());
		Assert.Equal(crosses + 2, Manager.Get<BoosterManager>().GetBoosterCount("CrossBooster"));
		Assert.DoesNotContain("offerpack_welcome", Screen);
		Assert.True(CommonScene.RunUntil(() => !offers.GetActiveOfferpack().Any()), "a bought offerpack stays on offer");

		scene.stateMachine.PushState<DoubleOffer>();
		Program.Run(0.1f);
		Assert.Contains("header \"XMAS PACK!\"", Screen);
		Assert.Contains("buyButton \"BUY $4.99\"", Screen);
		FakeStore.PayNextPurchase = true;
		Program.Click(scene, "buyButton");
		// The double offer adds 30 more (35 to 65) and is then marked bought, so it is no longer
		// shown.
		Assert.True(CommonScene.RunUntil(() => Currency.hardCurrency.Value == 65), "double offer not granted");
		Assert.True(DoubleOffer.WasOfferBought());
		Assert.False(DoubleOffer.ShouldShowOffer(true));
	}

	[Fact]
	public void TheNoDiamondsPopupOpensTheBookmarkShopWhoseTabsScrollItsPages()
	{
		Boot();
		Manager.Get<ContentManager>().ShowNoDiamonds(b => { });
		Program.Run(0.1f);
		Assert.Contains("mainButton \"GO TO SHOP\"", Screen);
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is BookmarkShop), "no shop");

		Program.Click(scene, "livesTab");
		Program.Run(1f);
		var tabs = UnityEngine.Object.FindObjectsOfType<BookmarkButton>();
		BookmarkButton lives = tabs.Single(t => t.name == "livesTab");
		// After the scroll, the pages' parent sits at the lives tab's scroll position, which
		// differs from the offers tab's, so the pages really moved; the selected tab hides its
		// deselected overlay.
		Assert.Equal(lives.scrollPosition, lives.connectedPage.transform.parent.GetComponent<RectTransform>().anchoredPosition.x);
		Assert.NotEqual(tabs.Single(t => t.name == "offersTab").scrollPosition, lives.scrollPosition);
		Assert.False(lives.deselectedOverlay.activeSelf);
	}

	[Fact]
	public void ALifeGivenBackByAWinAndTheLivesOfInfiniteEnergyAreKeptOverARestart()
	{
		Boot();
		PlayTheFirstLevel();
		Restart();
		// A restart straight after the first win finds the full 10 lives.
		Assert.Equal(10, Energy.currentEnergy.Value);

		Energy.Clear();
		Energy.SetInfiniteEnergy(1f);
		Restart();
		Assert.Equal(10, Energy.currentEnergy.Value);
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		Program.Click(scene, "minigameBtn");
		// With lives left, the minigame button goes straight to the boosters popup instead of
		// asking for lives.
		Assert.IsType<PassiveBoostersPopup>(scene.stateMachine.currentState);
	}

	[Fact]
	public void WithNoLivesAWatchedAdGivesOneAndAFailedAdGivesNothingAndCloses()
	{
		Boot();
		PlayTheFirstLevel();
		// Emptying the lives makes the minigame button open the watch-ad popup.
		Energy.Clear();
		Program.Click(scene, "minigameBtn");
		Assert.Contains("mainButton \"WATCH AD\"", Screen);
		AdNetwork.RewardedVideo.FailNextVideo = true;
		Program.Click(scene, "mainButton");
		// The ad gets five seconds to report before it counts as failed.
		Assert.IsType<WatchAd>(scene.stateMachine.currentState);
		Program.Run(6f);
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);
		Assert.Equal(0, Energy.currentEnergy.Value);

		// This time the ad plays: it grants one life and opens the boosters popup, and running
		// past the five-second timeout does not close that popup.
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Program.Run(1f);
		Assert.Equal(1, Energy.currentEnergy.Value);
		Assert.IsType<PassiveBoostersPopup>(scene.stateMachine.currentState);
		Program.Run(6f);
		Assert.IsType<PassiveBoostersPopup>(scene.stateMachine.currentState);
	}

	[Fact]
	public void WithNoLivesAndTooFewDiamondsForTheRefillTheNoDiamondsPopupOpensTheShopOverTheRoom()
	{
		// The refill is priced in diamonds, and a new player has too few of them, so asking for it
		// shows the no-diamonds popup.
		server.SetSetting("extraenergy.type", "HC");
		Boot();
		PlayTheFirstLevel();
		Energy.Clear();
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.Contains("headerText \"NO DIAMONDS\"", Screen);

		Program.Click(scene, "mainButton");
		// The stack lists states top first: the shop sits directly on the room, and both popups
		// are gone.
		Assert.Equal("BookmarkShop Gameplay", string.Join(" ", Program.Stack(scene.stateMachine).Select(state => state.GetType().Name)));
		Program.Click(scene, "closeButton");
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);
		Assert.Contains("minigameBtn [button]", Screen);
	}

	[Fact]
	public void ALevelChestFillsWithWinsAndOpensInItsPopupGrantingItsRewardsOnce()
	{
		Boot();
		// Developer mode is what lets the levels below be won with winButton.
		DeveloperModeBehaviour.get.isDeveloper = true;
		PlayTheFirstLevel();
		// Levels 2 and 3 together with the first win make the 3 wins that fill the chest.
		for (int level = 2; level <= 3; level++)
		{
			Program.Click(scene, "minigameBtn");
			Program.Click(scene, "mainButton");
			Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "level " + level + " did not start");
			Program.Run(1f);
			Program.Click(scene, "winButton");
			Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "level " + level + " not won");
			Program.Click(scene, "continueButton");
			Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "no way back to the room");
		}
		Assert.Contains("progress \"3/3\"", Screen);
		int coins = Currency.currency.Value, diamonds = Currency.hardCurrency.Value;

		Program.Click(scene, "levelChest");
		Assert.Contains("mainButton \"CLAIM\"", Screen);
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the chest popup did not close");
		// The chest pays 100 coins and 5 diamonds, and the next chest needs 5 wins.
		Assert.Equal(coins + 100, Currency.currency.Value);
		Assert.Equal(diamonds + 5, Currency.hardCurrency.Value);
		Assert.Contains("progress \"0/5\"", Screen);

		// Opening an unfilled chest shows CONTINUE and grants nothing.
		Program.Click(scene, "levelChest");
		Assert.Contains("mainButton \"CONTINUE\"", Screen);
		Program.Click(scene, "mainButton");
		Program.Run(1f);
		Assert.Equal(coins + 100, Currency.currency.Value);
	}

	[Fact]
	public void AfterAPaidPurchaseATilesNextPurchaseThatGetsNoAnswerEndsItsWaitWithTheNoConnectionPopup()
	{
		Boot();
		BookmarkShop.TryToOpenShop();
		Program.Run(0.1f);
		FakeStore.PayNextPurchase = true;
		Program.Click(scene, "buyButton");
		FakeStore.PayNextPurchase = true;
		// Tile 0 adds 15 diamonds and tile 3 adds 20: 5 + 15 + 20 = 40.
		Program.Click(scene, "buyButton", 3);
		Assert.True(CommonScene.RunUntil(() => Currency.hardCurrency.Value == 40), "not granted: " + Currency.hardCurrency.Value);

		// With the server gone, a purchase's registration gets no answer: each tile's timeout ends the wait.
		server.Stop();
		// Tile 3 is bought a second time, while tile 1 is bought for the first time.
		foreach (int tile in new[] { 1, 3 })
		{
			Program.Click(scene, "buyButton", tile);
			Assert.Contains("Please wait", Screen);
			// Fifteen seconds is past the wait's timeout.
			Program.Run(15f);
			Assert.DoesNotContain("Please wait", Screen);
			Assert.Contains("headerText \"No connection\"", Screen);
			// Closes the no-connection popup before the next tile is tried.
			Program.Click(scene, "mainButton");
		}
	}

	[Fact]
	public void TheLivesShopShowsTheWholeLengthOfInfiniteLives()
	{
		// The length is in seconds: 135000 / 3600 = 37.5 hours.
		server.SetSetting("energy.infinite.time", 135000);
		Boot();
		scene.stateMachine.PushState<HPShop>();
		Program.Run(0.1f);
		Assert.Contains("infinityText \"37.5hrs\"", Screen);
		// The bookmark shop's lives tab shows it the same.
		scene.stateMachine.PopState();
		BookmarkShop.TryToOpenShop();
		Program.Run(0.1f);
		Assert.Contains("title \"37.5hrs\"", Screen);
	}

	[Fact]
	public void AModelRefreshedAfterADayLeavesOneStoreCheckEveryFiveMinutes()
	{
		Boot();
		// A single frame of one day passes the model's refresh time, and five more seconds let the
		// refresh finish.
		EngineHost.Frame(86400f);
		Program.Run(5f);
		Assert.True(Manager.Get<ModelManager>().timeToRefresh > Common.Utils.Misc.GetTimeStampDouble(), "the model was not refreshed");
		EngineHost.Logs.Clear();
		// 300 one-second frames make five minutes, and exactly one check log line means the
		// refresh left a single scheduled store check, not several.
		for (int i = 0; i < 300; i++)
			EngineHost.Frame(1f);
		Assert.Single(EngineHost.Logs, line => line.Contains("Next check in 300 sec"));
	}

	[Fact]
	public void TheEventLobbysDoubleOfferButtonOpensTheOfferOnceAfterTheLobbyCameBackTwice()
	{
		// Pushed before the boot, so the start loads a player on level 24 with 600 coins and the
		// tutorial done.
		server.PushPlayerData(player, new PlayerRecord { sc = "600", hc = "5", minigame_progress = "24", tutorial = "true" });
		Boot();
		Assert.True(CommonScene.RunUntil(() => Manager.Get<MinigameManager>().currentData.currentLevel == 24 && PlayerPrefs.GetInt("event.data.valid", 0) == 1), "no event data");
		// After three presses of nextLevel, enterLevel opens the event lobby, as the assertion
		// below requires.
		for (int i = 0; i < 3; i++)
			Program.Click(scene, "nextLevel");
		Program.Click(scene, "enterLevel");
		Program.Run(2f);
		Assert.IsType<EventLobbyState>(scene.stateMachine.currentState);

		// The offer shown once, then opened from the lobby's button: the lobby comes back after each.
		scene.stateMachine.PushState<DoubleOffer>();
		Program.Run(0.1f);
		Program.Click(scene, "closeButton");
		Program.Click(scene, "offerpack");
		Program.Click(scene, "closeButton");
		Program.Click(scene, "offerpack");
		// Only the top two states are compared: one offer over the lobby, not a second offer
		// stacked on the first.
		Assert.Equal("DoubleOffer EventLobbyState", string.Join(" ", Program.Stack(scene.stateMachine).Take(2).Select(state => state.GetType().Name)));
	}

	/// <summary>The start, until the home screen shows, the model has arrived and the store is set up.</summary>
	void Boot()
	{
		scene = new GameScene();
		// The store must be initialized too, or the shop tests would find no prices.
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser && Manager.Get<ModelManager>().modelDownloaded
			&& Manager.Get<IAPManager>().IsInitialized()), "no home screen");
	}

	void Restart()
	{
		// The old scene is disposed before the engine resets, and the new boot then reads the
		// prefs saved before it.
		scene.Dispose();
		EngineHost.Reset();
		Boot();
	}

	/// <summary>A new player's first level, as PlayFromStartTests plays it, back to the room with its counters shown.</summary>
	void PlayTheFirstLevel()
	{
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		// The tutorial's own path: buy the sofa, confirm, tap the table, then start the level.
		foreach (string button in new[] { "button", "okButton", "button", "minigameBtn", "mainButton" })
			Program.Click(scene, button);
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "the level did not start");
		Program.Run(1f);
		// Level 1 is won by this single swap.
		Program.Swap(2, 3, "right");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "the level was not won");
		Program.Click(scene, "continueButton");
		// The wait includes the coin counter, so a test can read the balances as soon as this
		// returns.
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay && Screen.Contains("coinTextHolder")), "no way back to the room");
	}
}
