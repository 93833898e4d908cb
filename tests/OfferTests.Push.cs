/*
 * Tests how an opened push notification is handled once the push scene exists. PushScene makes the
 * controllers in a fixed order and records the first parameter of each screen refresh in
 * refreshedWith. A notification opened before the scene is acted on only after the save game loads
 * in the next frame: gifts are credited outside the tutorial, currency tags are sent and the named
 * screen opens. Later notifications switch screens at once.
 */
using System.Collections.Generic;
using Enums;
using TinyArmies;
using TinyArmies.Networking;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using Xunit;

/// <summary>Push notifications (OneSignalController.cs).</summary>
public partial class OfferTests
{
	object refreshedWith;

	/// <summary>The push scene as the host builds it; the save game loads in the next frame.</summary>
	MainUIController PushScene(int tutorialSteps)
	{
		Make<TutorialController>(fields: ("StepCount", tutorialSteps));
		Make<OptionController>();
		Make<NetworkController>();
		Make<RemoteNotificationController>();
		var ui = Make<MainUIController>(fields: ("screens", Screens()));
		Make<UIFeedbackController>(fields: ("leagueIntroductionWelcomeModule", new GameObject()));
		MainUIController.OnRefreshScreen += (s, p, p2) => refreshedWith = p;
		Make<OneSignalController>();
		Make<SaveController>();
		return ui;
	}

	[Fact]
	public void OpenedPushCreditsItsGiftsSendsTagsAndOpensItsScreenOnceTheSaveGameLoaded()
	{
		OneSignal.OpenNotification(new Dictionary<string, object> { { "GiftGold", 100 }, { "GiftGlobes", "3" }, { "GiftRubies", 5 }, { "GiftSkill", 2 }, { "OpenGameScreen", "Potions" } });
		var ui = PushScene(0);
		EngineHost.Frame();
		// Gifts add to the save game's starting amounts: 2000 + 100 gold, 10 + 3 globes from the
		// string "3", and 30 + 5 rubies; the tags then name the band each total falls into.
		Assert.Equal(new[] { 2100, 13, 35 }, new int[] { CurrencyGold.Gold, CurrencyGlobe.Globes, CurrencyRuby.Rubies });
		Assert.Equal(2, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("SkillCards", 0));
		Assert.Equal(new Dictionary<string, string> { { "GoldReached", "2000+" }, { "GlobesReached", "10+" }, { "RubiesReached", "10-49" } }, OneSignal.Tags);
		Assert.True(OneSignal.RegisteredForPush);
		// Potions opens as the Upgrades screen, with Potions handed on as the refresh parameter.
		Assert.Equal(GameScreen.Upgrades, ui.CurrentGameScreen);
		Assert.Equal(GameScreen.Potions, refreshedWith);
		// Shop passes the currency shop type as its parameter, while Battle and Stats pass none.
		foreach (var (open, screen, parameter) in new (string, GameScreen, object)[] { ("Shop", GameScreen.Shop, IabShopType.Currency), ("Battle", GameScreen.Waiting, null), ("Stats", GameScreen.Stats, null) })
		{
			OneSignal.OpenNotification(new Dictionary<string, object> { { "OpenGameScreen", open } });
			Assert.Equal(screen, ui.CurrentGameScreen);
			Assert.Equal(parameter, refreshedWith);
		}
		OneSignal.OpenNotification(new Dictionary<string, object> { { "OpenGameScreen", "LeagueJoin" } });
		Assert.Equal(FeedbackScreen.LeagueIntroductionWM, UIFeedbackController.Instance.CurrentFeedbackScreen); // the league, introduced first
	}

	[Fact]
	public void NoGiftsDuringTheTutorialAndAnOpenedScreenIsNotReopenedByTheNextSaveLoad()
	{
		OneSignal.OpenNotification(new Dictionary<string, object> { { "GiftGold", 100 } });
		var ui = PushScene(1);
		EngineHost.Frame();
		// At tutorial step 1 the 100-gold gift is dropped, leaving the starting 2000.
		Assert.Equal(2000, (int)CurrencyGold.Gold);
		PlayerPrefs.SetInt("TutorialStep", 1);
		OneSignal.OpenNotification(new Dictionary<string, object> { { "OpenGameScreen", "Clan" } });
		ui.OpenScreen(GameScreen.MainScreen);
		SaveController.Instance.LoadCloudSave(SaveGame.OfProgress(SaveController.Instance.PlayedTime));
		// Loading a save again after MainScreen was opened leaves MainScreen in place, so the
		// earlier notification's screen is not opened a second time.
		Assert.Equal(GameScreen.MainScreen, ui.CurrentGameScreen);
	}
}
