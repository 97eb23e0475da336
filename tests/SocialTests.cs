/*
 * Runs the game against each test's own server. The constructor sets a setting, EnterRoom starts a
 * GameScene, and OpenSocial and CreateAccount bring Alice onto the social screen. Other posts form
 * requests to the server's /social routes the way other players' games would, either to prepare
 * data before the start or to act while the game runs. Its answer text is also read to check
 * effects on the server. The helpers at the end read the screen through Unity's object search,
 * while Program.Run and CommonScene.RunUntil advance play until server replies show up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Common.Managers;
using Common.Managers.States;
using Common.Utils;
using GameServer;
using Newtonsoft.Json.Linq;
using SocialEngine;
using States;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Communities from the start (GameScene and its server stand-in): the room's social button, the
/// account, communities found, made, joined and left, the chat, lives asked for and given, the
/// inbox and the profile. The other players of a community are requests their games would make.
/// </summary>
public class SocialTests : ServedGame
{
	/// <summary>
	/// One client is shared by every test of the class; each Other call posts through it.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	/// <summary>
	/// Runs after ServedGame's constructor has started the server, and no game exists yet:
	/// EnterRoom creates it. Settings set here, or early in a test, therefore come before the
	/// start.
	/// </summary>
	public SocialTests()
	{
		// Communities open from the first level on this server.
		server.SetSetting("social.level.unlocked", 1);
	}

	[Fact]
	public void ANewPlayerMakesAnAccountThenACommunityWhoseDescriptionAndNameAreChecked()
	{
		// Bea and her community are on the server before Alice's game starts, so the list of best
		// communities holds exactly that one entry.
		Other("SetPlayer", "playerId", "bea", "name", "Bea", "avatarId", "1");
		Other("CreateCommunity", "playerId", "bea", "name", "Cozy Corner", "description", "Come in", "avatarId", "2");
		OpenSocial();

		Assert.NotNull(Shown<CreateAccountContent>());
		CreateAccount("Alice");
		Assert.Equal("Alice", Shown<SocialPanel>().avatarName.text);
		Assert.Equal(new[] { "Cozy Corner" }, Shown<SocialContentBestCommunities>().content.GetComponentsInChildren<CommunitySearch>().Select(row => row.text.text));

		Program.Click(scene, "createCommunityButton");
		Program.Type("communityNameText", "Cozy Corner");
		// 257 characters, one past the 256 the error names, typed with the same click order
		// CreateCommunity uses.
		Program.Type("communityDescriptionText", new string('d', 257));
		Program.Click(scene, "button");
		Program.Click(scene, "createCommunityButton");
		Assert.Contains("Description cannot be longer than 256 characters", Overlays());
		Program.Type("communityDescriptionText", "Ours");
		Program.Click(scene, "createCommunityButton");
		// The name check comes back from the server, so it is waited for, while the length error
		// above is shown without any play.
		Assert.True(CommonScene.RunUntil(() => Overlays().Contains("Community with given name already exists")), "a taken name was not refused");
		Program.Type("communityNameText", "Sunny Rooms");
		Program.Click(scene, "createCommunityButton");
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>()?.communityNameText.text == "Sunny Rooms"), "the community was not made");

		// Closed and opened again, the screen shows the player's community at once.
		Program.Click(scene, "closeButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the social screen did not close");
		Program.Click(scene, "socialButton");
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>()?.communityNameText.text == "Sunny Rooms"), "the player's community is not shown");
	}

	[Fact]
	public void BeforeItsLevelTheSocialButtonIsLocked()
	{
		// With the pre-unlock at level 1 and the unlock at 5, a new player sees fakeSocialButton
		// instead of a SocialButton, and tapping it names level 5.
		server.SetSetting("social.level.pre.unlocked", 1);
		server.SetSetting("social.level.unlocked", 5);
		EnterRoom();

		Assert.Null(Shown<SocialButton>());
		Program.Click(scene, "fakeSocialButton");
		Assert.Contains("You need to finish level 5 to unlock this", Overlays());
	}

	[Fact]
	public void ASearchPagesThroughEveryMatchAndAFullCommunityRefusesToBeJoined()
	{
		server.SetSetting("social.community.max.members", 2);
		// 25 communities, Home 00 to Home 24; zero padding makes the expected index order also
		// their alphabetical order.
		for (int i = 0; i < 25; i++)
		{
			Other("SetPlayer", "playerId", "p" + i, "name", "P" + i, "avatarId", "0");
			Other("CreateCommunity", "playerId", "p" + i, "name", "Home " + i.ToString("00"), "description", "d", "avatarId", "1");
		}
		// G joins Home 00, which then holds its owner p0 and G, the maximum of 2 set above, so
		// Alice is refused there. Garden does not match "home" and stays out of the results.
		Other("SetPlayer", "playerId", "g", "name", "G", "avatarId", "0");
		Other("CreateCommunity", "playerId", "g", "name", "Garden", "description", "d", "avatarId", "1");
		Other("JoinCommunity", "playerId", "g", "name", "Home 00");
		OpenSocial();
		CreateAccount("Alice");

		Program.Type("searchInput", "home");
		Program.Click(scene, "searchCommunitiesButton");
		// Two seconds of play let the results arrive; all 25 must be listed.
		Program.Run(2f);
		string[] found = Rows().Select(row => row.text.text).ToArray();
		Assert.Equal(Enumerable.Range(0, 25).Select(i => "Home " + i.ToString("00")), found);

		Join("Home 00");
		Assert.Contains("This community is full", Overlays());
		// Home 01 has only its owner, one under the limit, so the join succeeds and the game posts
		// Alice's join message.
		Join("Home 01");
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>()?.communityNameText.text == "Home 01"), "not joined");
		Assert.True(CommonScene.RunUntil(() => Chat().Contains("Alice: A new designer here!")), "no join message");
	}

	[Fact]
	public void MembersChatAskForLivesGiveThemAndTheInboxGivesALife()
	{
		Other("SetPlayer", "playerId", "bea", "name", "Bea", "avatarId", "1");
		Other("CreateCommunity", "playerId", "bea", "name", "Cozy Corner", "description", "Come in", "avatarId", "2");
		OpenSocial();
		CreateAccount("Alice");
		// The joinButton clicked is the one on the only listed community, Cozy Corner.
		Program.Click(scene, "joinButton");
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>() != null), "not joined");

		Program.Type("messageText", "Hello Bea");
		Program.Click(scene, "sendMessageButton");
		// Bea's message and her life request go straight to the server. Thirty seconds of play let
		// the chat pick them up, and they follow Alice's join message and her own line in sending
		// order.
		Other("PostToCommunityChat", "playerId", "bea", "name", "Cozy Corner", "message", "Hi Alice", "tag", "");
		Other("RequestEnergy", "playerId", "bea", "name", "Cozy Corner", "message", "Lives please");
		Program.Run(30f);
		Assert.Equal(new[] { "Alice: A new designer here!", "Alice: Hello Bea", "Bea: Hi Alice", "Bea: Lives please" }, Chat());

		// A life given to Bea earns diamonds and reaches her inbox.
		var currency = Manager.Get<CurrencyManager>();
		int diamonds = currency.hardCurrency.Value;
		// Answering Bea's request earns 5 diamonds once the server replies, and leaves an entry
		// from Alice in Bea's inbox.
		Program.Click(scene, "giftLife");
		Assert.True(CommonScene.RunUntil(() => currency.hardCurrency.Value == diamonds + 5), "no diamonds for the gift");
		Assert.Contains("\"p\":\"Alice\"", Other("GetPlayerInbox", "playerId", "bea"));

		// Alice, a life short, asks; the button waits out its cooldown.
		var energy = Manager.Get<EnergyManager>();
		// One life below full, so the life from Bea's inbox later brings energy back to the
		// maximum.
		energy.DecreaseEnergy();
		Program.Click(scene, "askLivesButton");
		Assert.False(Shown<CommunityViewContent>().askLivesButton.interactable);
		// The first entry of the chat's first array is taken as Alice's request, a JSON string
		// whose id Bea answers.
		string asked = JArray.Parse(Other("GetCommunityChat", "communityName", "Cozy Corner"))[0][0].ToString();
		Other("RespondToEnergy", "playerName", "Bea", "name", "Cozy Corner", "msgId", (string)JObject.Parse(asked)["id"]);
		// Thirty seconds of play outlast the ask button's cooldown, so it becomes interactable
		// again.
		Program.Run(30f);
		Assert.True(Shown<CommunityViewContent>().askLivesButton.interactable);

		// The badge counts the unread inbox (the welcome life and Bea's) and clears once seen.
		SocialPanel panel = Shown<SocialPanel>();
		Assert.Equal("2", panel.unreadMessagesText.text);
		Program.Click(scene, "inboxButton");
		MessageRepresentation fromBea = UnityEngine.Object.FindObjectsOfType<MessageRepresentation>().Single(m => m.nameText.text == "Bea");
		// The message's button is clicked directly, since it is found by its sender's name rather
		// than by an object name.
		fromBea.button.OnPointerClick(null);
		Assert.Equal(energy.GetMaxEnergy(), energy.currentEnergy.Value);
		Program.Run(30f);
		Assert.False(panel.unreadMessagesImage.activeSelf);
		// Once read, Bea's message is gone from Alice's inbox on the server too.
		Assert.DoesNotContain("\"p\":\"Bea\"", Other("GetPlayerInbox", "playerId", PlayerId.GetId()));
	}

	[Fact]
	public void ClosedDuringTheAskLivesCooldownTheScreensCountdownStops()
	{
		OpenSocial();
		CreateAccount("Alice");
		CreateCommunity("Cozy Corner", "Ours");
		Program.Click(scene, "askLivesButton");
		TextMeshProUGUI countdown = Shown<CommunityViewContent>().askLivesText;

		Program.Click(scene, "closeButton");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the social screen did not close");
		// The label is overwritten after the screen closes; a countdown still running would
		// replace "gone" within the second of play that follows.
		countdown.text = "gone";
		Program.Run(1f);
		Assert.Equal("gone", countdown.text);
	}

	[Fact]
	public void ALeaderKicksAMemberAndLeaves()
	{
		OpenSocial();
		CreateAccount("Alice");
		CreateCommunity("Cozy Corner", "Ours");
		Other("SetPlayer", "playerId", "bea", "name", "Bea", "avatarId", "1");
		Other("JoinCommunity", "playerId", "bea", "name", "Cozy Corner");
		Program.Click(scene, "communityButton");
		// Two member rows: Alice, who made the community, and Bea.
		Assert.Equal(2, Shown<CommunityViewContent>().membersContent.childCount);

		Program.Click(scene, "memberSettingsButton");
		Program.Click(scene, "button");
		Assert.Equal("Kick Bea", Shown<SocialPopupConfirmKick>().areYouSureText.text);
		Program.Click(scene, "confirmButton");
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>().membersContent.childCount == 1), "not kicked");
		// The kick is checked on the server as well as in the member list.
		Assert.Contains("\"c\":\"\"", Other("GetPlayerData", "playerId", "bea"));

		Program.Click(scene, "descriptionButton");
		Program.Click(scene, "leaveButton");
		Program.Click(scene, "confirmButton");
		Assert.True(CommonScene.RunUntil(() => Shown<SocialPopupLeftCommunity>()?.leftCommunityText.text == "You left Cozy Corner"), "not left");
		Assert.NotNull(Shown<SocialContentBestCommunities>());
	}

	[Fact]
	public void TheFirstProfileEditIsFreeLaterOnesCostDiamondsAndAreRefusedWhenTooFew()
	{
		server.SetSetting("social.edit.profile.price", 3);
		OpenSocial();
		CreateAccount("Alice");
		var currency = Manager.Get<CurrencyManager>();
		int diamonds = currency.hardCurrency.Value;

		EditName("Ann");
		Assert.True(CommonScene.RunUntil(() => Shown<SocialPanel>().avatarName.text == "Ann"), "not renamed");
		// The first edit is free, so the diamonds are unchanged.
		Assert.Equal(diamonds, currency.hardCurrency.Value);
		EditName("Anna");
		Assert.True(CommonScene.RunUntil(() => Shown<SocialPanel>().avatarName.text == "Anna"), "not renamed");
		Assert.Equal(diamonds - 3, currency.hardCurrency.Value);
		Assert.Contains("\"n\":\"Anna\"", Other("GetPlayerData", "playerId", PlayerId.GetId()));

		EditName("Annie");
		Assert.Equal("Anna", Shown<SocialPanel>().avatarName.text);
		// After the paid edit 2 diamonds remain, fewer than the price of 3, so the third edit is
		// refused: the name stays Anna, nothing is charged, and the game leaves SocialState.
		Assert.Equal(2, currency.hardCurrency.Value);
		Assert.False(scene.stateMachine.currentState is SocialState);
	}

	[Fact]
	public void SavesThatFailChargeNothingAndLeaveTheScreenFree()
	{
		server.SetSetting("social.edit.profile.price", 3);
		OpenSocial();
		CreateAccount("Alice");
		EditName("Ann");
		var currency = Manager.Get<CurrencyManager>();
		int diamonds = currency.hardCurrency.Value;

		// With the server stopped the save fails, so the name stays Ann and no diamonds are taken.
		server.Stop();
		EditName("Anna");
		Program.Run(2f);
		Assert.Equal("Ann", Shown<SocialPanel>().avatarName.text);
		Assert.Equal(diamonds, currency.hardCurrency.Value);

		// Without the server the player is asked to make an account, which fails.
		Program.Click(scene, "closeButton");
		Program.Click(scene, "socialButton");
		Program.Click(scene, "createProfileButton");
		Program.Run(2f);
		Assert.NotNull(Shown<CreateAccountContent>());
		// blockInput must be off after the failed request, so the screen accepts input again.
		Assert.False(Shown<SocialStateConnector>().blockInput.activeSelf);
		// No exception is logged on either failure path.
		Assert.DoesNotContain(EngineHost.Logs, line => line.Contains("Exception"));
	}

	[Fact]
	public void TheSocialHelpPlaysItsWalkthroughAndCloses()
	{
		OpenSocial();

		Program.Click(scene, "helpButton");
		// The walkthrough takes two skips: after the first the state is still SocialHelp, and
		// after the second it is back at SocialState.
		Assert.True(scene.stateMachine.currentState is SocialHelp);
		Program.Click(scene, "skipButton");
		Assert.True(scene.stateMachine.currentState is SocialHelp);
		Program.Click(scene, "skipButton");
		Assert.True(scene.stateMachine.currentState is SocialState);
	}

	// ---- the player's steps ----

	void EnterRoom()
	{
		// Each test builds its scene here, after its own server settings, and ServedGame's Dispose
		// releases it.
		scene = new GameScene();
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is LevelChooser), "no home screen");
		// A player past the tutorial, whose steps hide the room's buttons.
		Manager.Get<TutorialManager>().Skip();
		Program.Click(scene, "enterLevel");
		Assert.True(CommonScene.RunUntil(() => scene.stateMachine.currentState is Gameplay), "the room did not open");
		Program.Run(1f);
	}

	void OpenSocial()
	{
		EnterRoom();
		Program.Click(scene, "socialButton");
		// Any active social Content means the screen has opened.
		Assert.True(CommonScene.RunUntil(() => Shown<SocialEngine.Content>() != null), "the social screen did not open");
	}

	void CreateAccount(string name)
	{
		Program.Type("nameInputText", name);
		Program.Click(scene, "createProfileButton");
		// The account is in place once the best-communities list shows.
		Assert.True(CommonScene.RunUntil(() => Shown<SocialContentBestCommunities>() != null), "no account");
	}

	void CreateCommunity(string name, string description)
	{
		Program.Click(scene, "createCommunityButton");
		Program.Type("communityNameText", name);
		Program.Type("communityDescriptionText", description);
		Program.Click(scene, "button");
		Program.Click(scene, "createCommunityButton");
		// Done once a community view is shown, which happens after the server accepts the
		// community.
		Assert.True(CommonScene.RunUntil(() => Shown<CommunityViewContent>() != null), "no community");
	}

	void EditName(string name)
	{
		Program.Click(scene, "editProfileButton");
		Program.Type("nameInput", name);
		// Callers wait on the panel's name themselves, because a refused edit never changes it.
		Program.Click(scene, "confirmButton");
	}

	void Join(string community)
	{
		// First throws when no row carries that name; a second of play lets the join or its
		// refusal overlay appear.
		Rows().First(row => row.text.text == community).joinButton.OnPointerClick(null);
		Program.Run(1f);
	}

	// ---- what the screen shows ----

	static T Shown<T>() where T : Component
	{
		// FirstOrDefault gives null when nothing is shown, which the waits above test with ?.
		// before reading a field.
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
	}

	static IEnumerable<CommunitySearch> Rows()
	{
		return UnityEngine.Object.FindObjectsOfType<CommunitySearch>();
	}

	static List<string> Overlays()
	{
		return UnityEngine.Object.FindObjectsOfType<TextOverlayContent>().Select(o => o.text.text).ToList();
	}

	/// <summary>The chat as shown, top to bottom: "name: message".</summary>
	static List<string> Chat()
	{
		var chat = new List<string>();
		// Iterating a Transform walks its direct children in sibling order, giving the
		// top-to-bottom order the asserts compare; every row must carry a CommunityMessage.
		foreach (Transform row in Shown<CommunityViewContent>().messagesContent)
		{
			CommunityMessage message = row.GetComponent<CommunityMessage>();
			chat.Add(message.nameText.text + ": " + message.messageText.text);
		}
		return chat;
	}

	/// <summary>Another player's request to the social routes; the answer's text.</summary>
	string Other(string action, params string[] args)
	{
		// gamename is always sent. The arguments pair up as field and value, a later duplicate
		// field overwrites an earlier one, and an odd last argument is dropped.
		var form = new Dictionary<string, string> { { "gamename", "home-design" } };
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			form[args[i]] = args[i + 1];
		}
		// .Result blocks until the server answers, and a status outside the success range fails
		// the test with the action and answer text.
		HttpResponseMessage response = http.PostAsync(server.BaseUrl + "/social/" + action, new FormUrlEncodedContent(form)).Result;
		string answer = response.Content.ReadAsStringAsync().Result;
		Assert.True(response.IsSuccessStatusCode, action + ": " + answer);
		return answer;
	}
}
