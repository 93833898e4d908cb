/*
 * Exercises the save controller, the cloud-save path and the performance monitor across simulated
 * devices. NewRun resets the engine and gives each device its own id and data folder under Root,
 * while the cloud file set in the constructor is shared by all, so a save on one device can be
 * loaded on the next. Scene creates the controllers with SaveController last, and the engine's
 * time runs forward to build played time.
 */
using System;
using System.IO;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using UnityEngine;
using Xunit;

/// <summary>Save game, cloud save (Google Play stand-in) and the performance monitor.</summary>
public class SaveTests : EngineTest
{
	/// <summary>
	/// Includes the process id, so separate test processes use separate folders.
	/// </summary>
	static readonly string Root = Path.Combine(Path.GetTempPath(), "save-tests-" + Environment.ProcessId);

	public SaveTests()
	{
		// Each test starts from an empty folder, so no cloud file or device save from an earlier
		// test is found.
		if (Directory.Exists(Root)) Directory.Delete(Root, true);
		GooglePlaySavedGamesManager.CloudFile = Path.Combine(Directory.CreateDirectory(Root).FullName, "cloud.json");
		NewRun("A");
	}

	/// <summary>A new run of the game on a device: a fresh engine on the device's own prefs, Android, cloud save on.</summary>
	static void NewRun(string device)
	{
		ResetEngine();
		SystemInfo.deviceUniqueIdentifier = device;
		Application.persistentDataPath = Path.Combine(Root, device);
		Application.platform = RuntimePlatform.Android;
		ObscuredPrefs.SetInt("CloudSave", 1);
	}

	static SaveController Scene()
	{
		Make<Balancing>(fields: ("dontUpdateBalancing", true));
		Make<TimeController>();
		Make<NetworkController>();
		Make<TutorialController>();
		Make<CloudSaveAndroid>();
		return Make<SaveController>();
	}

	static int Field(string json, string name)
	{
		int value;
		// A missing field yields -1 rather than zero, so an absent key fails the check.
		new JSONObject(json).GetField(out value, name, -1);
		return value;
	}

	[Fact]
	public void SaveGameLoadsAtStartSavesTheProgressAndTakesACloudSave()
	{
		int loads = 0;
		SaveController.OnSaveGameLoaded += () => loads++;
		var save = Scene();
		EngineHost.RunSeconds(3);
		Assert.True(save.SavegameLoaded);
		Assert.Equal(1, loads);

		GP_Snapshot saved = null;
		GooglePlaySavedGamesManager.ActionGameSaveResult += r => saved = r.Snapshot;
		CurrencyGold.AddGold(500);
		save.Save();
		// 2000 starting gold plus 500; the three simulated seconds give PlayedTime 3 both in the
		// data and in the snapshot's metadata.
		Assert.Equal(2000 + 500, Field(saved.stringData, "Gold"));
		Assert.Equal(1, Field(saved.stringData, "Level"));
		Assert.Equal(3, Field(saved.stringData, "PlayedTime"));
		Assert.Equal(3, saved.meta.TotalPlayedTime);

		var cloud = new SaveGame();
		cloud.DeserializeData(new JSONObject("{\"Level\":7,\"PrestigeLevel\":1,\"XP\":30,\"Gold\":90,\"Globes\":5,\"Rubies\":3,\"PlayedTime\":4000}"));
		// 4000 seconds outplays this device's 3, so every value is applied and the loaded event
		// fires a second time.
		save.LoadCloudSave(cloud);
		Assert.Equal(new[] { 7, 1, 30, 90, 5, 3 }, new int[] { Level.PlayerLevel, Level.PrestigeLevel, Level.CurrentXp, CurrencyGold.Gold, CurrencyGlobe.Globes, CurrencyRuby.Rubies });
		Assert.Equal(4000, save.PlayedTime);
		Assert.Equal(2, loads);
	}

	[Fact]
	public void CloudSaveReachesAnotherDeviceAndAConflictKeepsTheLongerPlayedGame()
	{
		var save = Scene();
		EngineHost.RunSeconds(5);
		CurrencyGold.AddGold(100);
		save.Save();

		NewRun("B");
		save = Scene();
		EngineHost.RunSeconds(1);
		// Device B starts with A's 2100, read from the shared cloud file.
		Assert.Equal(2100, (int)CurrencyGold.Gold);

		// Device A uploads a shorter game, then B saves over the version it saw: a conflict.
		SystemInfo.deviceUniqueIdentifier = "A";
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("TinyArmies", "", null, "{\"Gold\":1,\"PlayedTime\":2}", 2);
		SystemInfo.deviceUniqueIdentifier = "B";
		CurrencyGold.AddGold(50);
		// B's save meets A's 2-second upload; the longer-played B version wins, so the gold value
		// 1 never arrives.
		save.Save();
		CurrencyGold.AddGold(7);
		CloudSaveAndroid.RequestSaveGame();
		// After the request the gold reads 2150, dropping the 7 added since the last save.
		Assert.Equal(2150, (int)CurrencyGold.Gold);

		NewRun("C");
		Scene();
		EngineHost.RunSeconds(1);
		Assert.Equal(2150, (int)CurrencyGold.Gold);
	}

	[Fact]
	public void PerformanceMonitorRaisesAViolationAfterMaxViolationsWhileABattleRuns()
	{
		Scene();
		var monitor = Make<PerformanceMonitorController>(fields: new (string, object)[] { ("MaxViolations", 3), ("TargetMaxPing", 100) });
		// The expected current ping, 140, is the lowest of these four regions.
		PhotonNetwork.RegionPings[CloudRegionCode.eu] = 150;
		PhotonNetwork.RegionPings[CloudRegionCode.us] = 140;
		PhotonNetwork.RegionPings[CloudRegionCode.asia] = PhotonNetwork.RegionPings[CloudRegionCode.jp] = 300;
		int violations = 0;
		PerformanceMonitorController.OnPerformanceViolation += () => violations++;
		EngineHost.RunSeconds(5);
		Assert.Equal(0, violations);

		// Joining a room starts the battle; before it, five seconds over the targets raised
		// nothing.
		NetworkController.Instance.SendMessage("OnJoinedRoom");
		EngineHost.RunSeconds(10);
		Assert.Equal(1, violations);
		Assert.Equal((50, 140), (monitor.FramesPerSec, monitor.CurrentPing));
		// After the violation the test expects targets of 25 frames per second and a ping of 150.
		Assert.Equal((25, 150), (monitor.TargetMinFramesPerSec, monitor.TargetMaxPing));

		monitor.TargetMaxPing = 100;
		// With the battle timer stopped, even the restored ping target of 100 raises no further
		// violation.
		TimeController.Instance.StopBattleTimer();
		EngineHost.RunSeconds(10);
		Assert.Equal(1, violations);
	}

	[Fact]
	public void ACloudSavePlayedShorterThanThisDeviceIsNotLoaded()
	{
		var save = Scene();
		EngineHost.RunSeconds(10);
		var cloud = new SaveGame();
		cloud.DeserializeData(new JSONObject("{\"Gold\":90,\"PlayedTime\":4}"));
		save.LoadCloudSave(cloud);
		// The cloud's 4 seconds are fewer than this device's 10, so the gold stays 2000.
		Assert.Equal(2000, (int)CurrencyGold.Gold);
	}

	[Fact]
	public void OffAndroidNothingConnectsAndNothingGoesToTheCloud()
	{
		Application.platform = RuntimePlatform.LinuxPlayer;
		var save = Scene();
		EngineHost.RunSeconds(1);
		save.Save();
		Assert.False(GooglePlayConnection.Instance.IsConnected);
		Assert.False(File.Exists(GooglePlaySavedGamesManager.CloudFile));
	}
}
