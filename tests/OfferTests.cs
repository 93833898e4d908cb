/*
 * Tests how finished offers are credited and how the main menu switches screens. Offers wraps
 * transaction objects into the {"transactions":[...]} shape the offer controller reads. Screens
 * makes one object per GameScreen value, so an enum value cast to int finds its object. The
 * backend test seeds a local server with one user's transactions and checks that each one is
 * credited once after registration and the save load, after which the server holds none for that
 * user.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using StandInServers;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using Xunit;

/// <summary>Finished offers (backend stand-in) and the main menu's screen switching.</summary>
public partial class OfferTests : EngineTest
{
	public OfferTests()
	{
		Make<Balancing>(fields: ("dontUpdateBalancing", true));
		Make<GameState>();
	}

	static JSONObject Offers(string transactions) { return new JSONObject("{\"transactions\":[" + transactions + "]}"); }

	/// <summary>One object per game screen, named after it, in the enum's order.</summary>
	static GameObject[] Screens()
	{
		var screens = new GameObject[Enum.GetValues(typeof(GameScreen)).Length];
		// Index i holds the object named after (GameScreen)i, so screens[(int)GameScreen.Shop] is
		// the Shop object while the enum values run from 0 to Length - 1.
		for (int i = 0; i < screens.Length; i++) screens[i] = new GameObject(((GameScreen)i).ToString());
		return screens;
	}

	[Fact]
	public void FinishedOffersFromTheBackendAreCreditedOnceAfterTheRegistrationAndTheSaveGameLoad()
	{
		// The engine maps the backend address to the server on this free port.
		int port = FreePort();
		// Transaction a appears twice with the same id; e, f and g have an unknown currency, a
		// zero amount and no amount.
		const string seed = "{\"users\":{\"1001\":{\"device_id\":\"device-1\",\"transactions\":[" +
			"{\"id\":\"a\",\"type\":\"custom\",\"currency\":\"gold\",\"amount\":500},{\"id\":\"a\",\"type\":\"custom\",\"currency\":\"gold\",\"amount\":500}," +
			"{\"id\":\"b\",\"type\":\"custom\",\"currency\":\"gems\",\"amount\":20},{\"id\":\"c\",\"type\":\"invite\",\"currency\":\"globes\",\"amount\":3}," +
			"{\"id\":\"d\",\"type\":\"rewarded_push\",\"currency\":\"gold\",\"amount\":7},{\"id\":\"e\",\"type\":\"custom\",\"currency\":\"none\",\"amount\":5}," +
			"{\"id\":\"f\",\"type\":\"custom\",\"currency\":\"gold\",\"amount\":0},{\"id\":\"g\",\"type\":\"custom\",\"currency\":\"gold\"}]}}}";
		using (BackendServer.Start(port, seed, out var state))
		{
			EngineHost.MapUrl("https://backend.example/", "http://127.0.0.1:" + port + "/");
			Make<ServerCommunicationController>();
			var offers = Make<OfferController>();
			Make<SaveController>();
			EngineHost.RunFrames(3);
			Assert.Equal("1001", GameState.Instance.UserIdFromServer);
			// Gold 2000 + 500 shows the duplicate a paid once; the 20 gems add to 30 rubies, the
			// invite adds 3 globes, and d's 7 gold is not added here.
			Assert.Equal(new[] { 2500, 13, 50 }, new int[] { CurrencyGold.Gold, CurrencyGlobe.Globes, CurrencyRuby.Rubies });
			Assert.Equal(1, LeagueController.GetRewardedLeagueInvites());
			Assert.Equal(530, offers.GetRewardedCoins());
			offers.GiveUserRewardedCoins();
			// Giving out the rewarded coins resets the counter to 0, and the server then holds no
			// transactions for the user.
			Assert.Equal(0, offers.GetRewardedCoins());
			Assert.Null(state["users"]["1001"]["transactions"]);
		}
	}

	[Fact]
	public void AnInviteBeyondTheRewardListIsCountedUnpaidAndAnUnknownCurrencyPaysNothing()
	{
		var offers = Make<OfferController>();
		// Every invite reward is used up beforehand, so invite 1 is counted (Count + 1) but pays
		// no gold; only the 40 custom gold joins the 2000, and "stars" pays nothing.
		for (int i = 0; i < Balancing.Instance.LeagueInviteRewards.Count; i++) LeagueController.IncreaseRewardedLeagueInvites();
		offers.ReceivedFinishedOffers(Offers("{\"id\":\"1\",\"type\":\"invite\",\"currency\":\"gold\",\"amount\":100},{\"id\":\"2\",\"type\":\"custom\",\"currency\":\"gold\",\"amount\":40},{\"id\":\"3\",\"type\":\"custom\",\"currency\":\"stars\",\"amount\":60}"));
		Assert.Equal(2040, (int)CurrencyGold.Gold);
		Assert.Equal(Balancing.Instance.LeagueInviteRewards.Count + 1, LeagueController.GetRewardedLeagueInvites());
		Assert.Equal(200, offers.GetRewardedCoins());
	}

	[Fact]
	public void OpenScreenShowsOnlyItsObjectAndHandsOnTheParameters()
	{
		var screens = Screens();
		var ui = Make<MainUIController>(fields: ("screens", screens));
		var changed = new List<GameScreen>();
		object[] refreshed = null;
		MainUIController.OnGameScreenChanged += s => changed.Add(s);
		MainUIController.OnRefreshScreen += (s, p, p2) => refreshed = new[] { s, p, p2 };
		// OpenScreen's second and third arguments are handed to OnRefreshScreen after the screen
		// itself; when left out, they arrive as null.
		ui.OpenScreen(GameScreen.Upgrades, GameScreen.Hero, true);
		Assert.Equal(GameScreen.Upgrades, ui.CurrentGameScreen);
		Assert.Equal(new[] { "Upgrades" }, Array.ConvertAll(Array.FindAll(screens, s => s.activeSelf), s => s.name));
		Assert.Equal(new object[] { GameScreen.Upgrades, GameScreen.Hero, true }, refreshed);
		ui.OpenScreen(GameScreen.Shop);
		// Opening Shop switches the Upgrades object off, so only one screen object is active at a
		// time.
		Assert.True(screens[(int)GameScreen.Shop].activeSelf && !screens[(int)GameScreen.Upgrades].activeSelf);
		Assert.Equal(new[] { GameScreen.Upgrades, GameScreen.Shop }, changed);
		Assert.Equal(new object[] { GameScreen.Shop, null, null }, refreshed);
	}
}
