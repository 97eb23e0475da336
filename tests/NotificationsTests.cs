using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Managers;
using Common.Utils;
using States;
using Xunit;

/// <summary>
/// Push notifications (OneSignal over its stand-in): a lost level schedules the lives reminder for
/// when the lives are full again, opening it is counted on the stats route, and the lives go as a tag.
/// </summary>
public class NotificationsTests : StartedGame
{
	[Fact]
	public void ALostLevelSchedulesTheLivesReminderAndOpeningItIsCounted()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Manager.Get<TutorialManager>().Skip();
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		Program.Run(1f);
		Program.Click(scene, "minigameBtn");
		Program.Click(scene, "mainButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Minigame), "the level did not start");
		// Quit the level, and leave it from the retry screen: lost.
		Program.Click(scene, "quitMinigameBtn");
		Program.Click(scene, "mainButton");
		Program.Click(scene, "cancelButton");
		Assert.True(CommonScene.RunUntil(() => OneSignal.Posted.Count == 1), "no notification scheduled");

		var energy = Manager.Get<EnergyManager>();
		Assert.Equal(energy.GetMaxEnergy() - 1, energy.currentEnergy.Value);
		Assert.Equal(energy.currentEnergy.Value.ToString(), OneSignal.Tags["player.energy"]);
		Dictionary<string, object> posted = OneSignal.Posted[0];
		DateTime sendAfter = DateTime.Parse((string)posted["send_after"], CultureInfo.InvariantCulture);
		DateTime expected = DateTime.Now.AddSeconds(energy.GetRecoveryTime());
		Assert.InRange(sendAfter, expected.AddMinutes(-1), expected.AddMinutes(1));

		OneSignal.OpenNotification(new OSNotificationOpenedResult
		{
			notification = new OSNotification { payload = new OSNotificationPayload
			{
				notificationID = "opened-1",
				additionalData = new Dictionary<string, object> { { "notification_group", "energy.notification" } }
			} }
		});
		string player = PlayerId.GetId();
		Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3notificationClicked" && (string)s["notification_id"] == "opened-1")), "the opening was not counted");
	}
}
