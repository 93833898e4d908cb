/*
 * Tests how a swarm group's network messages travel between two sides built in one process, and
 * how the network panels report that traffic. Side builds group 2 and then group 1 under a new
 * SwarmsController, and every side uses the same ids, so group 1 has view 1001 on both sides.
 * Update changes boid counts and positions, Package serializes group 1 as an update, and Swarms
 * prints a whole side for short string assertions. The Jobs tests follow one message type after
 * another through a single pair of sides. The Rules tests check that repeated updates are dropped,
 * the tutorial's local rules and per-view logging.
 */
using System.IO;
using System.Linq;
using TinyArmies;
using TinyArmies.ConquerObject;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Two clients in one process: each side is a SwarmsController with group 1 (view 1001, swarms 11 and 12)
/// and group 2 (swarm 21); the view's copy on the other side receives what goes to Others.</summary>
public class NetworkTests : EngineTest
{
	public NetworkTests()
	{
		// Each test gets a Balancing with dontUpdateBalancing set to true, made before any side is
		// built.
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
	}

	/// <summary>
	/// Group 2 (swarm 21) is created before group 1 (swarms 11 and 12), so it prints first, as in
	/// "21:20 11:20(11.0, 0.0, 0.0) 12:20". Owner and logging apply only to the returned group 1;
	/// group 2 always has owner 0 and logging off.
	/// </summary>
	private static SwarmGroupController Side(string name, int owner = 0, bool logging = false)
	{
		var swarms = new GameObject(name).AddComponent<SwarmsController>();
		Group(swarms, 2, 0, false, 21);
		return Group(swarms, 1, owner, logging, 11, 12);
	}

	/// <summary>A group (view id * 1000 + 1) with its swarms of 20 boids, each at (its id, 0, 0).</summary>
	internal static SwarmGroupController Group(Component parent, int id, int owner, bool logging, params int[] swarmIds)
	{
		// The object stays inactive while its view, controllers and swarms are added, so their
		// activation code runs only once viewID, groupID and every swarmId are set.
		var go = new GameObject("Group" + id);
		go.transform.SetParent(parent.transform);
		go.SetActive(false);
		// With id 1 the view gets viewID 1001 and the given owner; group 2 from Side gets 2001
		// with owner 0.
		var view = go.AddComponent<PhotonView>();
		(view.viewID, view.ownerId) = (id * 1000 + 1, owner);
		Set(go.AddComponent<SwarmGroupController>(), "groupID", id);
		go.AddComponent<NetworkSwarmGroup>().LoggingEnabled = logging;
		foreach (int s in swarmIds)
		{
			var swarm = new GameObject("Swarm" + s);
			swarm.transform.SetParent(go.transform);
			new GameObject("Center").AddComponent<SwarmCenter>().transform.SetParent(swarm.transform);
			// Each swarm starts with 20 boids at x equal to its id, so swarm 11 sits at (11, 0,
			// 0), the origin the hero's shot is expected from.
			var c = swarm.AddComponent<SwarmController>();
			(c.BoidCount, c.transform.position) = (20, new Vector3(s, 0, 0));
			Set(c, "swarmId", s);
		}
		go.SetActive(true);
		return go.GetComponent<SwarmGroupController>();
	}

	/// <summary>
	/// Lists every swarm under the group's parent, inactive ones included, as id:boids, with "off"
	/// for an inactive object; only swarm 11 also shows its position.
	/// </summary>
	private static string Swarms(SwarmGroupController g)
	{
		return string.Join(" ", g.transform.parent.GetComponentsInChildren<SwarmController>(true)
			.Select(s => s.GetSwarmId() + ":" + s.BoidCount + (s.gameObject.activeSelf ? "" : "off") + (s.GetSwarmId() == 11 ? s.transform.position.ToString() : "")));
	}

	/// <summary>
	/// Only swarms of this group are searched, and First throws if an id is missing. x is used for
	/// both the x and the z coordinate, so (11, 33, 2f) gives 33 boids at (2, 0, 2).
	/// </summary>
	private static void Update(SwarmGroupController g, params (int id, int boids, float x)[] swarms)
	{
		var all = g.GetComponentsInChildren<SwarmController>(true);
		foreach (var (id, boids, x) in swarms)
		{
			var s = all.First(c => c.GetSwarmId() == id);
			(s.BoidCount, s.transform.position) = (boids, new Vector3(x, 0, x));
		}
	}

	/// <summary>
	/// Takes a snapshot of the group's current state, so several snapshots can be made and sent in
	/// a chosen order.
	/// </summary>
	private static byte[] Package(SwarmGroupController g) { return new GroupPackage(g, NetworkSwarmGroup.RequestType.Update).GetBytes(); }

	#region Jobs

	[Fact]
	public void EverySendReachesTheGroupOnItsTargetsWithTheValuesConvertedBack()
	{
		// With StepCount 0, the stop below reaches both sides; the Rules test's default
		// TutorialController keeps a stop local.
		Make<TutorialController>(null, true, ("StepCount", 0));
		var (here, there) = (Side("Here"), Side("There"));
		var net = here.GetComponent<NetworkSwarmGroup>();
		var both = new[] { here, there };
		// One frame runs first, so the sides' start-up code has run before anything is sent.
		EngineHost.Frame();
		net.SendOnSwarmMove(new Vector3(3, 7, 4));
		// Targets lose their y coordinate: a move to (3, 7, 4) arrives as (3, 0, 4) on both sides,
		// and a stop at (5, 1, 6) arrives as (5, 0, 6).
		Assert.All(both, g => Assert.Equal((new Vector3(3, 0, 4), true), (g.MoveTarget, g.IsMoving)));
		net.SendOnSwarmStop(new Vector3(5, 1, 6));
		Assert.All(both, g => Assert.Equal((new Vector3(5, 0, 6), false), (g.MoveTarget, g.IsMoving)));
		var fired = new System.Collections.Generic.List<(Vector3, int)>();
		ActiveSkillRangeAttack.OnRangeAttackFired += (origin, group, mine, player) => fired.Add((origin, group));
		net.SendFireHeroRangeAttack(3, true);
		Assert.Equal(new[] { (new Vector3(11, 0, 0), 1), (new Vector3(11, 0, 0), 1) }, fired); // the hero's shot from swarm 11, on both sides
		Update(here, (11, 33, 2f));
		// Only "there" is checked, since "here" was changed directly; the package carries swarm
		// 11's 33 boids at (2, 0, 2), and 21 and 12 keep 20.
		net.SendGroupUpdate(Package(here), NetworkSwarmGroup.RequestType.Update);
		Assert.Equal("21:20 11:33(2.0, 0.0, 2.0) 12:20", Swarms(there));
		net.SendMergeSwarms(11, 12);
		net.SendFightSwarms(11, 21, false);
		// The merge leaves 12 with 0 boids and inactive, and 11 keeps 33; the fight empties 21 but
		// leaves it active.
		Assert.All(both, g => Assert.Equal("21:0 11:33(2.0, 0.0, 2.0) 12:0off", Swarms(g)));
		net.SendDeactivateSwarm(11, true, SwarmController.HitByType.Direct, false);
		// A deactivation only switches swarm 11 off; it keeps its 33 boids and its position.
		Assert.All(both, g => Assert.Equal("21:0 11:33off(2.0, 0.0, 2.0) 12:0off", Swarms(g)));
		var kills = new System.Collections.Generic.List<(int, int, SwarmController.HitByType)>();
		SwarmGroupController.OnPlayerKilled += (victim, killer, wasPlayer, hit) => kills.Add((victim, killer, hit));
		net.SendDestroyOnMerge(2, new Vector3(8, 1, 9), SwarmController.HitByType.RangeAttack, true);
		// Group 1 sends with killer 2, and each side's handler records victim 1, killer 2 and the
		// range-attack hit.
		Assert.Equal(new[] { (1, 2, SwarmController.HitByType.RangeAttack), (1, 2, SwarmController.HitByType.RangeAttack) }, kills); // on both sides
		net.SendRespawn(new Vector2(4, 5), 2, 7, true);
		// The 2D respawn point (4, 5) is placed on x and z: swarm 11 comes back active at (4, 0,
		// 5) with 25 boids, and each side gets hero id 7 and the bot flag.
		Assert.All(both, g => Assert.Equal(("21:0 11:25(4.0, 0.0, 5.0) 12:0off", (byte)7, true), (Swarms(g), g.HeroId, g.IsBot)));
		net.SendPowerUpUsed(PowerUp.PowerUpType.Bomb);
		net.SendEmojiReaction(new Vector3(1, 2, 3), 4, 1, true);
		Assert.All(both, g => Assert.Equal(PowerUp.PowerUpType.Bomb, g.LastPowerUpUsed));
		// The emoji position loses its y like a move target, (1, 2, 3) becoming (1, 0, 3), and the
		// recorded tuple starts with 1 ahead of the sent values.
		Assert.All(both, g => Assert.Equal((1, new Vector3(1, 0, 3), 4, 1, true), g.LastEmojiReaction));
		// Player 2 becomes the master (its client holds "there"); this client asks it for the group's state.
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddOtherPlayer(2));
		// Only the master's copy is changed. Its answer gives "here" 40 boids at (6, 0, 6) for
		// swarm 11 and 9 boids for swarm 12, but 12 stays off.
		Update(there, (11, 40, 6f), (12, 9, 0f));
		net.SendRequestOnGroupInit(PhotonNetwork.player.ID);
		Assert.Equal("21:0 11:40(6.0, 0.0, 6.0) 12:9off", Swarms(here));
	}

	[Fact]
	public void TheSimulationPanelShowsTheRoundTripAndSetsBothDirectionsWhileOn()
	{
		var ui = Make<NetworkSimUI>();
		// Each text and slider the panel reads is created and assigned by field name; the sliders
		// then get lag 100, jitter 10, loss 2.7 and 5 dummy packages.
		foreach (var f in new[] { "TextRtt", "TextLag", "TextJit", "TextLoss", "DummyPackageCountText" }) Set(ui, f, new GameObject(f).AddComponent<Text>());
		foreach (var f in new[] { "SliderLag", "SliderJit", "SliderLoss", "DummyPackageCountSlider" }) Set(ui, f, new GameObject(f).AddComponent<Slider>());
		(ui.SliderLag.value, ui.SliderJit.value, ui.SliderLoss.value, ui.DummyPackageCountSlider.value) = (100, 10, 2.7f, 5);
		var sim = PhotonNetwork.networkingPeer.NetworkSimulationSettings;
		EngineHost.Frame();
		// Before simulation is switched on, only the round-trip and package-count texts are
		// written: the lag text stays null and incoming lag stays 0.
		Assert.Equal(("Rtt:   0 +/-  0", "Swarm Packages (a 27 Byte): 5", 5, null, 0), (ui.TextRtt.text, ui.DummyPackageCountText.text, ui.GetDummyPackageCount(), ui.TextLag.text, sim.IncomingLag));
		ui.ActionSimulateToggle(true);
		EngineHost.RunFrames(2);
		// With simulation on, the round trip reads 200 +/- 20, twice the lag and jitter set for
		// each direction. The loss text keeps 2.7, while the settings hold 2 for both directions.
		Assert.Equal(("Rtt: 200 +/- 20", "Lag : 100", "Jit : 10", "Loss : 2.7"), (ui.TextRtt.text, ui.TextLag.text, ui.TextJit.text, ui.TextLoss.text));
		Assert.Equal((100, 100, 10, 10, 2, 2), (sim.IncomingLag, sim.OutgoingLag, sim.IncomingJitter, sim.OutgoingJitter, sim.IncomingLossPercentage, sim.OutgoingLossPercentage));
	}

	[Fact]
	public void TheStatsPanelShowsTrafficEverySecondAndSwitchToHostTakesTheMaster()
	{
		var net = Side("Here").GetComponent<NetworkSwarmGroup>();
		Side("There");
		var stats = Make<NetworkStats>();
		foreach (var f in new[] { "Total", "Time", "Messages", "Incoming", "Outcoming", "MasterClientText", "ClientAmountText", "TimeText" })
			Set(stats, f, new GameObject(f).AddComponent<Text>());
		int switched = 0;
		NetworkStats.OnSwitchToHost += () => switched++;
		EngineHost.Frame();
		net.SendOnSwarmMove(Vector3.one); // 34 bytes: out here, in on the copy
		EngineHost.RunSeconds(1f);
		var texts = new[] { stats.Total, stats.Messages, stats.Incoming, stats.Outcoming, stats.MasterClientText, stats.ClientAmountText, stats.TimeText };
		// After one second there is one message each way, and its 34 bytes show as 34.0 Bytes/s
		// while the kB total rounds to 0.
		Assert.Equal(new[] { "Out 1 In: 1 Sum:2", "Packages Out:1 In :1", "Bytes In: 0kB ->  34.0Bytes/s", "Bytes Out: 0kB -> 34.0Bytes/s", "Status: Host", "Clients: 1", "Time: 0h : 0m : 0s" }, texts.Select(t => t.text));
		stats.SwitchToHost();
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddOtherPlayer(2));
		net.SendRequestOnGroupInit(1); // 34 bytes to the master's copy, whose 74-byte answer comes back
		EngineHost.RunSeconds(1f);
		// Message counts add up over both seconds to 3 each way, while the byte rate covers only
		// the last second: the 34-byte request plus the 74-byte answer make 108.
		Assert.Equal(new[] { "Out 3 In: 3 Sum:6", "Packages Out:3 In :3", "Bytes In: 0kB ->  108.0Bytes/s", "Bytes Out: 0kB -> 108.0Bytes/s", "Status: Client", "Clients: 2" }, texts.Take(6).Select(t => t.text));
		// SwitchToHost raised nothing while this client was already host; called as a client, it
		// raises OnSwitchToHost once and takes back the master role.
		Assert.Equal(0, switched);
		stats.SwitchToHost();
		Assert.Equal((1, true), (switched, PhotonNetwork.isMasterClient));
	}

	#endregion

	#region Rules

	[Fact]
	public void AGroupUpdateEqualToTheLastSentIsNotSentAgainAndOnlyNewerOnesAreApplied()
	{
		var (here, there) = (Side("Here"), Side("There"));
		var net = here.GetComponent<NetworkSwarmGroup>();
		// Traffic statistics are switched on so that the outgoing message count can be read below.
		PhotonNetwork.networkingPeer.TrafficStatsEnabled = true;
		EngineHost.Frame();
		Update(here, (11, 30, 1f));
		// first and same come from the same frame and the same state; later and sameTime come from
		// the next frame, share that frame and hold different values.
		var (first, same) = (Package(here), Package(here));
		EngineHost.Frame();
		Update(here, (11, 50, 5f));
		var later = Package(here);
		Update(here, (11, 70, 7f));
		var sameTime = Package(here);
		net.SendGroupUpdate(first, NetworkSwarmGroup.RequestType.Update);
		net.SendGroupUpdate(same, NetworkSwarmGroup.RequestType.Update);
		// same matches the last package sent, so it adds no message and the count stays 1.
		Assert.Equal(1, PhotonNetwork.networkingPeer.TrafficStatsGameLevel.TotalOutgoingMessageCount);
		net.SendGroupUpdate(later, NetworkSwarmGroup.RequestType.Update);
		net.SendGroupUpdate(first, NetworkSwarmGroup.RequestType.Update);
		net.SendGroupUpdate(sameTime, NetworkSwarmGroup.RequestType.Update);
		// later, first and sameTime all go out, making 4, but "there" keeps only later's 50 boids
		// at (5, 0, 5): first is older, and sameTime is no newer than later.
		Assert.Equal((4, "21:20 11:50(5.0, 0.0, 5.0) 12:20"), (PhotonNetwork.networkingPeer.TrafficStatsGameLevel.TotalOutgoingMessageCount, Swarms(there)));
	}

	[Fact]
	public void InTheTutorialAStopStaysLocalAndOnlyTheMasterSendsADeactivation()
	{
		// The default TutorialController, unlike the StepCount 0 one in the first test, keeps a
		// stop local.
		Make<TutorialController>();
		var (here, there) = (Side("Here"), Side("There"));
		var net = here.GetComponent<NetworkSwarmGroup>();
		net.SendOnSwarmMove(Vector3.one);
		net.SendOnSwarmStop(new Vector3(2, 0, 2));
		// "here" has stopped while "there" still moves, so the stop was not sent.
		Assert.Equal((false, true), (here.IsMoving, there.IsMoving));
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddOtherPlayer(2));
		net.SendDeactivateSwarm(11, true, SwarmController.HitByType.Direct, false);
		// With player 2 as master, this client's deactivation is neither sent nor applied locally:
		// swarm 11 stays active with 20 boids on both sides.
		Assert.All(new[] { here, there }, g => Assert.Equal("21:20 11:20(11.0, 0.0, 0.0) 12:20", Swarms(g)));
	}

	[Fact]
	public void EachClientInTheEditorLogsTheViewsMessagesToItsFile()
	{
		// The test runs in a new temporary directory so the files logged into the current
		// directory can be listed; the finally block restores the directory and deletes it.
		string dir = Directory.CreateTempSubdirectory().FullName, cwd = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			Side("Released", 0, true);
			// Logging is on here, but Application.isEditor is not yet set, so no file is written.
			Assert.Empty(Directory.GetFiles(dir));
			Application.isEditor = true;
			var net = Side("Here").GetComponent<NetworkSwarmGroup>();
			var there = Side("There", 2, true); // owned by the other player
			there.GetComponent<NetworkSwarmGroup>().SendPrepareHeroRangeAttack(5);
			net.SendOnSwarmMove(new Vector3(3, 0, 4));
			// Only "there" logs, so its file for view 1001 holds its own send, marked >>>, and the
			// move it received from "here", marked <<< with only x and z. The file is read after
			// that side is destroyed and a frame has run.
			Object.Destroy(there.gameObject);
			EngineHost.Frame();
			var log = File.ReadAllLines(Path.Combine(dir, "SwarmGroup_1001.txt"));
			Assert.Equal(2, log.Length);
			Assert.Matches(@"^>>> \d\d:\d\d:\d\d:\d+ SendPrepareHeroRangeAttack: Group1, 5$", log[0]);
			Assert.Matches(@"^<<< \d\d:\d\d:\d\d:\d+ RequestOnMoveToPoint: Group1 \(3\.0, 4\.0\)$", log[1]);
		}
		finally { Directory.SetCurrentDirectory(cwd); Directory.Delete(dir, true); }
	}

	#endregion
}
