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

		// A second loss: the first reminder is cancelled (and counted so), the new one is for two lives.
		LoseALevel();
		string player = PlayerId.GetId();
		Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3notificationCanceled" && (string)s["notification_id"] == first)), "the first reminder was not cancelled");
		Assert.True(CommonScene.RunUntil(() => Reminders().Count == 1 && (string)Reminders()[0]["id"] != first), "no second reminder");
		var energy = Manager.Get<EnergyManager>();
		Assert.Equal(energy.GetMaxEnergy() - 2, energy.currentEnergy.Value);
		Assert.Equal(energy.currentEnergy.Value.ToString(), OneSignal.Tags["player.energy"]);
		DateTime sendAfter = DateTime.Parse((string)Reminders()[0]["send_after"], CultureInfo.InvariantCulture);
		DateTime expected = DateTime.Now.AddSeconds(energy.GetRecoveryTime() * 2);
		Assert.InRange(sendAfter, expected.AddMinutes(-1), expected.AddMinutes(1));

		OneSignal.OpenNotification(new OSNotificationOpenedResult
		{
			notification = new OSNotification { payload = new OSNotificationPayload
			{
				notificationID = "opened-1",
				additionalData = new Dictionary<string, object> { { "notification_group", "energy.notification" } }
			} }
		});
		Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3notificationClicked" && (string)s["notification_id"] == "opened-1")), "the opening was not counted");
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
