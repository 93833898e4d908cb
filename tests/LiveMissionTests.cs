/*
 * Tests for the live mission controller. Each test builds one or two controllers that share Photon
 * view 50. It adds swarm groups through NetworkTests.Group, and mercenary camps for the camp race.
 * It then advances engine time with EngineHost and checks the mission type, the timer ticks, the
 * score string and the start and end events gathered in log. Missions begin only after a cooldown,
 * so each test first runs past it. Helpers read the private current mission by reflection and
 * render its score as group:points pairs.
 */
using System.Collections.Generic;
using System.Linq;
using TinyArmies;
using TinyArmies.ConquerObject;
using TinyArmies.LiveMission;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using HitBy = TinyArmies.SwarmLogic.SwarmController.HitByType;

/// <summary>A battle scene with the live mission controller (view 50) on the master; a disabled controller with the same
/// view stands for a second client. Swarm groups sit under the SwarmsController, camps under the BattlefieldInfo.</summary>
public class LiveMissionTests : EngineTest
{
	/// <summary>
	/// Parent of every swarm group the tests create; Kill looks its victim up here by id.
	/// </summary>
	private readonly SwarmsController swarms;
	/// <summary>
	/// Gets one entry per static start or end event, as "start &lt;type&gt;" or "end &lt;name&gt;
	/// &lt;id&gt;"; both controllers raise them, so a test with two controllers sees two entries.
	/// </summary>
	private readonly List<string> log = new List<string>();

	public LiveMissionTests()
	{
		// Registers the WholeSwarm layer as 8 before anything reads it; Swarm passes the same 8
		// for its whole-swarm collider.
		LayerMask.Layers["WholeSwarm"] = 8;
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		swarms = Make<SwarmsController>();
		// This nickname is the name the end event reports when a group owned here wins, as in "end
		// Ann 1".
		PhotonNetwork.player.NickName = "Ann";
		LiveMissionController.OnLiveMissionStarted += d => log.Add("start " + d.LiveMissionType);
		LiveMissionController.OnLiveMissionFinished += (name, id) => log.Add("end " + name + " " + id);
	}

	/// <summary>
	/// Builds on an inactive object so the view id, the enabled flag and the private mission list
	/// are all set before activation runs the component's setup. With enabled false the copy only
	/// receives state, standing for another client.
	/// </summary>
	internal static LiveMissionController Controller(bool enabled, LiveMissionType type = LiveMissionType.None, int duration = 0, int target = 0)
	{
		var go = new GameObject("LiveMissions");
		go.SetActive(false);
		go.AddComponent<PhotonView>().viewID = 50;
		var c = go.AddComponent<LiveMissionController>();
		c.enabled = enabled;
		Set(c, "liveMissions", new List<LiveMissionData> { new LiveMissionData { LiveMissionType = type, DurationInSeconds = duration, TargetValue = target } });
		go.SetActive(true);
		return c;
	}

	private static LiveMission Mission(LiveMissionController c) { return (LiveMission)Get(c, "currentLiveMission"); }

	private static string Score(LiveMissionController c) { return string.Join(" ", Mission(c).GetLiveMissionScore().Select(s => s.Key + ":" + s.Value)); }

	private SwarmGroupController Group(int id, int owner = 0) { return NetworkTests.Group(swarms, id, owner, false); }

	/// <summary>
	/// Adds a swarm with the given id under the group, with a center and a whole-swarm child. It
	/// returns that child's collider, which the camp test sends with OnTriggerEnter and
	/// OnTriggerExit; WholeSwarmCollider links the collider back to the swarm.
	/// </summary>
	private static Collider Swarm(SwarmGroupController group, int id)
	{
		var swarm = Child(group, "Swarm" + id).AddComponent<SwarmController>();
		Set(swarm, "swarmId", id);
		var whole = Child(Child(swarm, "Center").AddComponent<SwarmCenter>(), "Whole", 8).AddComponent<Collider>();
		whole.gameObject.AddComponent<WholeSwarmCollider>().CurrentSwarmController = swarm;
		return whole;
	}

	/// <summary>
	/// Wires the view id, a UIConquerObject with its progress image and time text, and the
	/// MercenaryCamp while the object is inactive, then activates it.
	/// </summary>
	private static MercenaryCamp Camp(Component battlefield, int view)
	{
		var go = Child(battlefield, "Camp" + view);
		go.SetActive(false);
		go.AddComponent<PhotonView>().viewID = view;
		var ui = go.AddComponent<UIConquerObject>();
		Set(ui, "progressImage", Child(ui, "Progress").AddComponent<Image>());
		Set(ui, "timeText", Child(ui, "Time").AddComponent<Text>());
		var camp = go.AddComponent<MercenaryCamp>();
		Set(camp, "uiConquerObject", ui);
		go.SetActive(true);
		return camp;
	}

	[Fact]
	public void TheMasterRunsAMissionToItsEndTimeAndItsStateReachesTheOtherClient()
	{
		var other = Controller(false);
		var master = Controller(true, LiveMissionType.LastManStanding, 30, 1);
		Group(1);
		var two = Group(2);
		var ticks = new List<string>();
		LiveMissionController.OnLiveMissionTimerTicked += (left, cooldown) => ticks.Add(left.TotalSeconds + (cooldown ? " cd" : ""));
		// At 39.5 s the type is still None and the last tick is the cooldown with 1 s left; one
		// more second starts the mission on both controllers.
		EngineHost.RunSeconds(39.5f);
		Assert.Equal((LiveMissionType.None, "1 cd"), (LiveMissionController.Instance.GetCurrentLiveMissionType(), ticks.Last()));
		EngineHost.RunSeconds(1f);
		Assert.Equal(new[] { "start LastManStanding", "start LastManStanding" }, log);
		// The disabled copy got the type, the full 30 s on the timer and the master's end time
		// stamp.
		Assert.Equal((LiveMissionType.LastManStanding, "30", 70020), (other.GetCurrentLiveMissionType(), ticks.Last(), Mission(other).EndTimeStamp));
		Group(3);
		// Group 3 joins late and group 2 leaves, so the score drops group 2 and lists group 3 at
		// -1.
		two.gameObject.SetActive(false);
		Assert.Equal("1:0 3:-1", Score(master));
		((LiveMissionScore)Get(Mission(other), "LiveMissionScore")).InitScore(1, 5); // the other client drifts off
		// A second later the master's state has overwritten the drifted score on the other client,
		// and its end time is unchanged.
		EngineHost.RunSeconds(1f);
		Assert.Equal(("1:0 3:-1", 70020), (Score(other), Mission(other).EndTimeStamp));
		EngineHost.RunSeconds(29f);
		// Two groups still stand at the end time, so both controllers end with an empty name and
		// id -1, and the next cooldown starts at 40 s.
		Assert.Equal(new[] { "end  -1", "end  -1" }, log.Skip(2));
		Assert.Equal((LiveMissionType.None, "40 cd"), (other.GetCurrentLiveMissionType(), ticks.Last()));
	}

	/// <summary>The victim's last swarm merges into the killer's, sent as its NetworkSwarmGroup sends it.</summary>
	private void Kill(int victim, int killer, HitBy hitBy)
	{
		swarms.GetSwarmGroupByID(victim).GetComponent<NetworkSwarmGroup>().SendDestroyOnMerge(killer, Vector3.zero, hitBy, false);
	}

	[Fact]
	public void RangeKillsScoreForTheKillerAndTheFirstAtTheTargetWins()
	{
		var c = Controller(true, LiveMissionType.ArrowFestival, 100, 2);
		Group(1);
		Group(2);
		EngineHost.RunSeconds(41f);
		// A self-kill and a direct hit do not count for ArrowFestival, so after these four kills
		// each group has one point.
		Kill(2, 1, HitBy.RangeAttack);
		Kill(2, 2, HitBy.RangeAttack);
		Kill(1, 2, HitBy.Direct);
		Kill(1, 2, HitBy.RangeAttack);
		Assert.Equal(("1:1 2:1", LiveMissionType.ArrowFestival), (Score(c), c.GetCurrentLiveMissionType()));
		// Group 1's second ranged kill reaches the target of 2, so the mission ends at once with
		// group 1 of Ann as winner, long before its 100 s.
		Kill(2, 1, HitBy.RangeAttack);
		Assert.Equal(new[] { "start ArrowFestival", "end Ann 1" }, log);
		Assert.Equal(LiveMissionType.None, c.GetCurrentLiveMissionType());
		EngineHost.RunSeconds(39.5f);
		Assert.Equal(2, log.Count);
		EngineHost.RunSeconds(1f); // the delay counts from the win
		Assert.Equal("start ArrowFestival", log.Last());
	}

	[Fact]
	public void ACampTakenByAGroupOwnedHereScoresOncePerCampAndPlayer()
	{
		var c = Controller(true, LiveMissionType.CampRace, 300, 2);
		var field = Make<BattlefieldInfo>();
		var (seven, eight, nine) = (Camp(field, 7), Camp(field, 8), Camp(field, 9));
		var (mine, remote) = (Swarm(Group(1), 11), Swarm(Group(2, 2), 21));
		var indicators = new[] { seven, eight, nine }.Select(camp => camp.GetComponent<IndicatorPositionReporter>()).ToArray();
		EngineHost.RunSeconds(39f);
		Assert.DoesNotContain(indicators, i => i.enabled);
		EngineHost.RunSeconds(2f);
		Assert.All(indicators, i => Assert.True(i.enabled)); // the race shows the camps
		// Group 1 is owned here and takes camp 7. Group 2 belongs to player 2, so its capture of
		// camp 8 is not scored by this client.
		seven.SendMessage("OnTriggerEnter", mine);
		eight.SendMessage("OnTriggerEnter", remote);
		EngineHost.RunSeconds(11f);
		Assert.Equal(("1:1 2:0", false, true), (Score(c), indicators[0].enabled, indicators[1].enabled)); // group 2's owner sends its own
		// Scores camp 8 for group 2 as that group's own client would report it; group 2 then
		// leaves the camp.
		c.SendOnLiveMissionCampRaceConquerEvent(LiveMissionType.CampRace, 2, 8); // as group 2's client does
		eight.SendMessage("OnTriggerExit", remote);
		EngineHost.RunSeconds(70f);
		Assert.Equal(("1:1 2:1", true, 1, ConquerState.CoolDown), (Score(c), indicators[1].enabled, seven.GetCurrentOwnerId(), seven.ConquerState)); // 7 retaken, not counted
		// Group 1 now takes camp 8, a second distinct camp, which reaches the target, ends the
		// race and hides every indicator.
		eight.SendMessage("OnTriggerEnter", mine);
		EngineHost.RunSeconds(11f);
		Assert.Equal(new[] { "start CampRace", "end Ann 1" }, log);
		Assert.DoesNotContain(indicators, i => i.enabled);
	}

	[Fact]
	public void AClientThatIsNotTheMasterLeavesStartAndEndToTheMaster()
	{
		var c = Controller(true, LiveMissionType.ArrowFestival, 100, 1);
		Group(1);
		Group(2);
		// Another player becomes master, so this controller neither starts nor ends missions
		// itself and log stays empty.
		PhotonNetwork.SetMasterClient(PhotonNetwork.AddOtherPlayer(2));
		EngineHost.RunSeconds(41f);
		Assert.Empty(log);
		var master = Controller(false).photonView; // the master's copy of the view
		var state = new byte[12]; // end time 0, then the 4 bytes of an empty score
		state[4] = 4;
		// Sends the start as the master would: type, duration 100 s, target 1 and the state bytes.
		PhotonNetwork.RPC(master, "ReceiveLiveMissionStarted", PhotonTargets.Others, false, (byte)LiveMissionType.ArrowFestival, 100, 1, state);
		// The local ranged kill still scores here and reaches the target. The mission stays on,
		// though, until the master's ReceiveLiveMissionFinished names the winner's id.
		Kill(2, 1, HitBy.RangeAttack);
		EngineHost.RunSeconds(1f);
		Assert.Equal((LiveMissionType.ArrowFestival, "1:1"), (c.GetCurrentLiveMissionType(), Score(c)));
		PhotonNetwork.RPC(master, "ReceiveLiveMissionFinished", PhotonTargets.Others, false, 1);
		Assert.Equal(new[] { "start ArrowFestival", "end Ann 1" }, log);
	}
}
