/*
 * Tests Balancing against a local storage server reached through URL rewriting. It covers the
 * server file replacing values, the built-in values staying when the network or the file's data is
 * missing, invite rewards parsed from config JSON, and the price, time and lookup calculators. The
 * server tests build the component through Load, which counts OnBalancingUpdated raises into
 * updates, so each of those cases also asserts that listeners hear exactly once.
 */
using System;
using System.IO;
using System.Linq;
using StandInServers;
using TinyArmies;
using TinyArmies.SwarmLogic;
using UnityEngine;
using Xunit;

public class BalancingTests : EngineTest
{
	/// <summary>
	/// Counts OnBalancingUpdated raises seen by Load's handler; the tests expect 1 whether or not
	/// server data arrived.
	/// </summary>
	private int updates;

	/// <summary>A Balancing as the host builds it, run for a few frames against the storage stand-in serving folder.</summary>
	private Balancing Load(string folder, NetworkReachability reachability, string file = "balancing", params (string, object)[] fields)
	{
		var port = FreePort();
		// The server lives only for this block, so the frames that fetch the file must run inside
		// it; it is already stopped when the test asserts.
		using (StorageServer.Start(port, folder))
		{
			// Sends requests for the storage prefix to the local server on the free port, through
			// the same prefix rewrite WWW applies with EngineHost.MappedUrl.
			EngineHost.MapUrl("https://storage.example/", "http://127.0.0.1:" + port + "/");
			Application.internetReachability = reachability;
			Balancing.OnBalancingUpdated += () => updates++;
			// BalancingFileName is appended after any inspector fields the caller gives; the first
			// test's SwarmDamage0 is such a field, checked to survive the server load.
			var balancing = Make<Balancing>(null, true, fields.Append(("BalancingFileName", file)).ToArray());
			EngineHost.RunFrames(3);
			return balancing;
		}
	}

	[Fact]
	public void ServerBalancingFromTheServedFileReplacesTheValues()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "stubs/Servers/storage"))) dir = dir.Parent;
		var b = Load(Path.Combine(dir.FullName, "stubs/Servers/storage"), NetworkReachability.ReachableViaLocalAreaNetwork, "balancing", ("SwarmDamage0", new[] { 1f, 2.5f }));
		Assert.Equal(1, updates);
		Assert.Equal(2.5f, b.GetSwarmDamage(1)); // an inspector value the file leaves out stays
		Assert.Equal(60, b.MaxPlayerLevel);
		Assert.Equal(new[] { "Wolves", "Bears" }, b.LeagueTeams.Select(t => t.TeamName));
		Assert.Equal(3400, b.GetLeagueTeamById(7).TeamScore);
		Assert.Equal(3600, b.CalcTimeOnPrice(200)); // the file's curve: 0.3 * 200 = 60 minutes
	}

	[Theory]
	[InlineData(NetworkReachability.NotReachable, "balancing")]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, "missing")]
	[InlineData(NetworkReachability.ReachableViaLocalAreaNetwork, "nodata")]
	public void WithoutServerDataTheBuiltInValuesStayAndListenersAreTold(NetworkReachability reachability, string file)
	{
		var folder = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateDirectory(Path.Combine(folder, "cp"));
		// This file does carry data (MaxPlayerLevel 60), so the NotReachable case shows that
		// reachability alone keeps the built-in 50; nodata.json has no data member at all.
		File.WriteAllText(Path.Combine(folder, "cp/balancing.json"), "{\"data\": \"{'MaxPlayerLevel': 60}\"}");
		File.WriteAllText(Path.Combine(folder, "cp/nodata.json"), "{\"error\": \"none\"}");
		var b = Load(folder, reachability, file);
		// Load has already stopped the server, so the folder can be removed before the asserts.
		Directory.Delete(folder, true);
		Assert.Equal(1, updates);
		Assert.Equal(50, b.MaxPlayerLevel);
		Assert.Equal(4, b.LeagueTeams.Count);
	}

	[Fact]
	public void ConfigJsonReplacesInviteRewardsOnlyFromAnArray()
	{
		var b = Make<Balancing>();
		b.ParseConfigJSON(new JSONObject("{\"values\": {\"invite_rewards\": 5}}"));
		Assert.Equal(8, b.LeagueInviteRewards.Count);
		// Traced: [gems, 7.9] gives Rubies 7, the unknown name stars gives None 3, the one-element
		// [gold] is dropped and [globes, 20] gives Globes 20; the earlier non-array 5 left all 8
		// built-in rewards.
		b.ParseConfigJSON(new JSONObject("{\"values\": {\"invite_rewards\": [[\"gems\", 7.9], [\"stars\", 3], [\"gold\"], [\"globes\", 20]]}}"));
		Assert.Equal(new[] { (RewardType.Rubies, 7), (RewardType.None, 3), (RewardType.Globes, 20) }, b.LeagueInviteRewards.Select(r => (r.RewardType, r.RewardValue)));
	}

	[Fact]
	public void CalculatorsFollowTheirCurvesAndLists()
	{
		var b = Make<Balancing>();
		b.GoldToTimeCurve = new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(1000, 0.3f));
		b.TimeToSkipCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(600, 0.5f));
		b.SwarmDamage0 = new[] { 1f, 2.5f };
		Assert.Equal(2, b.ConvertGoldToRubies(125)); // 2.5 rounds to even
		Assert.Equal(18000, b.CalcTimeOnPrice(5000)); // clamped to the last key: 0.3 * 1000 minutes
		Assert.Equal(60, b.CalcTimeOnPrice(1)); // under a minute
		Assert.Equal(15, b.CalcSkipPrice(1800)); // 0.5 * 30 minutes
		Assert.Equal(300, b.CalcSkipPrice(360000)); // clamped to 600 minutes
		Assert.Equal(5, b.CalcSkipPrice(60)); // the lowest price
		Assert.Equal(2.5f, b.GetSwarmDamage(1));
		Assert.Equal("Team 3", b.GetLeagueTeamById(3).TeamName);
		Assert.Null(b.GetLeagueTeamById(9));
		Debug.isDebugBuild = true;
		Assert.Equal("http://devlanding.example/", b.GetInfluencerLandingPage());
		Debug.isDebugBuild = false;
		Assert.Equal("http://landing.example/", b.GetInfluencerLandingPage());
		Assert.Equal(2, b.GetPreOfferwallTaskIndex(PreOfferwallType.FacebookConnect));
	}
}
