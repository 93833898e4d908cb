/*
 * Sets up and drives one headless run of the game's first scene. Main maps the remote bases to
 * local ports, seeds prefs and the store, then builds each controller and the main-menu, upgrade,
 * feedback and welcome objects through Build, Under and Fill. Those helpers create each object
 * inactive, write its inspector fields by reflection and only then activate it. After one
 * simulated second, Main plays a fixed series of taps, pushes and XP gains, logging what each one
 * changes. A final two seconds let the battle scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Billing;
using CodeStage.AntiCheat.Detectors;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.Hero;
using TinyArmies.Inapp_Billing;
using TinyArmies.Mission;
using TinyArmies.Networking;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using TinyArmies.UI.Feedback;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. It builds the objects of the game's first scene with the
/// inspector fields the scripts read, runs a few simulated seconds and prints the log.
/// </summary>
public static class Program
{
	/// <summary>
	/// The object that every controller is parented to; it must be assigned before the first Build
	/// call, since a null parent leaves objects at the scene root.
	/// </summary>
	private static GameObject kept;

	/// <summary>Arguments: the ports of the storage and backend stand-ins (README); without them the game runs offline.</summary>
	public static void Main(string[] args)
	{
		Debug.isDebugBuild = true;
		// With no first argument, storage maps to port 1 on the loopback host.
		var storage = args.Length > 0 ? "http://127.0.0.1:" + args[0] + "/" : "http://127.0.0.1:1/";
		var backend = args.Length > 1 ? "http://127.0.0.1:" + args[1] + "/" : "http://127.0.0.1:1/";
		// Mapped before any controller is built, so the mapping is already in place when one of
		// them first runs.
		EngineHost.MapUrl("https://storage.example/", storage);
		EngineHost.MapUrl("https://backend.example/", backend);
		PlayerPrefs.SetInt("TutorialStep", 8); // a player past the tutorial: pushes bring gifts only then
		BillingService.AddProduct("tinyarmy.gold.free", "Free gold", "100 gold", "free"); // the store's product list
		kept = new GameObject("Controllers");
		kept.AddComponent<DontDestroyOnLoad>();

		// Subscribed before Balancing is built, so an update raised while it starts is not missed.
		Balancing.OnBalancingUpdated += () => DebugController.Log("Balancing: max level " + Balancing.Instance.MaxPlayerLevel + ", " + Balancing.Instance.LeagueTeams.Count + " league teams");
		// The curve runs from 100 at level 1 to 5000 at level 50, with both tangents at 100; it is
		// set before activation, so Balancing's Awake reads it.
		Build<Balancing>("Balancing", ("PlayerLevelXpCurve", new AnimationCurve(new Keyframe(1, 100, 100, 100), new Keyframe(50, 5000, 100, 100))));
		var cheat = Build<CheatDetection>("CheatDetection");
		// Needs the CheatDetection instance built first, because its handler is the callback.
		ObscuredCheatingDetector.StartDetection(cheat.OnObscuredTypeCheatingDetected);
		// Each Build runs that component's Awake before the next line, so a controller that reads
		// another's Instance while waking must come after it.
		Build<GameState>("GameState");
		Build<AnalyticsController>("AnalyticsController");
		Build<ServerCommunicationController>("ServerCommunicationController");
		Build<TimeController>("TimeController");
		Build<NetworkController>("NetworkController");
		Build<TutorialController>("TutorialController");
		Build<PerformanceMonitorController>("PerformanceMonitor");
		Build<OptionController>("OptionController");
		Build<RemoteNotificationController>("RemoteNotificationController");
		Build<OneSignalController>("OneSignalController");
		var offers = Build<OfferController>("OfferController");
		Build<IABController>("IABController");
		Build<SpecialOfferController>("SpecialOfferController");
		Build<MissionController>("MissionController");
		Build<GameController>("GameController");
		Build<Player>("Player");
		Build<HeroSkillController>("HeroSkillController");
		// The selection starts with a two-star Sword card; a three-star Dragon card is selected
		// later, after the first simulated second.
		var cards = Build<SkillCardController>("SkillCardController", ("selectedSkillCards", new List<ActiveSkillData> { new ActiveSkillData { SkillType = ActiveSkillType.Sword, Stars = 2 } }));
		// The save game loads once the device's registration with the backend has ended; then the finished offers come.
		SaveController.OnSaveGameLoaded += () => DebugController.Log("Save game loaded");
		// Built after the handler above is subscribed, so the save-loaded event is logged.
		Build<CloudSaveAndroid>("CloudSave");
		Build<SaveController>("SaveController");

		// The main menu: one object per GameScreen under MainUIController (the main screen shown), the currency bar above them.
		var screens = new GameObject[Enum.GetValues(typeof(GameScreen)).Length];
		// Screen i is named after the GameScreen member whose value is i. Only index 0, the main
		// screen, starts active.
		for (int i = 0; i < screens.Length; i++) { screens[i] = new GameObject(((GameScreen)i).ToString()); screens[i].SetActive(i == 0); }
		// The screens are passed in before activation, so MainUIController's Awake sees all of
		// them.
		var ui = Build<MainUIController>("MainUIController", ("screens", screens));
		// A null parent puts the currency bar at the scene root, so it is not kept across scene
		// loads.
		var bar = Under<UiCurrencyBar>(null, "CurrencyBar");
		var main = screens[0];
		// Four separate Text objects, all named "Text", on the main screen.
		Text name = Txt(main), level = Txt(main), nextLevel = Txt(main), xp = Txt(main);
		// Card gives each slot an empty star list and a Text child.
		UISelectedSkillCard slot1 = Card(main), slot2 = Card(main);
		// Not parented and given no component; only its activeSelf is read later.
		var heroLocked = new GameObject("HeroLocked");
		var levels = Under<Dropdown>(main, "Levels");
		// Fields are matched by name string; Fill skips a name it cannot find without any error.
		var mainScreen = Under<UIMainScreen>(main, "UIMainScreen", ("levelDropDown", levels), ("selectedSkill1", slot1), ("selectedSkill2", slot2),
			("heroIconBackgroundImage", Under<Image>(main, "HeroIcon")), ("heroLockedText", heroLocked));
		Under<UIPlayerProgression>(main, "Progression", ("currentPlayerLevelText", level), ("nextPlayerLevelText", nextLevel), ("textXpProgress", xp));
		Under<UiLabelPlayerName>(main, "PlayerName", ("textPlayerName", name));
		UIStoreEntry gold = Entry(main), hero = Entry(main);
		Under<UIMainMenuShop>(main, "Shop", ("goldOfferStoreEntry", gold), ("storeEntryHeroSale", hero), ("specialOfferHeroContainerGo", new GameObject("HeroOffer")), ("specialOfferTimerText", Txt(main)));
		var upgrades = screens[(int)GameScreen.Upgrades];
		// The upgrade screen's four tabs: a toggle each in one group, bound to its ActionShow method, and the tab's menu.
		var tabGroup = Under<ToggleGroup>(upgrades, "Tabs");
		// Tabs, menus and the shows array below share one order, so index i pairs a tab with its
		// menu and handler.
		var tabs = Array.ConvertAll(new[] { "Skills", "Heroes", "Treasure", "Potions" }, t => Under<Toggle>(upgrades, t));
		var menus = Array.ConvertAll(new[] { "SkillMenu", "HeroMenu", "TreasureMenu", "PotionMenu" }, m => new GameObject(m));
		// Only the treasure menu carries a component; the others are bare objects.
		menus[2].AddComponent<UiTreasureRoom>();
		var upgradeScreen = Fill(upgrades.AddComponent<UIUpgradeScreen>(), ("toggleSkills", tabs[0]), ("toggleHeroes", tabs[1]), ("toggleTreasure", tabs[2]), ("togglePotions", tabs[3]),
			("goSkillMenu", menus[0]), ("goHeroMenu", menus[1]), ("goTreasureMenu", menus[2]), ("goPotionMenu", menus[3]));
		UnityEngine.Events.UnityAction<bool>[] shows = { upgradeScreen.ActionShowSkills, upgradeScreen.ActionShowHeros, upgradeScreen.ActionShowTreasureChamber, upgradeScreen.ActionShowPotions };
		// Putting all four toggles in one group makes turning one on turn the others off.
		for (int i = 0; i < tabs.Length; i++) { tabs[i].group = tabGroup; tabs[i].onValueChanged.AddListener(shows[i]); }

		// The feedback dialogs: each an inactive child of the controller, the not-enough-currency one with its texts.
		var feedback = Build<UIFeedbackController>("FeedbackController");
		var amountText = new GameObject("Amount").AddComponent<Text>();
		var currencyText = new GameObject("Currency").AddComponent<Text>();
		// Only the fields UIFeedbackController declares itself, private and per instance, are
		// found; public or inherited ones are not filled.
		foreach (var f in typeof(UIFeedbackController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (f.FieldType != typeof(GameObject)) continue;
			var dialog = new GameObject(f.Name);
			dialog.transform.SetParent(feedback.transform);
			dialog.SetActive(false);
			// Only the field named NotEnoughCurrency gets the dialog with amount and currency
			// texts; every other dialog gets a plain base panel.
			if (f.Name == "NotEnoughCurrency") Fill(dialog.AddComponent<UINotEnoughCurrency>(), ("textAmount", amountText), ("textCurrency", currencyText));
			else dialog.AddComponent<UIFeedbackPanelBase>();
			// Set after the controller was activated at its Build, so its Awake ran with these
			// fields unset.
			f.SetValue(feedback, dialog);
		}

		var pages = new GameObject[2];
		var indicators = new UIPageIndicator[2];
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i] = new GameObject("WelcomePage" + i);
			// Only the first welcome page starts shown.
			pages[i].SetActive(i == 0);
			indicators[i] = Build<UIPageIndicator>("PageIndicator" + i, ("ImageOpen", new GameObject().AddComponent<Image>()), ("ImageClosed", new GameObject().AddComponent<Image>()));
		}
		var welcome = Build<UIWelcomeModule>("WelcomeModule", ("pages", pages), ("pageIndicators", indicators));

		// Lets Start and the first frames of every built object run before the scripted actions
		// below.
		EngineHost.RunSeconds(1f);
		DebugController.Log("Finished offers credited: " + offers.GetRewardedCoins() + " coins; gold " + (int)CurrencyGold.Gold + ", rubies " + (int)CurrencyRuby.Rubies + ", rewarded invites " + LeagueController.GetRewardedLeagueInvites());
		Player.Instance.PlayerName = "Ada";
		// Selects a second card while the main screen is live, so the log shows whether both slots
		// update.
		cards.SetSkillCardSelected(new ActiveSkillData { SkillType = ActiveSkillType.Dragon, Stars = 3 }, true);
		DebugController.Log("Main screen: " + Shown(name, level, nextLevel, xp) + ", skills " + Shown(slot1, slot2) + ", hero locked " + heroLocked.activeSelf
			+ ", levels " + string.Join("/", levels.options.ConvertAll(o => o.text)) + ", shop teaser " + Shown(gold) + ", currency bar " + bar.gameObject.activeSelf);
		var mission = MissionController.Instance.GetCurrentMission();
		DebugController.Log("Mission " + mission.MissionID + ": " + mission.CurrentValue + "/" + mission.TargetValue);
		Level.AddXp(250);
		DebugController.Log("Level " + (int)Level.PlayerLevel + ", XP " + (int)Level.CurrentXp + " (" + Level.GetXpAmountForLevelUp() + " to the next level), gold " + (int)CurrencyGold.Gold + ", user id " + GameState.Instance.UserIdFromServer);
		SaveController.Instance.Save();
		// The amount and currency texts read just below are the ones wired into this dialog.
		feedback.OpenFeedbackScreen(FeedbackScreen.NotEnoughCurrency, new Reward(RewardType.Rubies, 30));
		DebugController.Log("Dialog " + feedback.CurrentFeedbackScreen + ": " + amountText.text + " " + currencyText.text);
		// The no-argument lookup skips inactive objects, so it finds the dialog only while it is
		// active.
		feedback.GetComponentInChildren<UINotEnoughCurrency>().ActionClose();
		welcome.ActionNextPage();
		DebugController.Log("Welcome page 2 shown: " + pages[1].activeSelf);
		// A second "next" on the last of the two pages is expected to close the module.
		welcome.ActionNextPage();
		DebugController.Log("Welcome module closed: " + !welcome.gameObject.activeSelf);
		// The gift is tied to the tutorial step set at the start of Main.
		OneSignal.OpenNotification(new Dictionary<string, object> { { "GiftGold", 100 }, { "OpenGameScreen", "Potions" } });
		DebugController.Log("Push opened " + ui.CurrentGameScreen + " (potions tab on " + tabs[3].isOn + ", menus shown: " + string.Join(" ", Array.FindAll(menus, m => m.activeSelf).Select(m => m.name)) + "), gold " + (int)CurrencyGold.Gold + ", currency bar " + bar.gameObject.activeSelf);
		upgradeScreen.ActionClose();
		DebugController.Log("Back on " + ui.CurrentGameScreen + ": " + Shown(name, level, nextLevel, xp) + ", currency bar " + bar.gameObject.activeSelf);
		// Simulates a tap on the Buy button that Entry placed under the gold entry.
		gold.GetComponentInChildren<Button>().onClick.Invoke();
		DebugController.Log("Shop teaser tapped: " + ui.CurrentGameScreen + ", currency bar " + bar.gameObject.activeSelf);
		ui.OpenScreen(GameScreen.MainScreen);
		mainScreen.ActionPlay();
		DebugController.Log("Play tapped: " + ui.CurrentGameScreen + " shown " + screens[(int)GameScreen.Waiting].activeSelf);
		// Two more simulated seconds after Play, so the battle scene can load.
		EngineHost.RunSeconds(2f);
		DebugController.Log("Battle scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", screen " + ui.CurrentGameScreen + "; ran " + Time.frameCount + " frames, " + Time.time.ToString("0.00") + " s");
	}

	/// <summary>A controller: its object kept across scene loads (under the DontDestroyOnLoad object).</summary>
	private static T Build<T>(string name, params (string field, object value)[] fields) where T : Component
	{
		// A Build is an Under whose parent is the kept controllers object.
		return Under<T>(kept, name, fields);
	}

	/// <summary>Adds a component on a new inactive object under the parent, sets its inspector fields, then activates it (Awake sees them).</summary>
	private static T Under<T>(GameObject parent, string name, params (string field, object value)[] fields) where T : Component
	{
		var go = new GameObject(name);
		// Created inactive so Awake and OnEnable wait until the fields are written.
		go.SetActive(false);
		// False keeps the new object's local position at its default rather than preserving its
		// world position.
		if (parent != null) go.transform.SetParent(parent.transform, false);
		var component = Fill(go.AddComponent<T>(), fields);
		go.SetActive(true);
		return component;
	}

	private static Text Txt(GameObject parent) { return Under<Text>(parent, "Text"); }

	private static UISelectedSkillCard Card(GameObject parent)
	{
		var card = Under<UISelectedSkillCard>(parent, "SkillCard", ("stars", new List<GameObject>()));
		// The text is set after activation, because its Text object can only be created under the
		// card's object once that exists; so Awake sees the stars but not the text.
		return Fill(card, ("text", Txt(card.gameObject)));
	}

	/// <summary>A store entry with its texts and its buy Button below it.</summary>
	private static UIStoreEntry Entry(GameObject parent)
	{
		var entry = Under<UIStoreEntry>(parent, "StoreEntry");
		Fill(entry, ("textTitle", Txt(entry.gameObject)), ("textPrice", Txt(entry.gameObject)));
		// The Buy button has no listener here; whatever reacts to its click must be wired by
		// UIStoreEntry itself.
		Under<Button>(entry.gameObject, "Buy");
		return entry;
	}

	/// <summary>The texts shown on each part ("off" for a hidden one).</summary>
	private static string Shown(params Component[] parts)
	{
		// A hidden part gives "off"; otherwise every active Text beneath it is quoted and the
		// results are joined with spaces, so a part holding "Ada" and "3" gives 'Ada' '3'.
		return string.Join(" ", Array.ConvertAll(parts, p => p.gameObject.activeSelf ? string.Join(" ", Array.ConvertAll(p.GetComponentsInChildren<Text>(), t => "'" + t.text + "'")) : "off"));
	}

	private static T Fill<T>(T component, params (string field, object value)[] fields) where T : Component
	{
		foreach (var (field, value) in fields)
		{
			// Walks up the base types, because GetField does not return private fields declared on
			// a base class.
			for (var t = component.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// The most derived match wins. A name found on no type is skipped, and a value of
				// the wrong type makes SetValue throw.
				if (f != null) { f.SetValue(component, value); break; }
			}
		}
		return component;
	}
}
