/*
 * Runs the league flow against two local servers started per test. One is a backend seeded with
 * users and teams, in which this device is user 1001; the other is a storage server holding one
 * 4-by-2 PNG under folder 42. The constructor builds the controllers and league screens through Ui
 * and maps the external image URLs onto the storage server. Tests set the league phase through
 * Balancing timestamps relative to the server time read at setup, run frames and seconds, and
 * check UI state and the shared backend JSON. Dispose stops both servers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StandInServers;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The league against the backend stand-in (this device is user 1001) and the storage stand-in (images).</summary>
public class LeagueTests : EngineTest, IDisposable
{
	/// <summary>
	/// Single quotes are replaced with double quotes before seeding. Team 7 holds two users and
	/// team 8 three, so with a maximum of 3 only team 7 has a free place; their scores sum to 350
	/// and 600.
	/// </summary>
	const string Seed = "{'users':{'1001':{'device_id':'device-1','name':'Ann','level':5},'1002':{'name':'Bob','level':9,'facebook_id':'42'},'1003':{}}," +
		"'league':{'max_team_size':3,'teams':{'7':{'1002':300,'1003':50},'8':{'1004':500,'1005':100,'1006':0}}}}";
	readonly List<IDisposable> servers = new List<IDisposable>();
	readonly List<string> log = new List<string>();
	readonly JsonObject backend;
	readonly MainUIController ui;
	readonly UIFeedbackController feedback;
	readonly UILeagueJoinScreen join;
	readonly UILeagueInviteScreen invite;
	readonly UILeagueProgressionScreen progression;
	readonly List<UILeagueInviteEntry> cards;
	readonly GameObject spinner = new GameObject("Spinner");
	readonly int now;

	public LeagueTests()
	{
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		string images = Directory.CreateTempSubdirectory().FullName;
		// The image sits at folder 42, file picture; the asserted texture width of 4 shows that a
		// download reached it.
		File.WriteAllBytes(Path.Combine(Directory.CreateDirectory(Path.Combine(images, "42")).FullName, "picture"), new Texture2D(4, 2, TextureFormat.RGB24, false).EncodeToPNG());
		int storagePort = FreePort(), backendPort = FreePort();
		servers.Add(StorageServer.Start(storagePort, images));
		servers.Add(BackendServer.Start(backendPort, Seed.Replace('\'', '"'), out backend));
		// Redirects both external image hosts to the local storage server: the team image URL
		// lands inside folder 42 and the other host at its root.
		EngineHost.MapUrl("https://storage.example/", "http://127.0.0.1:" + storagePort + "/42/");
		EngineHost.MapUrl("https://graph.facebook.com/", "http://127.0.0.1:" + storagePort + "/");
		var teams = new List<LeagueTeam> { new LeagueTeam { TeamId = 7, TeamName = "Wolves", TeamImageUrl = "https://storage.example/picture" }, new LeagueTeam { TeamId = 8, TeamName = "Bears" } };
		// Balancing gets the backend address, the two teams, a team size of 3, a 2-second join
		// delay and a 1-minute invite check lock; later tests rely on these numbers.
		Make<Balancing>(null, true, ("dontUpdateBalancing", true), ("BackendServerUrl", "http://127.0.0.1:" + backendPort + "/"), ("LeagueTeams", teams),
			("MaxLeagueTeamSize", 3), ("LeagueJoinTeamLocalDelayInSeconds", 2), ("LeagueInviteCardCheckingLockedInMinutes", 1));
		Make<GameState>(); Make<TimeController>(); Make<ServerCommunicationController>(); Make<AppPackageController>(); Make<ShareController>();
		Make<SpritePool>(null, true, ("currencySprites", new[] { new Sprite(), new Sprite(), new Sprite() }));
		feedback = OverlayTests.Build<UIFeedbackController>();
		foreach (var (dialog, panel) in new[] { ("leagueJoinTeam", typeof(UILeagueJoinTeam)), ("leagueIntroductionWelcomeModule", typeof(UIWelcomeModuleLeagueIntroduction)), ("leagueResultsKnownWelcomeModule", typeof(UIWelcomeModuleLeagueResultsKnown)) })
			Dialog(dialog).AddComponent(panel);
		var screens = new GameObject[17];
		screens[0] = new GameObject("MainScreen");
		var league = (screens[16] = new GameObject("League")).transform;
		var player = Ui<UILeaguePlayerEntry>().gameObject;
		join = Ui<UILeagueJoinScreen>(league, false, ("TeamEntryPrefab", Ui<UILeagueTeamEntry>().gameObject));
		invite = Ui<UILeagueInviteScreen>(league, false);
		cards = Enumerable.Range(0, 8).Select(i => Ui<UILeagueInviteEntry>()).ToList();
		Ui<UILeagueInviteGrid>(invite.transform, true, ("inviteEntries", cards));
		progression = Ui<UILeagueProgressionScreen>(league, false, ("TeamEntryPrefab", Ui<UILeagueTeamScoreEntry>().gameObject), ("OwnPlayerEntryPrefab", player), ("LeaguePlayerEntryPrefab", player));
		ui = Make<MainUIController>(null, true, ("screens", screens), ("leagueJoinScreen", join), ("leagueInviteScreen", invite), ("leagueProgressionScreen", progression), ("waitingSpinner", spinner));
		// Runs two frames before reading the server time that every League offset is relative to.
		EngineHost.RunFrames(2);
		now = Helpers.UnixTimestampFromDateTime(TimeController.Instance.CurrentServerUTCTime);
	}

	public void Dispose() { servers.ForEach(s => s.Dispose()); }


	/// <summary>A component on a new object with its unset serialized fields filled: child objects (welcome modules
	/// hidden), a child's component (filled the same way), blank sprites.</summary>
	static T Ui<T>(Transform parent = null, bool active = true, params (string field, object value)[] fields) where T : Component
	{
		// The component is created inactive, then parented and filled before activation, so its
		// enable logic already sees every child part.
		var c = Make<T>(null, false, fields);
		c.transform.SetParent(parent);
		Fill(c);
		c.gameObject.SetActive(active);
		return c;
	}

	static void Fill(Component c)
	{
		// Walks from the concrete type up to, but not including, MonoBehaviour and fills only null
		// [SerializeField] fields. A Sprite field gets a blank sprite, GameObject and Transform
		// fields get the new child, and component fields get that component on the child, filled
		// recursively; welcome module children start inactive.
		for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => f.IsDefined(typeof(SerializeField)) && f.GetValue(c) == null))
			{
				var child = new GameObject(f.Name);
				child.transform.SetParent(c.transform);
				child.SetActive(!typeof(UIWelcomeModule).IsAssignableFrom(f.FieldType));
				if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite());
				else if (f.FieldType == typeof(GameObject)) f.SetValue(c, child);
				else if (f.FieldType == typeof(Transform)) f.SetValue(c, child.transform);
				else if (typeof(Component).IsAssignableFrom(f.FieldType)) { var part = child.AddComponent(f.FieldType); f.SetValue(c, part); Fill(part); }
			}
	}

	static T G<T>(object c, string field) { return (T)Get(c, field); }
	static string Text(object c, string field) { return G<Text>(c, field).text; }
	static bool On(object c, string field) { var v = Get(c, field); return (v as GameObject ?? ((Component)v).gameObject).activeSelf; }
	static T[] Rows<T>(object screen, string content) { var t = G<Transform>(screen, content); return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<T>()).ToArray(); }
	GameObject Dialog(string field) { return G<GameObject>(feedback, field); }

	/// <summary>The league's join start, play start and end, in seconds from now.</summary>
	void League(int joinStart, int playStart, int end)
	{
		// Offsets are seconds from the setup time, so League(-10, 100, 200) means joining began 10
		// seconds ago, play starts in 100 and the league ends in 200.
		Balancing.Instance.LeagueJoinStartedUnixTimestamp = now + joinStart;
		Balancing.Instance.LeaguePlayingStartUnixTimestamp = now + playStart;
		Balancing.Instance.LeagueEndedUnixTimestamp = now + end;
	}

	/// <summary>
	/// Starts and successfully ends a join for the team and marks the player introduced, all
	/// without running a frame.
	/// </summary>
	static void JoinedTeam(int teamId) { LeagueController.StartJoinTeamPeriode(teamId); LeagueController.SetJoinResult(true); LeagueController.IsPlayerIntroducedToLeague = true; }

	[Fact]
	public void ThePhaseFollowsBalancingsTimestampsAndTheBadgeOfItShowsWithItsCountdown()
	{
		var badge = Ui<UILeagueMainMenuButton>(null, false);
		// Re-enables the badge before reading its four phase objects, writing x for an active
		// object and - for an inactive one.
		Func<string> show = () =>
		{
			badge.gameObject.SetActive(false);
			badge.gameObject.SetActive(true);
			return LeagueController.GetCurrentLeagueState() + " " + string.Concat(new[] { "leagueNotActive", "leagueJoining", "leaguePrewarm", "leagueRunning" }.Select(f => On(badge, f) ? "x" : "-"));
		};
		Assert.Equal("NotActive x---", show()); // no league set
		League(-10, 100, 200);
		Assert.Equal("Joining -x--", show());
		// About 99 of the 100 seconds to play remain, shown as 1m 39s; after joining, the prewarm
		// timer counts toward the same start with one more second gone.
		EngineHost.RunSeconds(1.01f);
		Assert.Equal("1m 39s", Text(badge, "leagueJoiningTimerText"));
		JoinedTeam(7);
		Assert.Equal("Prewarm --x-", show());
		EngineHost.RunSeconds(1.01f);
		Assert.Equal("1m 38s", Text(badge, "leaguePrewarmTimerText"));
		League(-20, -10, 100);
		Assert.Equal("Playing ---x", show());
		// A league whose join starts in 10 seconds is not active yet. With the server clock a
		// minute ahead, the end at 30 seconds has passed and the phase is Ended.
		League(10, 20, 30);
		Assert.Equal("NotActive x---", show());
		TimeController.Instance.SetServerTime(DateTime.UtcNow.AddMinutes(1)); // the server's clock, not the device's
		Assert.Equal("Ended ---x", show());
	}

	[Fact]
	public void TheInviteScreenCountsDownShowsTheTeamAndSharesTheLandingLinkPerSlot()
	{
		// Play starts 3 seconds out, hence the 3s timer; the package added to the installed list
		// below becomes the share target and sets the card's sprite.
		League(-10, 3, 100);
		JoinedTeam(7);
		LeagueController.IncreaseRewardedLeagueInvites();
		AndroidPackages.Installed.Add("com.facebook.orca");
		ui.OpenLeague();
		var welcome = G<UIWelcomeModule>(invite, "WelcomeModule").gameObject;
		Assert.Equal((true, "Team Wolves", "Invitations close in 3s"), (welcome.activeSelf, Text(invite, "TextPageTitle"), Text(invite, "TimerText")));
		Assert.Equal("- 500 750 1k 1 5 10 15", string.Join(" ", cards.Select(c => On(c, "textReward") ? Text(c, "textReward") : "-")));
		Assert.Same(G<Sprite>(cards[1], "spriteFacebookMessenger"), G<Image>(cards[1], "imageCardState").sprite);

		// Sharing from slot 2 sends a title, a text with the landing link for user 1001, no image
		// and the installed package. The slot then enters Checking with its overlay shown.
		cards[2].ActionInvite();
		Assert.Equal(("Join my league team!", "Fight for team Wolves in the league and win great rewards with us! http://landing.example/1001", (Texture2D)null, "com.facebook.orca"), AndroidSocialGate.Shared.Single());
		Assert.Equal((LeagueController.InviteState.Checking, true), (LeagueController.GetInviteSlotState(2), On(cards[2], "gameObjectChechingOverlay")));
		EngineHost.RunSeconds(1.01f);
		Assert.True(Dialog("leagueInviteProcessing").activeSelf);
		// Reopening after hiding the welcome module shows that it is not shown again and that the
		// card being checked cannot be invited.
		welcome.SetActive(false);
		ui.OpenLeague();
		Assert.False(welcome.activeSelf || G<Button>(cards[2], "buttonInvite").interactable); // the welcome once
		// After 1.01 plus 3 seconds the play start at 3 seconds has passed, so the league opens on
		// the progression screen instead of the invite screen.
		EngineHost.RunSeconds(3f); // the play starts: the league reopens on its screen
		Assert.True(progression.gameObject.activeSelf && !invite.gameObject.activeSelf);
	}

	[Fact]
	public void ApplyingWaitsTheJoinDelayThenJoiningSendsTheTeamToTheBackendWithTheSpinner()
	{
		League(-10, 100, 200);
		LeagueController.IsPlayerIntroducedToLeague = true;
		ui.OpenLeague();
		Assert.True(spinner.activeSelf);
		EngineHost.RunFrames(2);
		var (wolves, bears) = (Rows<UILeagueTeamEntry>(join, "TeamContent")[0], Rows<UILeagueTeamEntry>(join, "TeamContent")[1]);
		// Wolves has 2 of 3 members, so it shows 2/3, fills to 0.67 and can be applied to. Bears
		// has 3 of 3 and shows the full state with no progress bar or apply button.
		Assert.Equal((false, "2/3", 2 / 3f, true, 4), (spinner.activeSelf, Text(wolves, "teamMemberCountText"), G<Image>(wolves, "teamProgressImage").fillAmount, On(wolves, "applyForTeamButton"), G<Image>(wolves, "teamImage").sprite.texture.width));
		Assert.Equal(("3/3", true, false, false), (Text(bears, "teamFullMemberCountText"), On(bears, "goTeamFull"), On(bears, "goProgressBar"), On(bears, "applyForTeamButton")));

		// Applying opens the verification dialog and records Team7 under the ApplyForTeam tag;
		// reopening keeps the row in verification until the 2-second join delay has passed.
		wolves.ActionOnApplyForTeam();
		Assert.Equal((FeedbackScreen.LeagueApplicationVerification, "Team7"), (feedback.CurrentFeedbackScreen, OneSignal.Tags["ApplyForTeam"]));
		feedback.CloseFeedbackScreen(Dialog("leagueApplicationVerification"));
		ui.OpenLeague();
		EngineHost.RunFrames(2);
		Assert.Equal((FeedbackScreen.LeagueApplicationVerification, true), (feedback.CurrentFeedbackScreen, On(Rows<UILeagueTeamEntry>(join, "TeamContent")[0], "inVerificationObject")));
		EngineHost.RunSeconds(2f);
		ui.OpenLeague();
		EngineHost.RunFrames(2);
		wolves = Rows<UILeagueTeamEntry>(join, "TeamContent")[0];
		Assert.True(On(wolves, "joinTeamButton"));

		// Confirming in the join dialog hides it behind the spinner. Two frames later the player
		// is in team 7, the phase is Prewarm and the backend lists user 1001 there with score 0.
		wolves.ActionOnJoinTeam();
		Dialog("leagueJoinTeam").GetComponent<UILeagueJoinTeam>().ActionJoinTeam();
		Assert.True(spinner.activeSelf && !Dialog("leagueJoinTeam").activeSelf);
		EngineHost.RunFrames(2);
		Assert.Equal((false, 7, Phase.Prewarm, true), (spinner.activeSelf, LeagueController.LeagueJoinedTeamId, LeagueController.GetCurrentLeagueState(), invite.gameObject.activeSelf));
		Assert.Equal(0, (int)backend["league"]["teams"]["7"]["1001"]);
	}

	[Fact]
	public void TeamsRankByScoreAndATeamMemberSeesItsEntryAndTheTopPlayers()
	{
		League(-20, -10, 100);
		// With user 1001 at 120, team 7 totals 300 + 50 + 120 = 470 against 500 + 100 + 0 = 600.
		// Bears therefore rank first as leader, and Wolves fill 470 / 600 ≈ 0.78 and are marked as
		// the player's team.
		backend["league"]["teams"]["7"]["1001"] = 120;
		JoinedTeam(7);
		LeagueController.IncreaseRewardedLeagueInvites();
		var overview = Ui<UILeagueMainMenuScoreOverview>(null, true, ("scoreEntryPrefab", Ui<UILeagueTeamScoreEntry>().gameObject));
		EngineHost.RunFrames(2);
		ui.OpenLeague();
		EngineHost.RunSeconds(3.1f);
		var teams = Rows<UILeagueTeamScoreEntry>(progression, "Content").Take(2).ToArray();
		Assert.Equal("1. Bears 600 points 1 False leader, 2. Wolves 470 points 0.78 True", string.Join(", ", teams.Select(t => Text(t, "teamRankText") + " " + Text(t, "teamNameText") + " " +
			Text(t, "teamScoreText") + " " + G<Image>(t, "teamProgressImage").fillAmount.ToString("0.##") + " " + On(t, "playerteamImage") + (G<Image>(t, "teamRankImage").sprite == G<Sprite>(t, "teamRankLeaderSprite") ? " leader" : ""))));
		// After the two team rows come the player rows: the player's own entry first, then the
		// team's members by score.
		var players = Rows<UILeaguePlayerEntry>(progression, "Content").Skip(2).ToArray();
		Assert.Equal("Ann 2. 120 points, Bob 1. 300 points, Ann 2. 120 points, Player 1003 3. 50 points",
			string.Join(", ", players.Select(p => Text(p, "playerNameText") + " " + Text(p, "playerRankText") + " " + Text(p, "playerScoreText"))));
		// Ann has no avatar id in the seed and her avatar is hidden; Bob's avatar is the
		// 4-pixel-wide stored image.
		var (own, bob) = (Get(players[0], "uiPrestigeLevel"), Get(players[1], "uiPrestigeLevel"));
		Assert.Equal(("5", false, "9", 4), (Text(own, "levelText"), On(own, "facebookAvatarImage"), Text(bob, "levelText"), G<Image>(bob, "facebookAvatarImage").sprite.texture.width));
		Assert.Equal(new[] { "600", "470" }, Rows<UILeagueTeamScoreEntry>(overview, "scoreEntryOverview").Select(t => Text(t, "teamScoreText")));

		// Only the first reward row is checked after the one rewarded invite recorded above, and
		// the eighth row uses the third currency sprite.
		var rewards = Rows<UILeagueRewardEntry>(Ui<UILeagueMainMenuRewardOverview>(null, true, ("rewardEntryPrefab", Ui<UILeagueRewardEntry>().gameObject)), "rewardEntryOverview");
		Assert.Equal("1 +100 True, 2 +500 False, 8 +15 False", string.Join(", ", new[] { 0, 1, 7 }.Select(i => Text(rewards[i], "counterText") + " " + Text(rewards[i], "rewardValueText") + " " + G<Image>(rewards[i], "rewardDoneCheckMarkImage").enabled)));
		Assert.Same(G<Sprite[]>(SpritePool.Instance, "currencySprites")[2], G<Image>(rewards[7], "rewardImage").sprite);
		Assert.Equal("Top players of Wolves", Text(Ui<UILeaguePlayerTeamName>(), "playerTeamNameText"));
	}

	[Fact]
	public void ClosingTheWelcomeModulesMarksThePlayerAndTheKillersTeamShowsDuringPlay()
	{
		League(-20, -10, 100);
		ui.OpenLeague();
		Assert.False(progression.gameObject.activeSelf);
		// The progression screen stays hidden until the introduction is closed. Closing it marks
		// the player introduced and opens the screen, which shows the no-team module because the
		// player has no team.
		Dialog("leagueIntroductionWelcomeModule").GetComponent<UIWelcomeModuleLeagueIntroduction>().ActionClose();
		Assert.True(LeagueController.IsPlayerIntroducedToLeague && progression.gameObject.activeSelf && !Dialog("leagueIntroductionWelcomeModule").activeSelf);
		Assert.True(On(progression, "welcomeModuleNoTeam"));

		var membership = Ui<UILeagueTeamMembership>();
		// A player's Team property of 8 names Bears; without that property, or once the league has
		// ended, the league part is hidden.
		var killer = new PhotonPlayer(2, "killer");
		killer.CustomProperties["Team"] = 8;
		membership.Init(killer);
		Assert.Equal((true, "Team Bears"), (On(membership, "leagueObject"), G<TMPro.TextMeshProUGUI>(membership, "teamNameText").text));
		membership.Init(new PhotonPlayer(3, "solo"));
		Assert.False(On(membership, "leagueObject"));
		League(-30, -20, -10);
		membership.Init(killer);
		Assert.False(On(membership, "leagueObject"));

		ui.OpenLeague();
		// Closing the results module marks the player notified and, as the last log line shows,
		// opens the league result URL.
		Dialog("leagueResultsKnownWelcomeModule").GetComponent<UIWelcomeModuleLeagueResultsKnown>().ActionClose();
		Assert.True(LeagueController.IsPlayerNotifiedAboutLeagueResult && !Dialog("leagueResultsKnownWelcomeModule").activeSelf);
		Assert.Equal("Application.OpenURL: " + Balancing.Instance.LeagueResultUrl, log.Last());
	}

	[Fact]
	public void AReopenedProgressionScreenListsItsRowsOnce()
	{
		League(-20, -10, 100);
		LeagueController.IsPlayerIntroducedToLeague = true;
		ui.OpenLeague();
		// Opening twice must still list two team rows, not four. Once in a team, the spinner waits
		// for the team's players, and two frames later the screen holds five rows: two teams and
		// three players.
		ui.OpenLeague();
		EngineHost.RunSeconds(3.1f);
		Assert.Equal(2, Rows<UILeagueTeamScoreEntry>(progression, "Content").Length);
		JoinedTeam(7);
		ui.OpenLeague();
		Assert.True(spinner.activeSelf); // in a team it waits for the team's top players
		EngineHost.RunFrames(2);
		Assert.Equal((false, 5), (spinner.activeSelf, G<Transform>(progression, "Content").childCount));
	}

	[Fact]
	public void AnInviteCardIsOpenAgainWithoutItsOverlayOnceItsCheckRanOut()
	{
		League(-10, 1000, 2000);
		JoinedTeam(7);
		ui.OpenLeague();
		// The check lock is 1 minute. After 59 seconds the slot is still Checking, and after 60.1
		// it reopens with no overlay and can be invited again.
		cards[0].ActionInvite();
		EngineHost.RunSeconds(59f);
		Assert.Equal(LeagueController.InviteState.Checking, LeagueController.GetInviteSlotState(0));
		EngineHost.RunSeconds(1.1f);
		ui.OpenLeague();
		Assert.Equal((LeagueController.InviteState.Open, false, true), (LeagueController.GetInviteSlotState(0), On(cards[0], "gameObjectChechingOverlay"), G<Button>(cards[0], "buttonInvite").interactable));
	}

	[Fact]
	public void AJoinTheBackendRefusesForAFullTeamOpensTheFailureDialogAndEndsTheJoinProcess()
	{
		League(-10, 100, 200);
		LeagueController.StartJoinTeamPeriode(7);
		// A third member fills team 7 to the maximum of 3, so the backend refuses the join. The
		// failure dialog opens, the spinner is hidden, the joined id is -1, the join process has
		// ended and user 1001 was not added.
		backend["league"]["teams"]["7"]["1009"] = 0; // the last place went meanwhile
		Dialog("leagueJoinTeam").GetComponent<UILeagueJoinTeam>().ActionJoinTeam();
		EngineHost.RunFrames(2);
		Assert.Equal((FeedbackScreen.LeagueJoinFailure, false, -1, false), (feedback.CurrentFeedbackScreen, spinner.activeSelf, LeagueController.LeagueJoinedTeamId, LeagueController.LeagueJoinProcessStarted));
		Assert.False(backend["league"]["teams"]["7"].AsObject().ContainsKey("1001"));
	}
}
