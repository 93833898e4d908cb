/*
 * Drives level, currency and cheat-detection code through a scene from Scene, which copies every
 * engine log message into a shared list, optionally starts a local backend and lets the
 * controllers run two frames. Tests then call the static Level, CurrencyGold and CurrencyGlobe
 * APIs and check events, log lines and the backend's user record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using StandInServers;
using TinyArmies;
using TinyArmies.SwarmLogic;
using UnityEngine;
using Xunit;

public class ProgressionTests : EngineTest
{
	private readonly List<string> log = new List<string>();
	/// <summary>
	/// Filled through the out parameter when Scene starts the server; users in it are keyed by the
	/// id the game got back.
	/// </summary>
	private JsonObject backend;
	private CheatDetection cheat;

	/// <summary>The first scene's progression objects, 100 XP per level number, max level 6; the backend
	/// stand-in on a free port, or nothing listening there.</summary>
	private IDisposable Scene(bool withBackend)
	{
		Application.logMessageReceived += (text, stack, type) => log.Add(text);
		Debug.isDebugBuild = true;
		var port = FreePort();
		// Without a backend the server is null, which a using block accepts; the URL below still
		// names the idle port.
		var server = withBackend ? BackendServer.Start(port, null, out backend) : null;
		// Tangents of 100 match the straight line from (1, 100) to (10, 1000), so level n needs
		// 100 × n XP, e.g. 400 at level 4.
		var curve = new AnimationCurve(new Keyframe(1, 100, 100, 100), new Keyframe(10, 1000, 100, 100));
		Make<Balancing>(null, true, ("dontUpdateBalancing", true), ("PlayerLevelXpCurve", curve), ("MaxPlayerLevel", 6), ("BackendServerUrl", "http://127.0.0.1:" + port + "/"));
		cheat = Make<CheatDetection>();
		Make<GameState>(); Make<AnalyticsController>(); Make<ServerCommunicationController>();
		EngineHost.RunFrames(2);
		return server;
	}

	[Fact]
	public void XpCarriesOverLevelUpsIntoPrestigeAndGoesToGooglePlayAndTheBackend()
	{
		using (Scene(true))
		{
			var levels = new List<int>();
			var progress = new List<(float, int)>();
			Level.OnLevelUp += levels.Add;
			Level.OnProgressChanged += (p, n) => progress.Add((p, n));
			// 100, 200 and 300 reach level 4, leaving 50 of its 400: progress 50 / 400 = 0.125 and
			// 350 still to go.
			Level.AddXp(100 + 200 + 300 + 50);
			Assert.Equal(new[] { 2, 3, 4 }, levels);
			Assert.Equal((0.125f, 3), progress.Single());
			Assert.Equal(350, Level.GetXpAmountForLevelUp());
			// Only the level-4 achievement unlocks, while the level-up event is counted three
			// times, once per level gained.
			Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_LEVEL_4" }, GooglePlayManager.Instance.UnlockedAchievements);
			Assert.Equal(3, GooglePlayEvents.Instance.Events["YOUR_LEVEL_UP_EVENT_ID"]);
			var user = backend["users"][GameState.Instance.UserIdFromServer];
			Assert.Equal((4, 50, 2000), ((int)user["level"], (int)user["xp"], (int)user["gold"]));

			Level.AddXp(350 + 500 + 20); // 5, then the max level 6: prestige 1 at level 1, reported as 1 + 6
			Assert.Equal(new[] { 5, 6, 7 }, levels.Skip(3));
			// The 20 left after 350 + 500 survives the prestige reset to level 1.
			Assert.Equal((1, 1, 20), ((int)Level.PlayerLevel, (int)Level.PrestigeLevel, (int)Level.CurrentXp));
			Assert.Equal((1, 1), ((int)user["level"], (int)user["prestige"]));

			var json = new JSONObject();
			Level.SaveToCloud(ref json);
			// Resetting reports level 1 through the level-up event, so the load below must restore
			// all three values.
			Level.ResetLevel();
			Assert.Equal((1, 0f), (levels.Last(), Level.GetLevelProgress()));
			Level.LoadFromCloud(json);
			Assert.Equal((1, 1, 20), ((int)Level.PlayerLevel, (int)Level.PrestigeLevel, (int)Level.CurrentXp));
		}
	}

	[Fact]
	public void GoldAndGlobesSpendOnlyWhatIsThereAndLogTheSink()
	{
		using (Scene(false))
		{
			var changes = new List<(int, bool)>();
			int notEnough = 0;
			CurrencyGold.OnPlayerGoldChanged += (g, up) => changes.Add((g, up));
			CurrencyGold.OnPlayerNotEnoughGold += () => notEnough++;
			Assert.Equal((2000, 10), ((int)CurrencyGold.Gold, (int)CurrencyGlobe.Globes));
			// A negative amount is ignored and raises no event, so the +500 gives the 2500
			// recorded first.
			CurrencyGold.AddGold(-5);
			CurrencyGold.AddGold(500);
			// One over the balance fails and raises the not-enough event; the exact balance
			// succeeds and logs the sink.
			Assert.False(CurrencyGold.RemoveGold(2501, SinkType.UpgradeSkillCard));
			Assert.True(CurrencyGold.RemoveGold(2500, SinkType.UpgradeSkillCard));
			Assert.Equal(new[] { (2500, true), (0, false) }, changes);
			Assert.Equal(1, notEnough);
			Assert.Equal("Analytics: CurrencySink Currency=Gold Amount=2500 Sink=UpgradeSkillCard", log.Single(l => l.StartsWith("Analytics")));

			Assert.True(CurrencyGlobe.RemoveGlobes(4, SinkType.GlobesExchange));
			// An object without a Globes field keeps the current 6 (10 − 4).
			CurrencyGlobe.LoadFromCloud(new JSONObject("{}"));
			Assert.Equal(6, (int)CurrencyGlobe.Globes);
			CurrencyGlobe.LoadFromCloud(new JSONObject("{\"Globes\": 40}"));
			Assert.Equal(40, (int)CurrencyGlobe.Globes);
			CurrencyGlobe.ResetGlobes();
			Assert.Equal(0, (int)CurrencyGlobe.Globes);
		}
	}

	[Fact]
	public void CheatDetectionReactsToAlteredForeignAndObscuredValues()
	{
		using (Scene(false))
		{
			ObscuredCheatingDetector.StartDetection(cheat.OnObscuredTypeCheatingDetected);
			CurrencyGold.AddGold(1);
			CurrencyGlobe.AddGlobes(1);
			// Puts the Globes pref's stored string under Gold; the read below then gives 2000, not
			// the 2001 just set.
			PlayerPrefs.SetString("Gold", PlayerPrefs.GetString("Globes", "")); // copied outside the game
			Assert.Equal(2000, (int)CurrencyGold.Gold);
			SystemInfo.deviceUniqueIdentifier = "another-device";
			Assert.Equal(11, (int)CurrencyGlobe.Globes);
			object memory = (ObscuredInt)5;
			Set(memory, "fakeValue", 500); // a memory editor finds the plain copy
			Assert.Equal(5, (int)(ObscuredInt)memory);
			cheat.OnSpeedHackDetected();
			cheat.OnInjectionDetected();
			cheat.enabled = false;
			Assert.Equal(2000, (int)CurrencyGold.Gold);
			// The five lines must appear in the same order as the steps above.
			Assert.Equal(new[] { "Cheater: OnAlterationDetected", "Cheater: PossibleForeignSavesDetected", "Cheater: OnObscuredTypeCheatingDetected",
				"Cheater: HandleOnSpeedHackDetected", "Cheater: OnInjectionDetected" }, log.Where(l => l.StartsWith("Cheater")));
		}
	}

	[Fact]
	public void WithoutTheBackendTheDeviceStaysUnregisteredAndLevelUpsGoOn()
	{
		using (Scene(false))
		{
			Level.AddXp(100);
			// With nothing listening the id stays -9999 and the device unregistered, yet 100 XP
			// still levels up.
			Assert.Equal((2, "-9999", false), ((int)Level.PlayerLevel, GameState.Instance.UserIdFromServer, ServerCommunicationController.Instance.IsRegisteredOnServer));
			Assert.Contains(log, l => l.StartsWith("Backend register"));
		}
	}
}
