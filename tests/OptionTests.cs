/*
 * Tests the options controller in a scene that Scene builds, with the controllers made in a fixed
 * order and the backend address set through Balancing. The tests cover start-up loading, language
 * and region changes, saving and loading values, the app start counter after a long pause,
 * persistence across restarts on one data path, and the quality raised by the frame-rate test in
 * the first matches. GameResultKnown ends a match by raising the upgrade screen's private static
 * event through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using Enums;
using I2.Loc;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using Xunit;

/// <summary>Options (OptionController.cs): compiled in together with it, see Tests.csproj.</summary>
public class OptionTests : EngineTest
{

	static OptionController Scene(string backendUrl = "http://127.0.0.1:1/")
	{
		Make<Balancing>(fields: new (string, object)[] { ("dontUpdateBalancing", true), ("BackendServerUrl", backendUrl) });
		Make<GameState>();
		Make<ServerCommunicationController>();
		Make<TimeController>();
		Make<NetworkController>();
		Make<TutorialController>();
		var option = Make<OptionController>();
		Make<SaveController>();
		return option;
	}

	static void GameResultKnown(int rank)
	{
		// If nothing is subscribed, GetValue returns null, and the call throws.
		var raise = (Delegate)typeof(UIUpgradeScreen).GetField("OnGameResultKnown", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		raise.DynamicInvoke(rank);
	}

	[Fact]
	public void OptionsLoadSaveLanguageRegionAppStartsAndDeviceCheck()
	{
		int port = FreePort();
		using (StandInServers.BackendServer.Start(port, null, out var backend))
		{
			// With two processor cores, the game starts at Low quality.
			SystemInfo.processorCount = 2;
			var option = Scene("http://127.0.0.1:" + port + "/");
			EngineHost.RunSeconds(1);
			Assert.Equal(Quality.Low, option.CurrentQuality);
			Assert.Equal(1, option.AppStartCounter);
			Assert.True(TimeController.Instance.ServerTimeIsAvailable);

			// Language index 5 becomes LanguageId 1 with German as the current language; the
			// user's level is then present on the backend.
			option.ChangeLanguage(5);
			EngineHost.RunFrames(1);
			Assert.Equal(("German", 1), (LocalizationManager.CurrentLanguage, option.LanguageId));
			Assert.NotNull(backend["users"].AsObject()[GameState.Instance.UserIdFromServer]["level"]);

			option.ChangePreferedRegion(CloudRegionCode.us);
			Assert.Equal(CloudRegionCode.us, PhotonNetwork.CloudRegion);

			option.IsSaveEnergyMode = true;
			JSONObject json = option.SaveValues();
			option.IsSaveEnergyMode = option.IsNotificationActivate = false;
			Assert.Equal(60, Application.targetFrameRate); // no longer held at the saving mode's 30
			option.ChangeLanguage(0);
			option.LoadValues(json);
			// LoadValues brings back what SaveValues took, language 1 and both flags, after all
			// three were changed.
			Assert.Equal((1, true, true), (option.LanguageId, option.IsSaveEnergyMode, option.IsNotificationActivate));

			EngineHost.Pause(true);
			// A 31-minute pause counts as a new start and raises the counter from 1 to 2.
			option.LastUtcAppPauseTime = TimeController.GetServerOrLocalUtcTime().AddMinutes(-31);
			EngineHost.Pause(false);
			Assert.Equal(2, option.AppStartCounter);
		}
	}

	[Fact]
	public void OptionsChangedInTheMenuAreKeptByTheSaveOnPauseAndOnQuit()
	{
		string device = Directory.CreateTempSubdirectory().FullName;
		// The same temporary directory is the persistentDataPath for every start, so only what was
		// saved there survives ResetEngine.
		OptionController Start() // a start of the game on the device's prefs
		{
			ResetEngine();
			Application.persistentDataPath = device;
			var started = Scene();
			EngineHost.RunFrames(2);
			return started;
		}
		var option = Start();
		option.ChangeLanguage(1);
		EngineHost.Pause(true); // and the system ends the paused app
		option = Start();
		Assert.Equal(("German", 1), (LocalizationManager.CurrentLanguage, option.LanguageId));
		option.IsSaveEnergyMode = true;
		EngineHost.Quit();
		Assert.True(Start().IsSaveEnergyMode);
	}

	[Fact]
	public void TheFpsTestOfTheFirstMatchRaisesTheQualityWithEnoughSamples()
	{
		var option = Scene();
		EngineHost.RunSeconds(2);
		NetworkController.Instance.SendMessage("OnJoinedRoom");
		// The first match, with 10 seconds of play, raises Low to Medium; the second, with 25
		// seconds, raises Medium to High.
		EngineHost.RunSeconds(10);
		GameResultKnown(1);
		Assert.Equal(Quality.Medium, option.CurrentQuality);

		NetworkController.Instance.SendMessage("OnJoinedRoom");
		EngineHost.RunSeconds(25);
		GameResultKnown(1);
		Assert.Equal(Quality.High, option.CurrentQuality);
	}
}
