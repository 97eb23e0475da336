/*
 * Drives the started game with Program.Click and Program.Type, checking the state machine's
 * current state and the shown components after each step. EnterRoom and OpenSettings take a test
 * from the home screen into the room and onto the settings screen, and Shown reads a named
 * component under the canvas. Some tests call Restart to check that the sound, music and language
 * choices survive a new start. Two tests switch developer mode on through
 * DeveloperModeBehaviour.get and then read requests or stats back from a server.
 */
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using GameServer;
using Newtonsoft.Json.Linq;
using States;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings screen of the room and what it opens (support, language), the URL changer of the
/// home screen and developer mode, through the start as a player uses them.
/// </summary>
public class SettingsTests : StartedGame
{
	[Fact]
	public void TheSoundToggleTurnsTheEffectsOffAndTheChoiceHoldsAfterARestart()
	{
		OpenSettings();
		Program.Click(scene, "sound");
		Assert.Equal(0f, AudioAssistant.main.sfxVolume);
		Assert.Equal("soundOffSprite", Shown<Button>("sound").image.sprite.name);
		// Music off and on again: back at full volume, unmuted.
		Program.Click(scene, "music");
		Program.Click(scene, "music");
		Assert.Equal(1f, AudioAssistant.main.musicVolume);
		Assert.False(AudioAssistant.main.mute);
		Program.Click(scene, "cancel");
		// Cancel leaves SettingsState and returns to Gameplay, the state beneath it on the stack.
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);

		// After the restart, sound stays off while music shows on, so each toggle's choice is kept
		// separately.
		Restart();
		OpenSettings();
		Assert.Equal("soundOffSprite", Shown<Button>("sound").image.sprite.name);
		Assert.Equal("soundOnSprite", Shown<Button>("music").image.sprite.name);
		Assert.Equal(0f, AudioAssistant.main.sfxVolume);
	}

	[Fact]
	public void SupportSendsTheTypedMessageWithTheMailAndAnUntouchedFormSendsNothing()
	{
		OpenSettings();
		Program.Click(scene, "support");
		Assert.IsType<FeedbackState>(scene.stateMachine.currentState);
		Program.Type("mail", "me@example.org");
		Program.Type("content", "The sofa is upside down");
		Program.Click(scene, "buttonSend");
		Assert.IsType<SettingsState>(scene.stateMachine.currentState);
		Assert.True(CommonScene.RunUntil(() => scene.server.GetFeedback().Count == 1), "no feedback received");
		var sent = scene.server.GetFeedback()[0];
		Assert.Equal("The sofa is upside down", sent["content"]);
		Assert.Equal("me@example.org", sent["mail"]);

		// The form's labels are only placeholders: sent untouched, nothing goes out.
		Program.Click(scene, "support");
		Program.Click(scene, "buttonSend");
		// A predicate that is never true just lets two seconds of play pass, giving a late
		// feedback time to arrive before the count is checked.
		CommonScene.RunUntil(() => false, 2f);
		Assert.Single(scene.server.GetFeedback());
	}

	[Fact]
	public void ATapInTheLanguageListSwitchesTheTextsOnScreenAndTheChoiceIsKept()
	{
		OpenSettings();
		Assert.Equal("Sound", Shown<TextMeshProUGUI>("soundText").text);
		Program.Click(scene, "language");
		// Exactly two languages are listed, each by its own name and in this order.
		Assert.Equal(new[] { "English", "Deutsch" }, scene.canvas.GetComponentsInChildren<LanguageRepresentation>().Select(l => l.text.text));
		Program.Click(scene, "Deutsch");
		Assert.Equal(SystemLanguage.German, Manager.Get<TranslationsManager>().currentLanguage);
		Program.Click(scene, "cancel");
		Assert.IsType<SettingsState>(scene.stateMachine.currentState);
		Assert.Equal("Ton", Shown<TextMeshProUGUI>("soundText").text);
		// The room's own texts follow: a life spent, its timer in German.
		Program.Click(scene, "cancel");
		Manager.Get<EnergyManager>().TryToUseEnergy();
		// One second of play lets the timer label be written before it is read.
		Program.Run(1f);
		Assert.StartsWith("+1 in ", Shown<TextMeshProUGUI>("energyTimer").text);

		Restart();
		// The home screen's level title comes up in German after the restart, so the language
		// choice was stored.
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Assert.Equal("Wohnzimmer", Shown<TextMeshProUGUI>("levelTitle").text);
	}

	[Fact]
	public void TheUrlChangerSavesAKeysAddressAndTheGameThenCallsIt()
	{
		Server other = Server.Start();
		try
		{
			DeveloperModeBehaviour.get.isDeveloper = true;
			Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
			// A tenth of a second of play lets the home screen react to the developer flag before
			// its buttons are clicked.
			Program.Run(0.1f);
			Program.Click(scene, "urlChanger");
			Program.Type("inputPart", "version");
			Program.Type("inputUrl", other.BaseUrl);
			// The key "version" is paired with the other server's address. updateBtn must then
			// show that address, and setMainUrlBtn makes it the URL returned for "model".
			Program.Click(scene, "setPartUrlBtn");
			Program.Click(scene, "updateBtn");
			Assert.Equal(other.BaseUrl, Shown<TextMeshProUGUI>("partUrl").text);
			Program.Click(scene, "setMainUrlBtn");
			Assert.Equal(other.BaseUrl, Manager.Get<ConnectionInfoManager>().GetUrl("model"));

			// Back on the home screen, its version check goes to the saved address.
			Program.Click(scene, "closeBtn");
			// Matching on the start of each request line lets any query string follow
			// GetCurrentVersion.
			Assert.True(CommonScene.RunUntil(() => other.Requests.Any(r => r.StartsWith("GET /Match/GetCurrentVersion"))), "the saved address was not called");
		}
		finally
		{
			// Stopped in finally, so a failing assert still shuts this extra server down.
			other.Stop();
		}
	}

	[Fact]
	public void DeveloperModeShowsTheDevelopersButtonsSendsItsStatAndTheRoomsDevButtonsOpenTheDeveloperSettings()
	{
		Manager.Get<TutorialManager>().Skip();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Program.Run(0.1f);
		// Checked before the flag is set, so the developer buttons seen afterwards come from
		// developer mode.
		Assert.DoesNotContain("deleteAllPrefs", Screen());
		DeveloperModeBehaviour.get.isDeveloper = true;
		Program.Run(0.1f);
		Assert.Contains("deleteAllPrefs [button]", Screen());
		EnterRoom();
		Assert.Contains("runDialogButton [button]", Screen());
		Program.Click(scene, "devSettings");
		Assert.IsType<DevSettings>(scene.stateMachine.currentState);
		Program.Click(scene, "closeButton");
		Assert.IsType<Gameplay>(scene.stateMachine.currentState);

		string player = Common.Utils.PlayerId.GetId();
		// The stat is sent asynchronously and looked up under this install's id; its gold must
		// equal the soft currency held now.
		Assert.True(CommonScene.RunUntil(() => scene.server.GetStats(player).Any(s => (string)s["serversideId"] == "match3devMode")), "no dev mode stat");
		JObject stat = scene.server.GetStats(player).First(s => (string)s["serversideId"] == "match3devMode");
		Assert.Equal(Manager.Get<CurrencyManager>().currency.Value, (int)stat["gold"]);
	}

	/// <summary>The room (tutorial skipped) and its settings button: the settings screen, once.</summary>
	void OpenSettings()
	{
		Manager.Get<TutorialManager>().Skip();
		EnterRoom();
		Program.Click(scene, "settings");
		// Program.Stack lists the current state first, so the settings screen sits directly on
		// Gameplay, pushed once.
		Assert.Equal(new[] { "SettingsState", "Gameplay" }, Program.Stack(scene.stateMachine).Select(s => s.GetType().Name));
	}

	void EnterRoom()
	{
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		// One second of play lets the room finish opening before the caller clicks in it.
		Program.Run(1f);
	}

	/// <summary>The active component of that type on the object of that name under the canvas.</summary>
	T Shown<T>(string name) where T : Component
	{
		// GetComponentsInChildren skips inactive objects by default, which keeps this to what is
		// shown, and First throws when nothing matches, failing the test at this point.
		return scene.canvas.GetComponentsInChildren<T>().First(c => c.gameObject.name == name);
	}
}
