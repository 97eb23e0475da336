using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Common.Managers;
using Common.Utils;
using GameServer;
using States;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

/// <summary>
/// The Christmas event, its lobby and days, live-ops and the server's time through the start
/// (GameScene), for a returning player whose data the server stand-in restores at the first run.
/// The event's dates are those of the shipped asset (December 2026 to 6 January 2027), the live-op's
/// those of the server's data (December 2026 and January 2027): the lobby opens within them.
/// </summary>
public class EventsTests : ServedGame
{
	[Fact]
	public void BelowTheRequiredLevelAPopupSaysSoOtherwiseTheLobbyShowsTheDaysTheChestAndTheSlider()
	{
		Boot(23);
		EnterEventRoom();
		Assert.IsType<GenericPopup>(scene.stateMachine.currentState);
		Assert.Contains("Beat level 24 to pass", Program.Screen(scene.canvas.transform));
		Program.Click(scene, "mainButton");

		Manager.Get<MinigameManager>().OnSuccess();
		Program.Click(scene, "enterLevel");
		Program.Run(2f);

		Assert.IsType<EventLobbyState>(scene.stateMachine.currentState);
		EventList eventList = Manager.Get<EventManager>().eventList;
		Assert.True(eventList.startDate < eventList.endDate, "the event starts after it ends");
		EventDayRepresentation[] days = Lobby().days;
		Assert.Equal(7, days.Length);
		// Day 1 is open; day 2 can be bought or waited for; the others are locked.
		Assert.True(days[0].selected.activeSelf);
		Assert.False(days[0].unlockButton.gameObject.activeSelf);
		Assert.True(days[1].unlockButton.gameObject.activeSelf && days[1].timer.activeSelf);
		Assert.False(days[2].unlockButton.gameObject.activeSelf || days[2].timer.activeSelf);
		Assert.True(Lobby().eventChestPanel.eventChest.gameObject.activeSelf);
		Assert.Equal(0f, Lobby().progressSlider.slider.value);
		// Its tiles show it: the open day's gift, the next day's timer and price, the others' locks.
		string screen = Program.Screen(scene.canvas.transform);
		Assert.Contains("openGiftText \"OPEN GIFT\"", screen);
		Assert.Contains("          timerText \"", screen);
		Assert.Contains("price \"2000\"", screen);
		Assert.Contains("lockIcon [image lock]", screen);
	}

	[Fact]
	public void AWonDayIsDoneAndSavedTheNextDayOpensByTheClockAndALossLeadsToTheRetryPath()
	{
		Boot(24);
		Assert.True(CommonScene.RunUntil(() => Manager.Get<LiveOpsManager>().GetActiveLiveOps().Length == 1), "no live-op");
		EnterEventRoom();
		EventData data = Manager.Get<EventManager>().currentEventData;

		PlayDay();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "the day was not won");
		Program.Click(scene, "continueButton");
		Assert.IsType<ChestPopup>(scene.stateMachine.currentState);
		Assert.Equal(new[] { 0 }, data.daysFinished);
		Assert.Equal(1f, Lobby().progressSlider.slider.value);
		Assert.Contains("\"daysFinished\":[0]", PlayerPrefs.GetString("event.data.events"));
		Assert.True(CommonScene.RunUntil(() => (server.GetPlayerData(player).events ?? "").Contains("\"daysFinished\":[0]")), "not saved on the server: " + server.GetPlayerData(player).events);
		// The chest opens and closes, then the first win's offer is closed.
		Program.Click(scene, "mainButton");
		Program.Run(6f);
		Program.Click(scene, "closeButton");
		Assert.IsType<EventLobbyState>(scene.stateMachine.currentState);

		// A first start on 30 November: the next day's timer runs out across the month's end, and so
		// on, a day a frame, until every day is open.
		data.dateUnlocked = new DateTime(2026, 11, 30, 12, 0, 0);
		Program.Run(1f);
		Assert.Equal(7, data.daysUnlocked.Count);

		// Day 2 has one move: out of moves, no moves bought, the event's points at stake, no retry.
		Lobby().days[1].button.onClick.Invoke();
		PlayDay();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is OutOfMovesState), "moves did not run out");
		Program.Click(scene, "cancelButton");
		Assert.IsType<DontGiveUpState>(scene.stateMachine.currentState);
		Assert.Contains("Keep event points", Program.Screen(scene.canvas.transform));
		Program.Click(scene, "cancelButton");
		Program.Run(1f);
		Assert.IsType<RetryState>(scene.stateMachine.currentState);
		Program.Click(scene, "cancelButton");
		Assert.IsType<EventLobbyState>(scene.stateMachine.currentState);
		Assert.DoesNotContain(1, data.daysFinished);
	}

	[Fact]
	public void ALockedDayIsBoughtForDiamondsAndSavedWithThemAndTooFewDiamondsBuyNothing()
	{
		Boot(24);
		EnterEventRoom();
		EventData data = Manager.Get<EventManager>().currentEventData;
		CurrencyManager currency = Manager.Get<CurrencyManager>();

		Program.Click(scene, "unlockButton");
		Assert.IsNotType<EventLobbyState>(scene.stateMachine.currentState);
		Assert.DoesNotContain(1, data.daysUnlocked);
		Assert.Equal(5, currency.hardCurrency.Value);
		Manager.Get<StateMachineManager>().PopState();
		Program.Run(1f);

		currency.AddHardCurrency(2000);
		Program.Click(scene, "unlockButton");
		Assert.Contains(1, data.daysUnlocked);
		Assert.True(Lobby().days[1].selected.activeSelf);
		Assert.Equal(5, currency.hardCurrency.Value);
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(player).hc == "5" && server.GetPlayerData(player).events.Contains("\"daysUnlocked\":[0,1]")),
			"not saved on the server: " + server.GetPlayerData(player).hc + " " + server.GetPlayerData(player).events);
	}

	[Fact]
	public void TheLastDayWonGivesTheDioramaThatUnlocksTheEventsRoom()
	{
		// Six days done, unlocked from 1 December: entering the lobby unlocks the last day, not one past it.
		Boot(24, "[{\"eventName\":\"Christmas\",\"days\":7,\"unlocked\":true,\"rewardConsumed\":false,\"dateUnlocked\":\"2026/12/01T10:00:00\","
			+ "\"daysUnlocked\":[0,1,2,3,4,5],\"daysFinished\":[0,1,2,3,4,5]}]");
		LevelData room = Manager.Get<LevelManager>().GetLevel(3);
		Assert.False(room.IsUnlocked());
		EnterEventRoom();
		EventData data = Manager.Get<EventManager>().currentEventData;
		Assert.Equal(6, data.daysUnlocked.Max());

		PlayDay();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is MinigameWin), "the day was not won");
		Program.Click(scene, "continueButton");
		Assert.IsType<GetDioramaState>(scene.stateMachine.currentState);
		Program.Click(scene, "tapButton");

		Assert.True(data.rewardConsumed);
		Assert.True(room.IsUnlocked());
		Assert.True(CommonScene.RunUntil(() => server.GetPlayerData(player).events.Contains("\"rewardConsumed\":true")), "not saved on the server");
	}

	[Fact]
	public void TheServersLiveOpSchedulesItsNotificationShowsItsIconCountsCoinsAndItsRewardIsClaimedOnce()
	{
		Boot(24);
		LiveOpsManager liveOps = Manager.Get<LiveOpsManager>();
		Assert.True(CommonScene.RunUntil(() => liveOps.GetActiveLiveOps().Length == 1), "no live-op");
		LiveOp liveOp = liveOps.liveOps.Single();
		// Its notification, in its own group, is scheduled for its start.
		Assert.True(CommonScene.RunUntil(() => server.GetNotifications().Any(n => (string)n["data"]["notification_group"] == liveOp.uiq)), "no notification for the live-op");
		DateTime sendAfter = DateTime.Parse((string)server.GetNotifications().Single()["send_after"], CultureInfo.InvariantCulture);
		Assert.InRange(sendAfter, liveOp.start.AddMinutes(-1), liveOp.start.AddMinutes(1));
		CurrencyManager currency = Manager.Get<CurrencyManager>();
		currency.AddCurrency(60);
		currency.AddCurrency(50);
		Assert.Equal(110, liveOp.currentCount);

		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LiveOpClaimRewardState), "no reward to claim");
		Assert.Equal("Winter Coins", UnityEngine.Object.FindObjectOfType<LiveOpClaimRewardStateConnector>().textName.text);
		// A second tap before the popup has hidden claims nothing more.
		UnityEngine.Object.FindObjectOfType<LiveOpClaimRewardStateConnector>().claim.OnPointerClick(null);
		Program.Click(scene, "claim");
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);
		Assert.Equal(25, currency.hardCurrency.Value);
		Assert.True(liveOp.rewards[0].claimed);
		Assert.False(liveOp.rewards[1].claimed);
		Assert.Null(liveOps.GetLiveOpToClaim());

		// The room's icon opens the live-op's screen: its name, description, progress and tiers.
		UnityEngine.Object.FindObjectOfType<LiveOpIcon>().button.onClick.Invoke();
		Program.Run(1f);
		Assert.IsType<LiveOpRewardState>(scene.stateMachine.currentState);
		LiveOpRewardConnector screen = UnityEngine.Object.FindObjectOfType<LiveOpRewardConnector>();
		Assert.Equal(110f, screen.slider.value);
		Assert.Equal("Winter Coins", screen.headerText.text);
		Assert.Equal("Earn coins this winter to win diamonds, boosters and unlimited lives.", screen.text.text);
	}

	[Fact]
	public void AFurnitureLiveOpCountsAPieceBoughtInTheRoomAndFliesToItsIcon()
	{
		Boot(24);
		LiveOpsManager liveOps = Manager.Get<LiveOpsManager>();
		Assert.True(CommonScene.RunUntil(() => liveOps.GetActiveLiveOps().Length == 1), "no live-op");
		LiveOp liveOp = liveOps.liveOps.Single();
		liveOp.type = "FurniturePlaced";
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");

		Program.Click(scene, "button");
		Program.Click(scene, "okButton");
		Assert.Equal(1, liveOp.currentCount);
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}

	[Fact]
	public void TheTimeComesFromTheServerStandInThroughTheOutsideAddress()
	{
		Boot(1);
		TimeManager time = Manager.Get<TimeManager>();
		Assert.True(CommonScene.RunUntil(() => time.now.HasValue), "no time");
		Assert.Contains(server.Requests, request => request.StartsWith("GET /ext/google.com/"));
		Assert.InRange((time.GetCurrentTime() - DateTime.UtcNow).TotalMinutes, -1, 1);
	}

	[Fact]
	public void ALiveOpWhoseIconIsNotLoadedIsNotReady()
	{
		var liveOp = new LiveOp { iconPath = "icon", graphicPath = "graphic", representationPath = "representation", rewards = new List<LiveOpRewards>() };
		var loaded = new Dictionary<string, Sprite> { { "graphic", null }, { "representation", null } };
		Assert.False(LiveOp.HasReadyResources(liveOp, loaded));
		loaded["icon"] = null;
		Assert.True(LiveOp.HasReadyResources(liveOp, loaded));
	}

	/// <summary>
	/// A returning player: past the tutorial, at that main level, with 5 diamonds and the given event
	/// progress on the server; the start runs until the home screen shows with them applied.
	/// </summary>
	void Boot(int level, string events = null)
	{
		server.PushPlayerData(player, new PlayerRecord { sc = "600", hc = "5", minigame_progress = level.ToString(), tutorial = "true", events = events });
		scene = new GameScene();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser
			&& Manager.Get<MinigameManager>().currentData.currentLevel == level && PlayerPrefs.GetInt("event.data.valid", 0) == 1), "no home screen");
	}

	/// <summary>The home screen's play button on the event's room, the last one.</summary>
	void EnterEventRoom()
	{
		for (int i = 0; i < 3; i++)
		{
			Program.Click(scene, "nextLevel");
			Program.Run(2f);
		}
		Program.Click(scene, "enterLevel");
		Program.Run(2f);
	}

	/// <summary>The lobby's play button, the booster popup's, then the swap that wins the event's first and last days.</summary>
	void PlayDay()
	{
		Program.Click(scene, "playButton");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame && SessionInfo.current.rule.GetMode() == PlayingMode.Wait), "the day's level did not start");
		Program.Run(1f);
		Program.Swap(2, 3, "right");
	}

	static EventLobbyStateConnector Lobby()
	{
		return UnityEngine.Object.FindObjectOfType<EventLobbyStateConnector>();
	}
}
