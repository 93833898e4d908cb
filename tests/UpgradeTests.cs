/*
 * Tests for the upgrade screen reached through MainUIController: opening it on a tab, switching
 * tabs by toggle, returning to the main screen, the match-end reward flight, the upgrade countdown
 * and when the reward dialog appears. The constructor builds one shared scene for every test.
 * Assertions read state from the menus, the toggles, the reward dialog and the gold balance, plus
 * static events and captured log messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The upgrade screen under MainUIController, with the score reward dialog, the gold counter and the match's controllers.</summary>
public class UpgradeTests : EngineTest
{
	/// <summary>
	/// Every Unity log message is stored here, so tests can assert on analytics and platform lines.
	/// </summary>
	private readonly List<string> log = new List<string>();
	private readonly MainUIController mui;
	private readonly UIUpgradeScreen screen;
	private readonly GameObject[] menus;
	private readonly Toggle[] toggles;
	private readonly GameController game;
	private readonly UIMatchResultRewards result;

	public UpgradeTests()
	{
		Application.logMessageReceived += (m, s, t) => log.Add(m);
		Make<Balancing>(fields: ("dontUpdateBalancing", true));
		Make<AnalyticsController>();
		Make<Player>();
		game = Make<GameController>();
		// The gold counter at (300, 500) is the target the reward icon must reach.
		var counter = Make<UiTweenTarget>("GoldCounter", true, ("Type", UiTweenTarget.TweenTargetType.Gold));
		counter.transform.position = new Vector3(300, 500, 0);
		Make<UiTweenTargetController>(fields: ("tweenTargets", new[] { counter }));
		var goldIcon = new GameObject("GoldIcon").transform;
		goldIcon.position = new Vector3(100, 200, 0);
		// The reward dialog starts hidden, and its goldIcon at (100, 200) is where the flying icon
		// starts.
		result = Make<UIMatchResultRewards>("ScoreReward", false, ("goldIcon", goldIcon));
		Make<UIFeedbackController>(fields: ("ScoreReward", result.gameObject));
		var icon = Make<Image>("Icon");
		var prefab = Make<UIRewardAnimation>("RewardAnimation", true, ("icon", icon), ("goldSprite", Resources.Load<Sprite>("gold")));
		icon.transform.SetParent(prefab.transform);
		// Index order is the same for menus, toggles and the screen fields: skills, heroes,
		// treasure, potions.
		menus = new[] { "Skills", "Heroes", "Treasure", "Potions" }.Select(n => new GameObject(n)).ToArray();
		menus[2].AddComponent<UiTreasureRoom>();
		var tabs = Make<ToggleGroup>();
		toggles = menus.Select(m => Make<Toggle>()).ToArray();
		foreach (var t in toggles) t.group = tabs;
		screen = Make<UIUpgradeScreen>("Upgrades", false, ("goSkillMenu", menus[0]), ("goHeroMenu", menus[1]), ("goTreasureMenu", menus[2]),
			("goPotionMenu", menus[3]), ("toggleSkills", toggles[0]), ("toggleHeroes", toggles[1]), ("toggleTreasure", toggles[2]),
			("togglePotions", toggles[3]), ("battleRewardAnimationPrefab", prefab.gameObject));
		// Each tab's toggle shows its menu, as the scene binds them.
		toggles[0].onValueChanged.AddListener(screen.ActionShowSkills);
		toggles[1].onValueChanged.AddListener(screen.ActionShowHeros);
		toggles[2].onValueChanged.AddListener(screen.ActionShowTreasureChamber);
		toggles[3].onValueChanged.AddListener(screen.ActionShowPotions);
		// The array is sized to every GameScreen value, but only MainScreen and Upgrades get
		// objects; the other slots stay null.
		var screens = new GameObject[Enum.GetValues(typeof(GameScreen)).Length];
		screens[(int)GameScreen.MainScreen] = new GameObject("Main");
		screens[(int)GameScreen.Upgrades] = screen.gameObject;
		mui = Make<MainUIController>(fields: ("screens", screens));
		// Runs one frame so the new components have started before any test acts on them.
		EngineHost.Frame();
	}

	[Fact]
	public void UpgradesOpenOnTheirTabAndEachTabShowsItsMenu()
	{
		var tabs = new List<GameScreen>();
		UIUpgradeScreen.OnUpgradeTabChanged += s => tabs.Add(s);
		ActiveSkillData repaired = null;
		UIUpgradeScreen.OnSkillRepairFinish += d => repaired = d;
		var dragon = new ActiveSkillData { SkillType = ActiveSkillType.Dragon };

		// Opening on Potions leaves only the fourth menu active.
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Potions);
		Assert.Equal(new[] { false, false, false, true }, menus.Select(m => m.activeSelf));
		// A skill passed as the third argument is handed to OnSkillRepairFinish, and no reward
		// dialog shows.
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Hero, dragon);
		Assert.Equal(new[] { false, true, false, false }, toggles.Select(t => t.isOn));
		Assert.Equal(new[] { false, true, false, false }, menus.Select(m => m.activeSelf));
		Assert.Same(dragon, repaired);
		Assert.False(result.gameObject.activeSelf);

		toggles[0].isOn = true;
		Assert.Equal(new[] { true, false, false, false }, menus.Select(m => m.activeSelf));
		toggles[2].isOn = true;
		// By this point each of the first three tabs has been reported twice, and TreasureChamber
		// once.
		Assert.Equal(new[] { GameScreen.Potions, GameScreen.Potions, GameScreen.Hero, GameScreen.Hero, GameScreen.SkillCardMenu, GameScreen.SkillCardMenu, GameScreen.TreasureChamber }, tabs);
		Assert.Equal(new[] { false, false, true, false }, menus.Select(m => m.activeSelf));
		// Showing the treasure tab leaves the screen in the treasure room's upgradeScreen field.
		Assert.Same(screen, Get(menus[2].GetComponent<UiTreasureRoom>(), "upgradeScreen"));

		// Closing goes back to MainScreen and hides the upgrade screen.
		screen.ActionClose();
		Assert.Equal(GameScreen.MainScreen, mui.CurrentGameScreen);
		Assert.False(screen.gameObject.activeSelf);
	}

	[Fact]
	public void MatchEndShowsTheResultThenFliesAndCreditsPointsTimesRatePlusCollectedGold()
	{
		int rank = 0;
		UIUpgradeScreen.OnGameResultKnown += r => rank = r;
		var board = Make<LeaderboardUI>();
		// The player's 5000 points fall between 9000 and 300, so the rank reported is 2.
		board.SetPlayerPoints("bot", 9000);
		board.SetPlayerPoints(PhotonNetwork.player.UserId, 5000);
		board.SetPlayerPoints("other", 300);
		game.GamePoints = 5000;
		game.GoldCollectedInSession = 15;
		game.BonusGoldCollectedInSession = 5;
		int gold = CurrencyGold.Gold;

		mui.OpenScreen(GameScreen.Upgrades, GameScreen.TreasureChamber, true);
		Assert.True(result.gameObject.activeSelf && toggles[2].isOn);
		Assert.Equal(2, rank);
		Assert.Contains("GooglePlay: achievement unlocked ACHIEVEMENT_ID_PLACEHOLDER", log);
		Assert.Contains("GooglePlay: event EVENT_ID_PLACEHOLDER +1 = 1", log);

		// The flying reward only exists after about a second, and it starts at the goldIcon
		// position.
		EngineHost.RunSeconds(1.1f);
		var fly = screen.GetComponentInChildren<UIRewardAnimation>();
		Assert.Equal("gold", fly.GetComponentInChildren<Image>().sprite.name);
		var flyIcon = fly.GetComponentInChildren<Image>().transform;
		Assert.Equal(new Vector3(100, 200, 0), fly.transform.position);
		Vector3 reached = Vector3.zero;
		// Over 78 frames the icon position is recorded while the flyer lives, so the last sample
		// is where it ended.
		for (int i = 0; i < 78; i++) { if (fly != null) reached = flyIcon.position; EngineHost.Frame(); }
		// The flyer is gone and ended within 10 units of the counter, but gold is not credited
		// yet.
		Assert.True(fly == null && CurrencyGold.Gold == gold && (reached - new Vector3(300, 500, 0)).magnitude < 10);
		EngineHost.RunSeconds(0.2f);
		// The 5000 points give 2500, and the 15 + 5 gold collected in the session brings the
		// credit to 2520.
		Assert.Equal(gold + 2520, (int)CurrencyGold.Gold);
		Assert.Equal(2520u, PlayerStats.Instance.TotalCollectedGold);
		Assert.Contains("Analytics: MatchFinished Gold=2520", log);
	}

	[Fact]
	public void UpgradeTimerShowsTheUpgradeTimeLeftOnEachTick()
	{
		var start = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		Make<TimeController>().SetServerTime(start);
		var text = Make<Text>();
		var timer = Make<UIUpgradeTimer>(null, true, ("timerText", text));
		// The end time is 125.5 s away; the half second is dropped, so the text shows "2m 5s".
		timer.Init(new ActiveSkillData { UpgradeEndTime = Helpers.UnixTimestampFromDateTime(start.AddSeconds(125.5)) });
		Assert.Equal("2m 5s", text.text);
		var shown = new List<string>();
		for (int i = 0; i < 3; i++) { EngineHost.RunSeconds(1); shown.Add(text.text); }
		Assert.Equal(new[] { "2m 4s", "2m 3s", "2m 2s" }, shown);
		// Long after the end time the text stops at "0s" rather than going negative.
		EngineHost.RunSeconds(130);
		Assert.Equal("0s", text.text);
	}

	/// <summary>The reward sequence needs a bool true and something earned; a finished repair is told all the same.</summary>
	[Fact]
	public void RewardOnlyWithTrueAndSomethingEarned()
	{
		ActiveSkillData repaired = null;
		UIUpgradeScreen.OnSkillRepairFinish += d => repaired = d;
		var skill = new ActiveSkillData();
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Potions, skill);
		Assert.Same(skill, repaired);
		game.GoldCollectedInSession = 10;
		// A false flag shows no reward even with 10 gold collected.
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Potions, false);
		game.GoldCollectedInSession = 0;
		// A true flag with nothing earned also leaves the dialog hidden.
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Potions, true);
		Assert.False(result.gameObject.activeSelf);
		game.BonusGoldCollectedInSession = 10;
		// Bonus gold alone counts as earned, so the dialog now shows.
		mui.OpenScreen(GameScreen.Upgrades, GameScreen.Potions, true);
		Assert.True(result.gameObject.activeSelf);
	}
}
