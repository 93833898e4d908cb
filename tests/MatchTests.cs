using System.Collections.Generic;
using System.Linq;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.Game;
using TinyArmies.Mission;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Skill = TinyArmies.ActiveSkills.ActiveSkillData;

/// <summary>A match from the main menu's Play, past the tutorial. The menu's controllers are kept across scene loads (the
/// player's hero 4 with its dragon card, the selected sword card); the play scene's builder makes the overlay under a
/// canvas, the countdown and the swarms: the local group 1, Rex's group 2 and a bot's group 3, a swarm each; the game UI
/// scene's builder makes the game screen with the sword and the dragon button. Two kills win a round.</summary>
public class MatchTests : EngineTest, System.IDisposable
{
	private readonly PhotonPlayer rex;
	private readonly List<string> logs = new List<string>(), errors = new List<string>(), screens = new List<string>();
	private UISkillButton sword, dragon;

	public MatchTests()
	{
		PlayerPrefs.SetInt("TutorialStep", 8);
		rex = PhotonNetwork.AddOtherPlayer(2);
		rex.NickName = "Rex";
		Application.logMessageReceived += (text, stack, type) => (type == LogType.Log ? logs : errors).Add(text);
		var menu = Make<DontDestroyOnLoad>("Menu").transform;
		void Kept(Component c) { c.transform.SetParent(menu); }
		Kept(Make<Balancing>(null, true, ("dontUpdateBalancing", true), ("PointsNeededToWinRound", 200))); // two kills
		foreach (var t in new[] { typeof(GameState), typeof(TutorialController), typeof(NetworkController), typeof(TimeController), typeof(MissionController),
			typeof(LeaderboardController), typeof(GameController), typeof(InputController), typeof(AnalyticsController), typeof(UISkillButtonController) })
			Kept(new GameObject(t.Name).AddComponent(t));
		Kept(ControlsTests.TierSpritePool());
		var (fxPool, skillHealthFx) = ControlsTests.SkillHealthFxPool();
		Kept(skillHealthFx.transform);
		Kept(fxPool);
		Kept(ControlsTests.HeroPlayer());
		Kept(Make<SkillCardController>(null, true, ("selectedSkillCards", new List<Skill> { new Skill { SkillType = ActiveSkillType.Sword, Stars = 2, CoolDown = 10, Health = 200 } }),
			("heroSkillCards", new List<Skill> { new Skill { Id = 9, SkillType = ActiveSkillType.Dragon, Stars = 3, CoolDown = 6, Health = 400 } })));
		Kept(OverlayTests.Build<UIFeedbackController>());
		var screenObjects = System.Enum.GetNames(typeof(GameScreen)).Select(n => new GameObject(n)).ToArray();
		foreach (var s in screenObjects) s.transform.SetParent(menu);
		Kept(Make<MainUIController>(null, true, ("screens", screenObjects)));
		EngineHost.RegisterScene("Grassland_scene", () =>
		{
			OverlayTests.Overlay(new GameObject("Canvas").AddComponent<RectTransform>());
			OverlayTests.Build<LogoAnimationCanvas>();
			var swarms = Make<SwarmsController>();
			foreach (var (id, owner) in new[] { (1, 0), (2, 2), (3, 0) }) // the bot's group 3 is the master's
				NetworkTests.Group(swarms, id, owner, false, id * 10);
		});
		EngineHost.RegisterScene("GameUI_Scene", () =>
		{
			var screen = OverlayTests.GameUiScreen();
			var buttons = ((GameObject)Get(screen, "inGameButtons")).transform;
			(sword = ControlsTests.Button<UISkillSwordButton>()).transform.SetParent(buttons);
			(dragon = ControlsTests.Button<UISkillDragonButton>()).transform.SetParent(buttons);
		});
		EngineHost.Frame();
		MainUIController.OnGameScreenChanged += s => screens.Add(s.ToString());
	}

	/// <summary>No exception or error in any step.</summary>
	public void Dispose() { Assert.Empty(errors); }

	private static Sprite Tier(UISkillButton button) { return ((Image)Get(button, "bgImage")).sprite; }

	/// <summary>The main screen's Play, then the play scene's load and the join.</summary>
	private static void Play()
	{
		MainUIController.Instance.CheckAndStartBattle();
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void PlayOpensTheBattleWithItsGameUiAndThePlayersSkillsAndPlayAfterAFinishedMatchJoinsANewRoom()
	{
		Play();
		Assert.Equal(("Grassland_scene", "Waiting Battle", true), (SceneManager.GetActiveScene().name, string.Join(" ", screens), PhotonNetwork.inRoom));
		EngineHost.RunSeconds(3.1f); // the game UI comes after 2 s, the countdown ends after 3 s
		Assert.True(GuiGame.Instance.InGameButtonsAvailable);
		Assert.Equal((ControlsTests.Tiers[1], ControlsTests.Tiers[2]), (Tier(sword), Tier(dragon))); // the sword card's 2 stars, the hero's 3
		dragon.UseButton();
		EngineHost.RunSeconds(1f);
		Assert.Equal((ActiveSkillState.CoolDown, "5"), (SwarmGroupController.Instance.GetActiveHeroSkill().GetActiveSkillState(), ControlsTests.Timer(dragon)));

		MainUIController.Instance.OpenScreen(GameScreen.MainScreen); // back from the treasure chamber, the room still joined
		Play();
		Assert.Equal(("Battle", 1, 2), (screens.Last(), logs.Count(l => l == "Photon: left the room"), logs.Count(l => l == "Photon: joined a room")));
	}

	private static string TextOf(Component panel, string field) { return ((Text)Get(panel, field)).text; }

	[Fact]
	public void AnotherPlayersKillShowsHisNameAndLeagueTeamAndTheArmyRespawnsWhereItStartedAfterTheCountdown()
	{
		int now = Helpers.UnixTimestampFromDateTime(TimeController.GetServerOrLocalUtcTime());
		(Balancing.Instance.LeagueJoinStartedUnixTimestamp, Balancing.Instance.LeaguePlayingStartUnixTimestamp, Balancing.Instance.LeagueEndedUnixTimestamp) = (now - 20, now - 10, now + 1000);
		LeagueController.StartJoinTeamPeriode(3);
		LeagueController.SetJoinResult(true); // the backend took the player into team 3
		rex.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Team", 2 } }); // as Rex's client does as it joins
		Play();
		EngineHost.RunSeconds(3.1f);
		Assert.Equal(3, PhotonNetwork.player.CustomProperties["Team"]);
		var group = SwarmGroupController.Instance;
		var swarm = group.GetComponentInChildren<SwarmController>();
		swarm.transform.position = new Vector3(30, 0, 7);
		group.GetComponent<NetworkSwarmGroup>().SendDestroyOnMerge(2, swarm.transform.position, SwarmController.HitByType.Direct, false); // Rex's army takes the player's
		var killedBy = GUIController.Instance.GetComponentInChildren<UIKilledBy>();
		var team = killedBy.GetComponentInChildren<UILeagueTeamMembership>();
		Assert.Equal(("Rex", "Team Team 2", false), (TextOf(killedBy, "enemyNameText"), ((TextMeshProUGUI)Get(team, "teamNameText")).text, GuiGame.Instance.gameObject.activeSelf));
		EngineHost.RunSeconds(8.1f); // the respawn after RespawnDelay, then its countdown
		Assert.Equal((true, new Vector3(10, 0, 0), 5, (byte)4), (swarm.gameObject.activeSelf, swarm.transform.position, swarm.BoidCount, group.HeroId));
		Assert.True(GuiGame.Instance.gameObject.activeSelf && !killedBy.gameObject.activeSelf);
	}

	[Fact]
	public void ThePlayersKillsShowTheKillPanelAndTheirPointsEndTheRound()
	{
		Play();
		EngineHost.RunSeconds(3.1f);
		var rexGroup = SwarmsController.Instance.GetSwarmGroupByID(2).GetComponent<NetworkSwarmGroup>();
		SwarmGroupController.Instance.SendFightSwarms(10, 20, true, 20, SwarmController.FightType.Sword); // as the master resolves a fight: Rex's swarm is beaten
		rexGroup.SendDeactivateSwarm(20, true, SwarmController.HitByType.Direct, false); // and goes
		var killed = GUIController.Instance.GetComponentInChildren<SetKilledByName>();
		Assert.Equal(("Rex", 100), (TextOf(killed, "killedByText"), GameController.Instance.GamePoints));
		rexGroup.SendRespawn(new Vector2(20, 0), 0, 0, false); // Rex's client brings his army back
		rexGroup.SendDestroyOnMerge(1, Vector3.zero, SwarmController.HitByType.Direct, false);
		EngineHost.RunSeconds(5.1f);
		Assert.Equal((200, "Upgrades"), (GameController.Instance.GamePoints, screens.Last()));
		GUIController.Instance.ActionContinueBattle(); // the treasure chamber's Continue: the next match starts
		EngineHost.RunSeconds(3f);
		Assert.Equal(("Battle", "[{\"HeroId\":4,\"Seconds\":3}]"), (screens.Last(), PlayerPrefs.GetString("HeroTimeUsage"))); // the won match's 3 s
	}

	[Fact]
	public void ABotsKillShowsItsGroupAndNoTeam()
	{
		Play();
		EngineHost.RunSeconds(3.1f);
		SwarmGroupController.Instance.GetComponent<NetworkSwarmGroup>().SendDestroyOnMerge(3, Vector3.zero, SwarmController.HitByType.Direct, false);
		var killedBy = GUIController.Instance.GetComponentInChildren<UIKilledBy>();
		Assert.Equal(("Group3", false), (TextOf(killedBy, "enemyNameText"), killedBy.GetComponentInChildren<UILeagueTeamMembership>(true).gameObject.activeSelf));
	}
}
