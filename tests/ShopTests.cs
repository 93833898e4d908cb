/*
 * Checks the shop screens' views of store products and of a special offer timed by the server
 * clock. The constructor fixes that clock at Noon, builds the controllers and lists the hero
 * product, then records warnings, errors and screen refreshes in log. Helpers build store entries
 * and render what a view shows as one string, so each test compares text. Expire moves the clock
 * six hours on, the length a fresh offer's timer shows.
 */
using System;
using System.Collections.Generic;
using Billing;
using TinyArmies;
using TinyArmies.Inapp_Billing;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu's controllers (balancing, clock on a server time, screens, store catalogue, special offers) with the
/// store's hero product listed; the shop parts are built with their texts and entries, each entry with its buy Button below it.</summary>
public class ShopTests : EngineTest
{
	private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
	private readonly MainUIController ui;
	private readonly SpecialOfferController offers;
	private readonly UISpecialOfferAnouncer announcer;
	private readonly List<string> log = new List<string>();

	public ShopTests()
	{
		Debug.isDebugBuild = true;
		// Plain Log messages are skipped, so log holds only warnings, errors and the screen
		// refreshes.
		Application.logMessageReceived += (text, stack, type) => { if (type != LogType.Log) log.Add(text); };
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		Make<TimeController>().SetServerTime(Noon);
		ui = Make<MainUIController>();
		Make<IABController>();
		offers = Make<SpecialOfferController>();
		announcer = Announcer();
		BillingService.AddProduct("tinyarmy.hero.1", "Hero pack", "Unlocks a hero", "4.99");
		EngineHost.Frame();
		// Subscribed after the first frame, so refreshes during start-up stay out of log.
		MainUIController.OnRefreshScreen += Refreshed;
	}

	private void Refreshed(GameScreen screen, object parameter, object parameter2) { log.Add(screen + " " + parameter); }

	private static Text Label(bool active = true)
	{
		var text = new GameObject("Text").AddComponent<Text>();
		text.gameObject.SetActive(active);
		return text;
	}

	private static UIStoreEntry Entry()
	{
		var entry = Make<UIStoreEntry>(null, true, ("textTitle", Label()), ("textPrice", Label()));
		new GameObject("Buy").AddComponent<Button>().transform.SetParent(entry.transform);
		return entry;
	}

	private static string Shown(UIStoreEntry entry)
	{
		// An inactive entry renders as "off", whatever its texts hold.
		return entry.gameObject.activeSelf ? ((Text)Get(entry, "textTitle")).text + ", " + ((Text)Get(entry, "textPrice")).text : "off";
	}

	/// <summary>
	/// Passing true includes inactive objects, so the button is found even under a hidden entry.
	/// </summary>
	private static void Buy(UIStoreEntry entry) { entry.GetComponentInChildren<Button>(true).onClick.Invoke(); }

	private UIMainMenuShop Teaser()
	{
		return Make<UIMainMenuShop>(null, true, ("goldOfferStoreEntry", Entry()), ("storeEntryHeroSale", Entry()),
			("specialOfferHeroContainerGo", new GameObject("HeroContainer")), ("specialOfferTimerText", Label()));
	}

	/// <summary>The teaser's gold entry, hero container, timer and hero entry as shown.</summary>
	private static string Shown(UIMainMenuShop shop)
	{
		var timer = (Text)Get(shop, "specialOfferTimerText");
		// Sections for hidden parts render empty, e.g. "Free gold, free | " while no offer runs.
		return Shown((UIStoreEntry)Get(shop, "goldOfferStoreEntry")) + " | " + (((GameObject)Get(shop, "specialOfferHeroContainerGo")).activeSelf ? "hero " : "")
			+ (timer.gameObject.activeSelf ? timer.text + " " + Shown((UIStoreEntry)Get(shop, "storeEntryHeroSale")) : "");
	}

	/// <summary>
	/// Six hours after Noon, an offer begun at Noon has run out.
	/// </summary>
	private static void Expire() { TimeController.Instance.SetServerTime(Noon.AddHours(6)); EngineHost.Frame(); }

	[Fact]
	public void MainMenuShopShowsTheFreeGoldOrTheHeroOfferWithItsCountdownAndOpensTheShop()
	{
		BillingService.AddProduct("tinyarmy.gold.free", "Free gold", "100 gold", "free");
		var shop = Teaser();
		Assert.Equal("Free gold, free | ", Shown(shop));
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1");
		// A hero offer hides the gold entry and prices the hero in rubies, not at the listed 4.99.
		Assert.Equal("off | hero 06:00:00 Hero pack, 50 Rubies", Shown(shop));
		EngineHost.RunSeconds(2.01f);
		// 2.01 simulated seconds take the countdown from 06:00:00 to 05:59:58.
		Assert.Equal("off | hero 05:59:58 Hero pack, 50 Rubies", Shown(shop));
		shop.gameObject.SetActive(false);
		EngineHost.RunSeconds(1f);
		Assert.Equal("05:59:58", ((Text)Get(shop, "specialOfferTimerText")).text); // a hidden teaser is left alone
		shop.gameObject.SetActive(true);
		Buy((UIStoreEntry)Get(shop, "storeEntryHeroSale"));
		Buy((UIStoreEntry)Get(shop, "goldOfferStoreEntry"));
		// Both purchases open the Shop on its Currency part, recorded through Refreshed.
		Assert.Equal(new[] { "Shop Currency", "Shop Currency" }, log);
	}

	[Fact]
	public void MainMenuShopFallsBackWhenTheOfferHasNoHeroOrRunsOutAndHidesAnUnlistedGoldProduct()
	{
		var shop = Teaser();
		// Before the free gold product is listed, the gold entry stays off.
		Assert.Equal("off | ", Shown(shop));
		BillingService.AddProduct("tinyarmy.gold.free", "Free gold", "100 gold", "free");
		// An offer whose product maps to no hero logs a warning and leaves the gold teaser in
		// place.
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.pack.freya");
		Assert.Equal("Free gold, free | ", Shown(shop));
		Assert.Contains("no HeroId was found", log[0]);
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1");
		Expire();
		Assert.Equal("Free gold, free | ", Shown(shop));
	}

	[Fact]
	public void StoreBonusOfferShowsTheHeroOfferWithItsTimeOrNotAvailable()
	{
		ui.OpenScreen(GameScreen.Shop);
		var bonus = Make<UIStoreBonusOffer>(null, true, ("specialOfferContainerGo", new GameObject("Offer")), ("textOfferNotAvailable", Label()),
			("textRemainingTime", Label()), ("storeEntry", Entry()), ("heroStoreEntry", Entry()));
		Func<string> shown = () => ((Text)Get(bonus, "textOfferNotAvailable")).gameObject.activeSelf + " " + ((GameObject)Get(bonus, "specialOfferContainerGo")).activeSelf
			+ " " + Shown((UIStoreEntry)Get(bonus, "heroStoreEntry")) + " " + (((Text)Get(bonus, "textRemainingTime")).gameObject.activeSelf ? ((Text)Get(bonus, "textRemainingTime")).text : "");
		// The rendering lists the not-available text, the offer container, the hero entry and the
		// remaining time; "True False off " means no offer.
		Assert.Equal("True False off ", shown());
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1");
		EngineHost.RunSeconds(1.01f);
		// 1.01 seconds bring the timer to 05:59:59.
		Assert.Equal("False True Hero pack, 50 Rubies 05:59:59", shown());
		Expire();
		Assert.Equal("True False off ", shown());
	}

	/// <summary>The announcer as UIFeedbackController holds it: an inactive dialog with its texts and the hero entry.</summary>
	private static UISpecialOfferAnouncer Announcer()
	{
		var panel = Make<UISpecialOfferAnouncer>(null, false, ("textTimer", Label()), ("textDescription", Label()), ("storeEntryHero", Entry()));
		Make<UIFeedbackController>(null, true, ("SpecialOfferAnouncer", panel.gameObject));
		return panel;
	}

	[Fact]
	public void StartingAnOfferAnnouncesItAndBuyingClosesTheAnnouncer()
	{
		var panel = announcer;
		BillingService.AddProduct("tinyarmy.hero.2", "Ragnar pack", "Unlocks a hero", "4.99");
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.2");
		EngineHost.RunSeconds(60f);
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1"); // in place of Ragnar's, whose announcer is still open
		EngineHost.RunSeconds(61f);
		// Freya's offer starts after 60 s and runs 61 s more, leaving 6 h − 61 s = 5:58:59, shown
		// as "5h 58m"; the description follows the newer offer.
		Assert.Equal("Unlock Freya the Swift now at a special price! 5h 58m Hero pack, 50 Rubies", ((Text)Get(panel, "textDescription")).text + " "
			+ ((Text)Get(panel, "textTimer")).text + " " + Shown((UIStoreEntry)Get(panel, "storeEntryHero")));
		Buy((UIStoreEntry)Get(panel, "storeEntryHero"));
		// Buying from the announcer closes it and leaves no feedback screen open.
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(FeedbackScreen.None, UIFeedbackController.Instance.CurrentFeedbackScreen);
	}

	[Fact]
	public void AnnouncerClosesWithoutAnOfferAndWhenTheOfferEnds()
	{
		var panel = announcer;
		// Opening with no active offer closes it at once and logs the single warning expected
		// below.
		UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.SpecialOfferAnnouncer);
		Assert.False(panel.gameObject.activeSelf);
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1");
		Assert.True(panel.gameObject.activeSelf);
		// After the clock jump the announcer closes within a second, and without another warning.
		TimeController.Instance.SetServerTime(Noon.AddHours(6));
		EngineHost.RunSeconds(1.01f);
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(new[] { "SpecialOffer Announcer was opened, ActiveSpecialOffer is null -> Close!" }, log);
	}

	[Fact]
	public void OfferIsKeptInPrefsAndEndsOnceWithAnUpdate()
	{
		offers.StartSpecialOffer(SpecialOfferType.Hero, "tinyarmy.hero.1");
		UnityEngine.Object.Destroy(offers.gameObject);
		EngineHost.RunSeconds(59f);
		Make<SpecialOfferController>();
		// Six hours less 59 seconds is 359.02 minutes; the cast comes before %, so 359 % 60 = 59,
		// showing the reloaded offer kept its start time.
		Assert.Equal(59, (int)SpecialOfferController.ActiveSpecialOffer.TimeLeft.TotalMinutes % 60);
		var updates = new List<string>();
		// Subscribed after the reload, so only the end is recorded.
		SpecialOfferController.OnSpecialOfferUpdated += (active, id) => updates.Add(active + " " + id);
		Expire();
		// A second controller made after the end still leaves a single update and no active offer.
		Make<SpecialOfferController>();
		EngineHost.Frame();
		Assert.Equal(new[] { "False tinyarmy.hero.1" }, updates);
		Assert.Null(SpecialOfferController.ActiveSpecialOffer);
	}
}
