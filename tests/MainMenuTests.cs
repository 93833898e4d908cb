/*
 * Tests for the main menu screens; each builds only the objects it needs. Components get their
 * private fields through Make or Under while inactive. MainUIController is created last over the
 * screens array, and EngineHost advances frames or seconds. The constructor stores level 7, 120 XP
 * and 7200 s played, a linear XP curve, two heroes and one selected sword card, and records every
 * log message. Assertions read shown text, active flags, star counts and the events the
 * controllers raise. The statistics test also plays two short matches to feed hero usage and
 * checks the PNG files that sharing writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.Hero;
using TinyArmies.Player;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu as the first scene holds it: the controllers, the screens under MainUIController
/// (main screen with its skill slots, level list and stats table; stats screen; waiting screen) and the bars.</summary>
public class MainMenuTests : EngineTest
{
	private static readonly ActiveSkillData Sword = new ActiveSkillData { SkillType = ActiveSkillType.Sword, Stars = 2 };
	private static readonly ActiveSkillData Dragon = new ActiveSkillData { SkillType = ActiveSkillType.Dragon, Stars = 3 };
	private readonly List<string> log = new List<string>();
	/// <summary>
	/// Indexed by (int)GameScreen; the tests put the main screen at index 0, and Screens fills
	/// whatever entries are still null.
	/// </summary>
	private readonly GameObject[] screens = new GameObject[Enum.GetValues(typeof(GameScreen)).Length];
	/// <summary>
	/// Inactive holder for the row templates that the stats table and the hero usage list copy.
	/// </summary>
	private readonly GameObject prefabs;
	private MainUIController mui;
	private SkillCardController cards;

	public MainMenuTests()
	{
		// The handler below records every log message; the skill card test looks for a warning
		// among them.
		Debug.isDebugBuild = true;
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		// These values feed the progression and stats views: 7200 s played shows as 120 played
		// minutes and 240 kcal.
		ObscuredPrefs.SetInt("PlayerLevel", 7);
		ObscuredPrefs.SetInt("XP", 120);
		ObscuredPrefs.SetInt("PlayedTime", 7200);
		Make<Balancing>(null, true, ("dontUpdateBalancing", true), ("PlayerLevelXpCurve", new AnimationCurve(new Keyframe(1, 100, 100, 100), new Keyframe(10, 1000, 100, 100))));
		Make<NetworkController>().gameObject.AddComponent<DontDestroyOnLoad>();
		Make<TimeController>();
		Make<HeroSkillController>();
		// Hero 1, Knight, is current and hero 2 is Archer; the statistics test plays one match
		// with each.
		Make<Player>(null, true, ("nation", new Nation { Heroes = { new Hero { Id = 1, Name = "Knight" }, new Hero { Id = 2, Name = "Archer" } }, CurrentHeroId = 1 }));
		// Only the sword is selected at first, so the second skill slot starts empty.
		cards = Make<SkillCardController>(null, true, ("selectedSkillCards", new List<ActiveSkillData> { Sword }));
		prefabs = Go("Prefabs", null, false);
	}

	private static GameObject Go(string name, GameObject parent, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Sets the private fields and the parent while the object is inactive, and activates it only
	/// then, so its enable code sees both.
	/// </summary>
	private static T Under<T>(GameObject parent, params (string field, object value)[] fields) where T : Component
	{
		var c = Make<T>(null, false, fields);
		c.transform.SetParent(parent.transform, false);
		c.gameObject.SetActive(true);
		return c;
	}

	private static Text Txt(GameObject parent = null) { return parent == null ? Make<Text>() : Under<Text>(parent); }

	private static string Texts(GameObject go) { return string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text)); }

	private static UISelectedSkillCard Card(GameObject parent)
	{
		return Under<UISelectedSkillCard>(parent, ("text", Txt()), ("stars", Enumerable.Range(0, 3).Select(i => new GameObject()).ToList()));
	}

	/// <summary>
	/// Renders a card as its text plus the count of active stars, e.g. "Dragon 3", or "None 0" for
	/// an empty slot.
	/// </summary>
	private static string Shown(UISkillCard card)
	{
		return ((Text)Get(card, "text")).text + " " + ((List<GameObject>)Get(card, "stars")).Count(s => s.activeSelf);
	}

	/// <summary>MainUIController over the given screens (the main screen on), after the screens' contents are built.</summary>
	private void Screens(params GameScreen[] shown)
	{
		// Finds a statistics screen built under a still inactive Stats screen, hence the
		// includeInactive search; it is null when no such screen was built.
		var stats = screens[(int)GameScreen.Stats] == null ? null : screens[(int)GameScreen.Stats].GetComponentInChildren<UIStatisticsScreen>(true);
		// Creates only the missing screens, active only for the main screen, so screens a test has
		// filled keep their contents.
		foreach (var s in shown) if (screens[(int)s] == null) screens[(int)s] = Go(s.ToString(), null, s == GameScreen.MainScreen);
		mui = Make<MainUIController>(null, true, ("screens", screens), ("statisticsScreen", stats));
		// Activates screens[0], the main screen in these tests, once the controller exists.
		screens[0].SetActive(true);
	}

	[Fact]
	public void MainScreenActionsOpenTheirScreensAndPlayJoinsTheChosenScene()
	{
		screens[0] = Go("MainScreen", null, false);
		var dropdown = Under<Dropdown>(screens[0]);
		var main = Under<UIMainScreen>(screens[0], ("levelDropDown", dropdown), ("selectedSkill1", Card(screens[0])), ("selectedSkill2", Card(screens[0])),
			("heroIconBackgroundImage", Under<Image>(screens[0])), ("heroLockedText", new GameObject()));
		Screens(GameScreen.MainScreen, GameScreen.Waiting);
		var opened = new List<string>();
		MainUIController.OnRefreshScreen += (s, p, p2) => opened.Add(s + ":" + p);
		foreach (Action a in new Action[] { main.ActionOpenSettings, main.ActionOpenClan, main.ActionOpenStats, main.ActionOpenShop, main.ActionOpenSkills, main.ActionOpenHeroes }) a();
		// Each action raises the refresh event with its screen and first parameter, in call order;
		// for example, shop opens Shop with Currency.
		Assert.Equal("Options: Clan: Stats: Shop:Currency Upgrades:SkillCardMenu Upgrades:Hero", string.Join(" ", opened));
		var introduction = Go("LeagueIntroduction", null, false);
		Make<UIFeedbackController>(null, true, ("leagueIntroductionWelcomeModule", introduction));
		main.ActionOpenLeague(); // a player new to the league sees its introduction first
		Assert.True(introduction.activeSelf);
		// The level list holds three scenes; value 2 selects Winter_scene, which Play then loads.
		Assert.Equal("Grassland_scene Desert_scene Winter_scene", string.Join(" ", dropdown.options.Select(o => o.text)));
		dropdown.value = 2;
		main.OnLevelValueChanged();
		bool started = false;
		NetworkController.OnMatchStated += () => started = true;
		main.ActionPlay();
		// Play switches to the waiting screen at once, before the match-started event is raised.
		Assert.Equal((GameScreen.Waiting, true, false), (mui.CurrentGameScreen, screens[(int)GameScreen.Waiting].activeSelf, started));
		EngineHost.RunFrames(2); // the play scene loads, then the room is joined
		Assert.Equal(("Winter_scene", true), (SceneManager.GetActiveScene().name, started));
	}

	[Fact]
	public void SkillSlotsAndHeroIconFollowTheControllers()
	{
		screens[0] = Go("MainScreen", null, false);
		UISelectedSkillCard slot1 = Card(screens[0]), slot2 = Card(screens[0]);
		Sprite heroSprite = new Sprite(), lockSprite = new Sprite();
		var icon = Under<Image>(screens[0]);
		var lockedText = new GameObject();
		Under<UIMainScreen>(screens[0], ("levelDropDown", Under<Dropdown>(screens[0])), ("selectedSkill1", slot1), ("selectedSkill2", slot2),
			("heroIconBackgroundImage", icon), ("heroIconSprite", heroSprite), ("heroIconLockSprite", lockSprite), ("heroLockedText", lockedText));
		Screens(GameScreen.MainScreen);
		EngineHost.Frame();
		// At level 7 the first slot shows the selected sword, the second is empty, and the hero
		// icon shows the lock sprite and the locked text.
		Assert.Equal(("Sword 2", "None 0", lockSprite, true), (Shown(slot1), Shown(slot2), icon.sprite, lockedText.activeSelf));
		cards.SetSkillCardSelected(Dragon, true);
		Assert.Equal("Dragon 3", Shown(slot2));
		// With a list of three cards and a SaveController present, after a frame the two slots
		// show the first two cards.
		Set(cards, "selectedSkillCards", new List<ActiveSkillData> { Dragon, Sword, Dragon });
		Make<SaveController>();
		EngineHost.Frame();
		Assert.Equal(("Dragon 3", "Sword 2"), (Shown(slot1), Shown(slot2)));
		// At level 10 with no cards selected, just re-enabling the main screen refreshes the slots
		// to empty, the icon to the hero sprite and hides the lock text.
		ObscuredPrefs.SetInt("PlayerLevel", 10);
		screens[0].SetActive(false);
		Set(cards, "selectedSkillCards", new List<ActiveSkillData>());
		screens[0].SetActive(true);
		Assert.Equal(("None 0", "None 0", heroSprite, false), (Shown(slot1), Shown(slot2), icon.sprite, lockedText.activeSelf));
	}

	[Fact]
	public void PlayerProgressionShowsTheLevelAndXpOnEnable()
	{
		var texts = new[] { Txt(), Txt(), Txt() };
		var fill = Make<Image>();
		Make<UIPlayerProgression>(null, true, ("currentPlayerLevelText", texts[0]), ("nextPlayerLevelText", texts[1]), ("textXpProgress", texts[2]), ("levelFillBarImage", fill));
		Assert.Equal("LV 7 LV 8 120/700 XP", string.Join(" ", texts.Select(t => t.text)));
		Assert.Equal(120f / 700f, fill.fillAmount, 4);
	}

	[Fact]
	public void CurrencyBarShowsOnTheShopScreensAndTheLabelShowsThePlayersName()
	{
		var bar = Make<UiCurrencyBar>();
		Screens(GameScreen.MainScreen);
		EngineHost.Frame();
		Assert.Equal((GameScreen.MainScreen, false), (mui.CurrentGameScreen, bar.gameObject.activeSelf));
		// Where is lazy, so string.Join enumerates it: each screen is opened in enum order and
		// kept if the bar is active right after.
		var shownOn = Enum.GetValues(typeof(GameScreen)).Cast<GameScreen>().Where(s => { mui.OpenScreen(s); return bar.gameObject.activeSelf; });
		Assert.Equal("Upgrades SkillCardMenu Hero Potions TreasureChamber Shop Stats", string.Join(" ", shownOn));
		Player.Instance.PlayerName = "Ada";
		var label = Txt();
		Make<UiLabelPlayerName>(null, true, ("textPlayerName", label));
		// The label stays empty until a SaveController exists and a frame passes. After that a
		// name change reaches the existing label, and a new label shows the name at once.
		Assert.Null(label.text);
		Make<SaveController>();
		EngineHost.Frame();
		Assert.Equal("Ada", label.text);
		Player.Instance.PlayerName = "Bob";
		var later = Txt();
		Make<UiLabelPlayerName>(null, true, ("textPlayerName", later));
		Assert.Equal(("Bob", "Bob"), (label.text, later.text));
	}

	[Fact]
	public void SkillCardShowsItsTypeAndSlotIdNeedsSlotData()
	{
		var card = Card(Go("Card", null));
		card.InitSkillCard(Dragon, true);
		// Before SlotData is set, SlotId is -1 and a warning is logged.
		Assert.Equal(("Dragon 3", -1), (Shown(card), card.SlotId));
		Assert.Contains(log, l => l.StartsWith("Accessing UiSkillCardBase.SlotId before initialization"));
		card.SlotData = new SkillCardSlotData { SlotId = 1 };
		Assert.Equal(1, card.SlotId);
	}

	[Fact]
	public void WaitingDotsLightOneChildPerTickInTurn()
	{
		var dots = Go("Dots", null);
		var images = Enumerable.Range(0, 3).Select(i => Under<Image>(dots)).ToArray();
		dots.AddComponent<UIWaitingPointProgress>();
		var seen = new List<string>();
		for (int i = 0; i < 4; i++)
		{
			seen.Add(string.Concat(images.Select(d => d.color == Color.white ? "o" : ".")));
			EngineHost.RunSeconds(1f);
		}
		// No dot is lit at the start; then one per second, in child order.
		Assert.Equal("... o.. .o. ..o", string.Join(" ", seen));
	}

	[Fact]
	public void StatisticsShowHeroUsageAndStatsAndShareWritesAPng()
	{
		Make<GameController>();
		// Hero 1 plays 3 s and the match ends by stopping the battle timer; hero 2 plays 1 s and
		// the match is cancelled. Usage then reads 3/4 = 75 % and 1/4 = 25 %.
		foreach (var (hero, seconds, end) in new (int, float, Action)[] { (1, 3f, TimeController.Instance.StopBattleTimer), (2, 1f, () => GameController.Instance.CancelGame(false)) })
		{ // a match with each hero: left, then cancelled (the player idle)
			Player.Instance.CurrentNation.CurrentHeroId = hero;
			PhotonNetwork.JoinRandomRoom();
			EngineHost.RunSeconds(seconds);
			end();
		}
		Make<SaveController>();
		screens[0] = Go("MainScreen", null);
		var entry = Go("StatsEntry", prefabs);
		// The row template holds two Texts, filled with the stat's name and its value.
		Txt(entry); Txt(entry);
		var table = Go("Table", screens[0]);
		Under<UIStatsMainMenu>(screens[0], ("statsEntryGo", entry), ("content", table), ("statsToShow", new List<PlayerStatsType> { PlayerStatsType.PlayedMinutes, PlayerStatsType.KcalBurned }));
		Assert.Equal("PlayedMinutes 120 KcalBurned 240", Texts(table));
		screens[(int)GameScreen.Stats] = Go("Stats", null, false);
		var menu = Go("StatsMenu", screens[(int)GameScreen.Stats], false);
		Toggle stats = Under<Toggle>(menu), soon1 = Under<Toggle>(menu), soon2 = Under<Toggle>(menu);
		var screen = Under<UIStatisticsScreen>(screens[(int)GameScreen.Stats], ("goStatsMenu", menu), ("toggleStats", stats), ("toggleCommingSoon1", soon1), ("toggleCommingSoon2", soon2));
		var row = Go("HeroRow", prefabs);
		var rowEntry = row.AddComponent<UIHeroUsageEntry>();
		Set(rowEntry, "heroNameText", Txt(row));
		Set(rowEntry, "shareText", Txt(row));
		Set(rowEntry, "shareFillImage", Under<Image>(row));
		var content = Go("Content", menu);
		Under<UIStatsHeroUsage>(menu, ("heroUsageEntryGo", row), ("Content", content));
		var share = Under<UIStatsMenu>(menu);
		var camera = Make<Camera>("GuiCamera");
		camera.gameObject.tag = "GuiCamera";
		Screens(GameScreen.MainScreen);
		EngineHost.Frame();
		// Opens the Stats screen and its statistics tab; the first coming-soon toggle is off and
		// not interactable.
		mui.OpenScreen(GameScreen.Stats, GameScreen.Stats);
		screen.ActionShowStatistics(true);
		Assert.Equal((true, false, false, "Knight 75 % Archer 25 %"), (stats.isOn, soon1.isOn, soon1.interactable, Texts(content)));
		// Shares once as Android and once as iPhone, with three frames each, giving two PNG files
		// and one recorded share per platform.
		Application.platform = RuntimePlatform.Android;
		share.ActionShare();
		EngineHost.RunFrames(3);
		Application.platform = RuntimePlatform.IPhonePlayer;
		share.ActionShare();
		EngineHost.RunFrames(3);
		var png = Directory.GetFiles(Application.persistentDataPath, "ScreenShot_*.png");
		Assert.Equal(2, png.Length);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png[0]).Take(4));
		Assert.Equal(("My battle stats", Screen.width), (AndroidSocialGate.Shared.Single().caption, IOSSocialManager.Instance.Shared.Single().image.width));
		// With 60 s played, the main screen's table refills as 1 minute and 2 kcal once the frame
		// ends.
		ObscuredPrefs.SetInt("PlayedTime", 60);
		mui.OpenScreen(GameScreen.MainScreen);
		Assert.Equal(4, table.transform.childCount); // filled once: two rows, and the two cleared ones go at the frame's end
		EngineHost.Frame();
		Assert.Equal("PlayedMinutes 1 KcalBurned 2", Texts(table));
	}
}
