using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Managers;
using Common.Utils;
using Newtonsoft.Json.Linq;
using States;
using Xunit;

/// <summary>
/// Push notifications (OneSignal over its stand-in): a lost level schedules the lives reminder for
/// when the lives are full again, a second loss cancels it for a new one, opening it is counted on the
/// stats route, and the lives go as a tag.
/// </summary>
public class NotificationsTests : StartedGame
{
	[Fact]
	public void ALostLevelSchedulesTheLivesReminderASecondReschedulesItAndOpeningItIsCounted()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Manager.Get<TutorialManager>().Skip();
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		Program.Run(1f);
		LoseALevel();
		Assert.True(CommonScene.RunUntil(() => Reminders().Count == 1), "no notification scheduled");
		string first = (string)Reminders()[0]["id"];

		// A second loss, on a device in Tokyo: the first reminder is cancelled (and counted so), the
		// new one is for two lives, sent with its zone so that it comes at the same instant anywhere.
		string zone = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		TimeZoneInfo.ClearCachedData();
		string player = PlayerId.GetId();
		try
		{
			LoseALevel();
			Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3notificationCanceled" && (string)s["notification_id"] == first && (int)s["gold"] == Gold())), "the first reminder was not cancelled with the balances");
			Assert.True(CommonScene.RunUntil(() => Reminders().Count == 1 && (string)Reminders()[0]["id"] != first), "no second reminder");
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
		var energy = Manager.Get<EnergyManager>();
		Assert.Equal(energy.GetMaxEnergy() - 2, energy.currentEnergy.Value);
		Assert.Equal(energy.currentEnergy.Value.ToString(), OneSignal.Tags["player.energy"]);
		DateTimeOffset sendAfter = DateTimeOffset.Parse((string)Reminders()[0]["send_after"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
		DateTimeOffset expected = DateTimeOffset.UtcNow.AddSeconds(energy.GetRecoveryTime() * 2);
		Assert.InRange(sendAfter, expected.AddMinutes(-1), expected.AddMinutes(1));

		OneSignal.OpenNotification(new OSNotificationOpenedResult
		{
			notification = new OSNotification { payload = new OSNotificationPayload
			{
				notificationID = "opened-1",
				additionalData = new Dictionary<string, object> { { "notification_group", "energy.notification" } }
			} }
		});
		Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3notificationClicked" && (string)s["notification_id"] == "opened-1" && (int)s["gold"] == Gold())), "the opening was not counted with the balances");
	}

	int Gold()
	{
		return Manager.Get<CurrencyManager>().currency.Value;
	}

	/// <summary>The lives reminders the server holds (posted, not cancelled).</summary>
	List<JObject> Reminders()
	{
		return scene.server.GetNotifications().Where(n => (string)n["data"]["notification_group"] == "energy.notification").ToList();
	}

	/// <summary>A level started from the room, quit and left from the retry screen: lost.</summary>
	void LoseALevel()
	{
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "the level did not start");
		Program.Click(scene, "quitMinigameBtn");
		Program.Click(scene, "mainButton");
		Program.Click(scene, "cancelButton");
	}
}
