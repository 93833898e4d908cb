/*
 * Battle tests driven through EngineHost: mercenary camp conquest and its cool-down, ownership
 * passing between the swarms in a camp's zone, the golden goat kept out of camps, the sword
 * skill's hits, and the death marker returning to the FX pool. Groups and swarms are assembled by
 * Group and Swarm, and triggers are faked by sending OnTriggerEnter or OnTriggerExit with one of a
 * swarm's colliders. RpcProbe records state updates and fight requests as they arrive. Every
 * warning, error or exception logged during a test makes it fail when Dispose runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.ConquerObject;
using TinyArmies.FX;
using TinyArmies.LiveMission;
using TinyArmies.Mission;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A battle scene as the host builds it (balancing, swarm groups under the SwarmsController, the FX pool
/// with the death marker, the GUI under a scaled canvas, the camp mission); triggers are delivered by SendMessage.</summary>
public class BattleTests : EngineTest, System.IDisposable
{
	/// <summary>Records what reaches a group (beside its NetworkSwarmGroup) and a camp's copy on another client.</summary>
	public class RpcProbe : MonoBehaviour
	{
		/// <summary>
		/// One entry per call, with the byte enums cast back to ConquerState and FightType so the
		/// asserts can print their names.
		/// </summary>
		public readonly List<object[]> Calls = new List<object[]>();
		[PunRPC] private void ReceiveStateUpdate(byte state, int time, int owner) { Calls.Add(new object[] { (ConquerState)state, time, owner }); }
		[PunRPC] private void RequestFightSwarms(int a, int b, bool stun, int damage, byte type) { Calls.Add(new object[] { a, b, stun, damage, (SwarmController.FightType)type }); }
	}

	private readonly SwarmsController swarms;
	private static int Progress { get { return MissionController.Instance.GetCurrentMission().CurrentValue; } }
	/// <summary>
	/// Filled from the static OnObjectSuccessfulConquered event: one (owner, view id) pair per
	/// finished conquest.
	/// </summary>
	private readonly List<(int owner, int view)> conquered = new List<(int, int)>();
	/// <summary>
	/// Every message that is not a plain Log; Dispose asserts it is empty.
	/// </summary>
	private readonly List<string> errors = new List<string>();

	public BattleTests()
	{
		// The layer indices Swarm gives its colliders (8 the whole-swarm one, 9 the body), so that
		// NameToLayer finds them by name.
		LayerMask.Layers["WholeSwarm"] = 8;
		LayerMask.Layers["Swarm"] = 9;
		// dontUpdateBalancing keeps the built-in values, since these tests start no storage
		// server.
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		swarms = Make<SwarmsController>();
		var marker = new GameObject("DeathCycleFx");
		marker.SetActive(false);
		marker.AddComponent<SpriteRenderer>();
		marker.AddComponent<DeathCycleFx>();
		// The marker takes the first prefab slot, the one ControlsTests leaves null; it was made
		// inactive before its components were added.
		Make<FXPool>(null, true, ("prefabs", new[] { marker, null }));
		// The 0.25 scale set on the next line is the divisor in the marker-scale check of the last
		// test.
		var canvas = new GameObject("Canvas").AddComponent<RectTransform>();
		canvas.localScale = Vector3.one * 0.25f;
		OverlayTests.Overlay(canvas);
		Make<MissionController>();
		ConquerObject.OnObjectSuccessfulConquered += (owner, type, origin, view) => conquered.Add((owner, view));
		Application.logMessageReceived += (text, stack, type) => { if (type != LogType.Log) errors.Add(text); };
	}

	public void Dispose()
	{
		Assert.Empty(errors);
	}

	/// <summary>Raises a static event as the skill and live mission code of later issues will.</summary>
	private static void Raise(System.Type type, string evt, params object[] args)
	{
		((System.Delegate)type.GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.DynamicInvoke(args);
	}

	private SwarmGroupController Group(int id)
	{
		var group = NetworkTests.Group(swarms, id, 0, false);
		// The probe sits beside the group's NetworkSwarmGroup, so the fight requests the group
		// sends are recorded on it.
		group.gameObject.AddComponent<RpcProbe>();
		group.GroupColor = new Color(1, 0, 0, 1);
		return group;
	}

	/// <summary>A swarm with its bottom and its centre, which holds the whole-swarm and the body collider.</summary>
	private SwarmController Swarm(SwarmGroupController group, int id, int boids)
	{
		var swarm = Child(group, "Swarm" + id).AddComponent<SwarmController>();
		// swarmId is the first number in the probe's fight records (11 for own, 21 for enemy).
		Set(swarm, "swarmId", id);
		swarm.BoidCount = boids;
		swarm.SwarmBottom = Child(swarm, "Bottom");
		var center = Child(swarm, "Center").AddComponent<SwarmCenter>();
		// The whole-swarm collider goes on layer 8 and the body on 9; camps are triggered with the
		// first (Enter, Exit) and the sword with the second.
		Child(center, "Whole", 8).AddComponent<Collider>().gameObject.AddComponent<WholeSwarmCollider>().CurrentSwarmController = swarm;
		Child(center, "Body", 9).AddComponent<Collider>().gameObject.AddComponent<SwarmCollider>().CurrentSwarmController = swarm;
		return swarm;
	}

	private static void Trigger<T>(Component zone, string message, SwarmController s) where T : Component
	{
		// Sends the swarm's first child T's Collider as the message argument, as a physics trigger
		// would.
		zone.SendMessage(message, s.GetComponentInChildren<T>().GetComponent<Collider>());
	}

	private static void Enter(Component camp, SwarmController s) { Trigger<WholeSwarmCollider>(camp, "OnTriggerEnter", s); }

	private static void Exit(Component camp, SwarmController s) { Trigger<WholeSwarmCollider>(camp, "OnTriggerExit", s); }

	private static MercenaryCamp Camp()
	{
		var go = new GameObject("Camp");
		// Kept inactive until its UI parts, animator and view id are set, then activated on the
		// last step.
		go.SetActive(false);
		go.transform.position = new Vector3(10, 0, 5);
		go.AddComponent<PhotonView>().viewID = 7;
		var ui = go.AddComponent<UIConquerObject>();
		Set(ui, "progressImage", Child(ui, "Progress").AddComponent<Image>());
		Set(ui, "timeText", Child(ui, "Time").AddComponent<Text>());
		var camp = go.AddComponent<MercenaryCamp>();
		Set(camp, "uiConquerObject", ui);
		Set(camp, "animator", go.AddComponent<Animator>());
		go.SetActive(true);
		return camp;
	}

	[Fact]
	public void ASwarmConquersTheCampThenRetakesItAfterTheCoolDown()
	{
		var camp = Camp();
		var otherClient = new GameObject("CampOnOtherClient").AddComponent<RpcProbe>();
		// Same view id 7 as the camp, so the camp's state updates reach this probe as they would a
		// copy on another client.
		otherClient.gameObject.AddComponent<PhotonView>().viewID = 7;
		var swarm = Swarm(Group(1), 11, 20);
		var ui = camp.GetComponent<UIConquerObject>();
		var (time, animator) = ((Text)Get(ui, "timeText"), camp.GetComponent<Animator>());
		camp.SendMessage("OnBecameVisible");
		Enter(camp, swarm);
		Assert.Equal((ConquerState.Conquering, 1), (camp.ConquerState, camp.GetCurrentOwnerId()));
		EngineHost.RunSeconds(5f);
		// Halfway through a 10 s conquest: a fill of 0.5 after 5 s.
		Assert.Equal(0.5f, ((Image)Get(ui, "progressImage")).fillAmount, 2);
		Assert.Contains("StartConquering", animator.Triggers);
		EngineHost.RunSeconds(5f);
		Assert.Equal(new[] { (1, 7) }, conquered);
		// The conquest adds 5 boids (20 to 25) and one step of mission progress.
		Assert.Equal((25, 1, ConquerState.CoolDown), (swarm.BoidCount, Progress, camp.ConquerState));
		Assert.Contains("StartConquered", animator.Triggers);
		EngineHost.RunSeconds(20f);
		// Twenty seconds into the cool-down the timer shows 40 left: it runs 60 s, from second 10
		// to 70.
		Assert.Equal(("40", true), (time.text, time.gameObject.activeSelf));
		EngineHost.RunSeconds(40f);
		// At 70 the camp reopens and the swarm still inside starts conquering at once; 10 s later
		// the second conquest gives 30 boids and progress 2.
		Assert.Equal(ConquerState.Conquering, camp.ConquerState);
		EngineHost.RunSeconds(10f);
		Assert.Equal((2, 30, 2), (conquered.Count, swarm.BoidCount, Progress));
		// The recorded values 0, 10, 70, 70 and 80 match that trace, each with owner 1.
		Assert.Equal(new[] { "Conquering 0 1", "CoolDown 10 1", "Open 70 1", "Conquering 70 1", "CoolDown 80 1" }, otherClient.Calls.Select(c => string.Join(" ", c)));
	}

	[Fact]
	public void TheConquestPassesToTheBiggestSwarmLeftAndResetsWhenNoneIsLeft()
	{
		var camp = Camp();
		var (a, big, small) = (Swarm(Group(1), 11, 20), Swarm(Group(2), 21, 30), Swarm(Group(3), 31, 10));
		Enter(camp, a);
		Enter(camp, small);
		Assert.Equal(1, camp.GetCurrentOwnerId());
		Enter(camp, big);
		// The owner is the biggest swarm inside: a (20) stays ahead of small (10), then big (30)
		// takes over.
		Assert.Equal(2, camp.GetCurrentOwnerId());
		EngineHost.RunSeconds(4f);
		Exit(camp, big);
		// big leaves after 4 s; a, the biggest left, takes over and the conquest keeps running.
		Assert.Equal((ConquerState.Conquering, 1), (camp.ConquerState, camp.GetCurrentOwnerId()));
		a.Deactivate();
		// Deactivating a drops it from the zone as if it had left, which leaves small.
		Assert.Equal(3, camp.GetCurrentOwnerId());
		Exit(camp, small);
		Assert.Equal((ConquerState.Open, 0), (camp.ConquerState, camp.GetCurrentOwnerId()));
		// 12 s is longer than the 10 s conquest, so no conquest finishing proves the reset.
		EngineHost.RunSeconds(12f);
		Assert.Empty(conquered);
	}

	[Fact]
	public void AGoldenGoatNeitherEntersNorTakesACamp()
	{
		var camp = Camp();
		var swarm = Swarm(Group(1), 11, 20);
		Enter(camp, swarm);
		// Player 1, the owner id the camp reports for group 1, becomes the golden goat while its
		// swarm is already inside.
		Raise(typeof(LiveMissionGoldenGoat), "OnPlayerBecomeGoldenGoat", 1);
		EngineHost.RunSeconds(11f);
		Assert.Equal((0, 20, 0), (conquered.Count, swarm.BoidCount, Progress));
		Exit(camp, swarm);
		Enter(camp, swarm);
		// Re-entering as the golden goat is not counted at all.
		Assert.Equal((ConquerState.Open, 0), (camp.ConquerState, camp.GetNumberOfSwarmsInZone()));
	}

	[Fact]
	public void TheSwordHitsEachEnemyInItsZoneOnceAUseWithDamageCappedByItsBoids()
	{
		Make<Player>();
		Make<SkillCardController>(null, true, ("selectedSkillCards", new List<ActiveSkillData> { new ActiveSkillData { SkillType = ActiveSkillType.Sword, Stars = 2, Damage = 30, CoolDown = 1, Health = 1 } }));
		Make<NetworkController>();
		var group = Group(1);
		var (own, enemy, ally) = (Swarm(group, 11, 20), Swarm(Group(2), 21, 20), Swarm(Group(3), 31, 50));
		ally.CurrentSubSwarmState = SwarmController.SubSwarmState.ApproachingAllie;
		var holder = Child(own.GetComponentInChildren<SwarmCenter>(), "Holder").transform; // scales with the centre
		var fx = Child(holder, "Fx").AddComponent<ActiveSkillSwordFx>();
		var levels = new[] { Child(fx, "1"), Child(fx, "2"), Child(fx, "3") };
		Set(fx, "starLevelFx", levels);
		Set(fx, "animator", fx.gameObject.AddComponent<Animator>());
		var go = Child(holder, "Sword");
		go.SetActive(false);
		var sword = go.AddComponent<ActiveSkillSwordAttackCollider>();
		// One zone per star level; during a use, only the zone for the card's stars (level 2 here)
		// is enabled.
		var zones = new[] { go.AddComponent<Collider>(), go.AddComponent<Collider>(), go.AddComponent<Collider>() };
		sword.CurrentSwarmController = own;
		Set(sword, "swordAttackFx", fx);
		for (int i = 0; i < 3; i++) Set(sword, "colliderLevel" + (i + 1), zones[i]);
		go.SetActive(true);
		EngineHost.Frame();
		PhotonNetwork.JoinRandomRoom(); // the match starts: the group takes the selected sword card
		Assert.Equal(new Vector3(8.5f, 1, 8.5f), sword.transform.localScale); // strength 2: radius 2, (2 + 15) / 2
		Assert.Equal(new[] { false, true, false }, levels.Select(l => l.activeSelf));
		group.UseActiveSkill(ActiveSkillType.Sword);
		Assert.Equal(new[] { false, true, false }, zones.Select(z => z.enabled));
		Assert.Contains("Attack", fx.GetComponent<Animator>().Triggers);
		// The enemy enters twice, the ally and the own swarm once each, yet the probe records just
		// one fight.
		foreach (var s in new[] { enemy, enemy, ally, own }) Trigger<SwarmCollider>(sword, "OnTriggerEnter", s);
		EngineHost.Frame();
		Assert.DoesNotContain(zones, z => z.enabled);
		EngineHost.RunSeconds(1f);
		group.UseActiveSkill(ActiveSkillType.Sword);
		Trigger<SwarmCollider>(sword, "OnTriggerEnter", enemy);
		var fights = group.GetComponent<RpcProbe>().Calls;
		// The first hit's 30 damage is recorded as 20 and leaves the enemy at 0; the second use
		// hits it again with 0.
		Assert.Equal(new[] { "11 21 True 20 Sword", "11 21 True 0 Sword" }, fights.Select(c => string.Join(" ", c)));
		Assert.Equal((20, 0), (own.BoidCount, enemy.BoidCount));
		Raise(typeof(LiveMissionGoldenGoat), "OnPlayerBecomeGoldenGoat", 1);
		// Becoming the golden goat hides every star-level effect; the mission ending with a winner
		// shows the card's level 2 again.
		Assert.DoesNotContain(levels, l => l.activeSelf);
		Raise(typeof(LiveMissionController), "OnLiveMissionFinished", "Winner", 2);
		Assert.True(levels[1].activeSelf);
	}

	[Fact]
	public void ADyingSwarmLeavesABlinkingMarkerThatShrinksBackIntoThePool()
	{
		var swarm = Swarm(Group(1), 11, 20);
		swarm.SwarmBottom.transform.position = new Vector3(3, 0, 4);
		swarm.SwarmBottom.transform.localScale = Vector3.one * 0.5f;
		var destroyed = new List<int>();
		SwarmController.OnSwarmDestroyed += (id, origin) => destroyed.Add(id);
		// Deactivation raises OnSwarmDestroyed with the swarm's id and puts a marker from the pool
		// under the GUI.
		swarm.Deactivate();
		var marker = GUIController.Instance.GetComponentInChildren<DeathCycleFx>();
		Assert.Equal((11, false), (destroyed.Single(), swarm.gameObject.activeSelf));
		Assert.Equal((new Vector3(3, 0, 4), Vector3.one * 44f), (marker.transform.position, marker.transform.localScale)); // 22 * 0.5 / 0.25
		var sprite = marker.GetComponent<SpriteRenderer>();
		EngineHost.RunSeconds(0.06f);
		// 0.06 s in, the marker blinks: red, with an alpha between the extremes.
		Assert.Equal((1f, 0f), (sprite.color.r, sprite.color.g));
		Assert.InRange(sprite.color.a, 0.1f, 0.9f);
		EngineHost.RunSeconds(3f);
		// After 3 s it is opaque and shrinking from 44.
		Assert.Equal(1f, sprite.color.a);
		Assert.InRange(marker.transform.localScale.x, 1f, 43f);
		EngineHost.RunSeconds(0.5f);
		// Half a second later it is back under the pool and inactive, and the next request returns
		// that same object.
		Assert.Equal((false, FXPool.Instance.transform), (marker.gameObject.activeSelf, marker.transform.parent));
		Assert.Same(marker.gameObject, FXPool.Instance.GetPooledObject(FXPool.PoolType.DeathCycleFx));
	}
}
