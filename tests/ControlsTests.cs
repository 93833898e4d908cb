/*
 * Tests the battle's controls through EngineHost: a skill button's hotkey, cool-down fill, timer,
 * tier sprite and health bar; the range attack's aiming; tap versus long press on a skill button;
 * the potion wheel; and the live mission timer, bomb button and spectator button. The constructor
 * builds the scene from the internal helpers, which also make the sprite and FX pools, the hero
 * player and the groups. It ends with PhotonNetwork.JoinRandomRoom, so group 1 holds its selected
 * cards before each test starts. Buttons are made by Slot and Button from named parts.
 */
using System.Linq;
using System.Reflection;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.ConquerObject;
using TinyArmies.FX;
using TinyArmies.LiveMission;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using TinyArmies.UI.Feedback;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Skill = TinyArmies.ActiveSkills.ActiveSkillData;

/// <summary>The battle's controls in a battle scene as the host builds it: the player's group (id 1) with a sword, a broken
/// shield and a range attack card, the hero's dragon card, the pools and controllers the buttons read.</summary>
public class ControlsTests : EngineTest
{
	/// <summary>
	/// Shorthands for parts: a part given as one of these types becomes a new object holding that
	/// component.
	/// </summary>
	private static readonly System.Type Img = typeof(Image), Tmp = typeof(TextMeshProUGUI);
	/// <summary>
	/// Every SpritePool list is this array, and the tests read a card of n stars as Tiers[n - 1]:
	/// the 2-star sword Tiers[1], the 1-star shield Tiers[0], the 3-star dragon Tiers[2].
	/// </summary>
	internal static readonly Sprite[] Tiers = { new Sprite(), new Sprite(), new Sprite() };
	private readonly SwarmGroupController group;

	public ControlsTests()
	{
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		TierSpritePool();
		SkillHealthFxPool();
		HeroPlayer();
		var selected = new[] { new Skill { SkillType = ActiveSkillType.Sword, Stars = 2, CoolDown = 10, Health = 200 }, new Skill { SkillType = ActiveSkillType.Schild, Stars = 1 },
			new Skill { SkillType = ActiveSkillType.RangeAttack, Stars = 1, CoolDown = 20, Health = 1 } };
		Make<SkillCardController>(null, true, ("selectedSkillCards", selected.ToList()),
			("heroSkillCards", new[] { new Skill { Id = 9, SkillType = ActiveSkillType.Dragon, Stars = 3, Health = 1 } }.ToList()));
		Make<MainUIController>();
		Make<NetworkController>();
		Make<PhotonView>().gameObject.AddComponent<LiveMissionController>();
		// SwarmsController must exist before the call to Group, which parents each group under
		// SwarmsController.Instance.
		foreach (var t in new[] { typeof(GuiGame), typeof(InputController), typeof(AnalyticsController), typeof(SwarmsController) }) new GameObject().AddComponent(t);
		Make<TinyArmies.Tutorial.TutorialController>().StepCount = 0;
		group = Group(1, true);
		// Halves this group's card cool-downs: the sword's 10 s becomes 5 s.
		group.SwarmUpgrades.CoolDown = 0.5f;
		PhotonNetwork.JoinRandomRoom(); // the match starts: the group takes the selected cards
	}

	/// <summary>The sprite pool with the tier sprites in each of its lists.</summary>
	internal static SpritePool TierSpritePool()
	{
		var pool = Make<SpritePool>();
		// Sets each non-public instance field that SpritePool itself declares to Tiers, whatever
		// its name.
		foreach (var f in typeof(SpritePool).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) f.SetValue(pool, Tiers);
		return pool;
	}

	/// <summary>The FX pool with its SkillHealthFx prefab (an inactive object).</summary>
	internal static (FXPool pool, GameObject skillHealthFx) SkillHealthFxPool()
	{
		var skillHealthFx = Make<Transform>("SkillHealthFx", false).gameObject;
		// SkillHealthFx takes the second prefab slot; the first is left null.
		return (Make<FXPool>(null, true, ("prefabs", new[] { null, skillHealthFx })), skillHealthFx);
	}

	/// <summary>The player with hero 4, whose skill is the hero skill card 9.</summary>
	internal static TinyArmies.UI.Player HeroPlayer()
	{
		// ActiveHeroSkillDataId 9 matches the Id of the hero skill card given in the constructor.
		var hero = new TinyArmies.Hero.Hero { Id = 4, ActiveHeroSkillDataId = 9 };
		return Make<TinyArmies.UI.Player>(null, true, ("nation", new TinyArmies.Player.Nation { Heroes = { hero }, CurrentHeroId = 4 }));
	}

	/// <summary>A group (view id * 1000 + 1) under the SwarmsController with one swarm (id * 10), alive or not.</summary>
	internal static SwarmGroupController Group(int id, bool alive)
	{
		// Made inactive with its view id set, so all the group's components are added before it
		// activates at the end; for id 2 that is view 2001 and swarm 20.
		var go = Make<PhotonView>(null, false, ("viewID", id * 1000 + 1)).gameObject;
		go.transform.SetParent(SwarmsController.Instance.transform);
		var group = go.AddComponent<SwarmGroupController>();
		Set(group, "groupID", id);
		go.AddComponent<NetworkSwarmGroup>();
		var swarm = Make<SwarmController>(null, false, ("swarmId", id * 10));
		swarm.transform.SetParent(go.transform);
		Make<SwarmCenter>().transform.SetParent(swarm.transform);
		// A group whose swarm is inactive is the dead one the spectator test expects to be
		// skipped.
		swarm.gameObject.SetActive(alive);
		go.SetActive(true);
		return group;
	}

	/// <summary>A component with its parts: a type gives a new object with that component.</summary>
	private static T Slot<T>(string name, params (string, object)[] parts) where T : Component
	{
		// For example, ("button", typeof(Button)) becomes a new object named button holding a
		// Button; any value that is not a Type passes unchanged.
		return Make<T>(name, true, parts.Select(p => (p.Item1, p.Item2 is System.Type t ? new GameObject(p.Item1).AddComponent(t) : p.Item2)).ToArray());
	}

	/// <summary>The parts a skill button and the bomb button share.</summary>
	private static readonly (string, object)[] Parts = { ("button", typeof(Button)), ("bgImage", Img), ("frameImage", Img),
		("normalImage", Img), ("fillImage", Img), ("coolDownTimerText", Tmp) };

	internal static T Button<T>(params (string, object)[] more) where T : UISkillButton
	{
		// The two health bar images go last, after any extra parts a button type needs.
		return Slot<T>(null, Parts.Concat(more).Append(("skillHealthBarImage", Img)).Append(("skillHealthBarBackgroundImage", Img)).ToArray());
	}

	internal static string Timer(object button) { return F<TextMeshProUGUI>(button, "coolDownTimerText").text; }

	private ActiveSkillState State(ActiveSkillType type) { return group.GetActiveSkill(type).GetActiveSkillState(); }

	/// <summary>
	/// Rounds to two decimals so that fill amounts compare exactly.
	/// </summary>
	private static float R(float f) { return System.MathF.Round(f, 2); }

	private static T F<T>(object o, string name) { return (T)Get(o, name); }

	private static Image I(object o, string name) { return F<Image>(o, name); }

	private static void StartMission(LiveMissionType type, int seconds)
	{
		// One second between missions, so the single mission given begins about a second into the
		// test.
		Balancing.Instance.LiveMissionDelayBetweenMissions = 1;
		Set(LiveMissionController.Instance, "liveMissions", new[] { new LiveMissionData { LiveMissionType = type, DurationInSeconds = seconds } }.ToList());
	}

	[Fact]
	public void TheHotkeyUsesTheSkillAndTheButtonCoolsDownWithIt()
	{
		var button = Button<UISkillSwordButton>();
		button.SetKeyCode((KeyCode)49); // 1
		var (enabled, fill, health) = (F<Button>(button, "button"), I(button, "fillImage"), I(button, "skillHealthBarImage"));
		Assert.Equal((Tiers[1], 0.5f), (I(button, "bgImage").sprite, health.fillAmount));
		EngineHost.PressKey((KeyCode)49);
		// With the 5 s cool-down, 2 s in leaves 3: fill 3 / 5 = 0.6 and timer 3.
		EngineHost.RunSeconds(2f);
		// The countdown says the seconds left (it ran eased before).
		Assert.Equal((ActiveSkillState.CoolDown, false, 0.6f, "3"), (State(ActiveSkillType.Sword), enabled.enabled, R(fill.fillAmount), Timer(button)));
		// 5.1 s in all is past the 5 s cool-down: the button is enabled again and its fill is
		// hidden.
		EngineHost.RunSeconds(3.1f);
		Assert.Equal((ActiveSkillState.CanUse, true, false), (State(ActiveSkillType.Sword), enabled.enabled, fill.gameObject.activeSelf));
		var broken = Button<UISkillShieldButton>();
		Group(2, true).RequestDestroyOnMerge(1, Vector3.zero, SwarmController.HitByType.Direct, false);
		GuiGame.Instance.ActionOpenPotionWheel();
		EngineHost.RunSeconds(0.3f);
		// 0.3 s after the wheel opens, the sword's health bar reads 0.6 and holds one child, and
		// the normal image is half transparent.
		Assert.Equal((0.6f, 1, 0.5f), (R(health.fillAmount), health.transform.childCount, I(button, "normalImage").color.a));
		// The sword card's health leaves the shield button's tier alone (it took the sword's before).
		Assert.Equal((false, 1f, Tiers[0]), (F<Button>(broken, "button").enabled, I(broken, "fillImage").fillAmount, I(broken, "skillHealthBarBackgroundImage").sprite));
		// A 3-star dragon button shows the third tier.
		Assert.Equal(Tiers[2], I(Button<UISkillDragonButton>(), "bgImage").sprite);
		Make<UISkillButtonController>();
		EngineHost.PressKey((KeyCode)49);
		EngineHost.RunSeconds(2f);
		Object.Destroy(group.gameObject); // the next match, with a new group, resets the buttons
		Group(1, true);
		PhotonNetwork.LeaveRoom();
		PhotonNetwork.JoinRandomRoom();
		EngineHost.PressKey((KeyCode)49);
		EngineHost.RunSeconds(3.1f); // the first countdown's time is over; the new one has 10 s (no upgrade)
		// 10 − 3.1 leaves 6.9 s, shown as 7, and the timer text is enabled again after the reset.
		Assert.Equal((true, "7"), (F<TextMeshProUGUI>(button, "coolDownTimerText").enabled, Timer(button)));
	}

	[Fact]
	public void TheRangeAttackIsAimedThenCoolsDownAsTheArrowFestivalSays()
	{
		StartMission(LiveMissionType.ArrowFestival, 60);
		EngineHost.RunSeconds(1.1f);
		// The range attack button takes one more part, the cancel image shown while aiming.
		var button = Button<UISkillRangeAttackButton>(("rangeAttackCancelImage", Img));
		var cancel = I(button, "rangeAttackCancelImage").gameObject;
		button.UseButton();
		Assert.Equal((true, false), (cancel.activeSelf, I(button, "normalImage").gameObject.activeSelf));
		// UseButton only starts aiming; the countdown asserted below follows this shot.
		group.FireRangeAttack(Vector3.zero);
		EngineHost.RunSeconds(1f);
		Assert.Equal((false, "2"), (cancel.activeSelf, Timer(button)));
		EngineHost.RunSeconds(1.6f);
		// The card's 20 s cool-down is over within 2.6 s of the shot while the Arrow Festival
		// runs.
		Assert.Equal(ActiveSkillState.CanUse, State(ActiveSkillType.RangeAttack));
	}

	[Fact]
	public void ATapUsesTheSkillAndAHoldOpensQuickEquip()
	{
		var quickEquip = Make<UIQuickEquipActiveSkill>("QuickEquip", false, ("textSkill", new GameObject().AddComponent<Text>()));
		Make<UIFeedbackController>(null, true, ("QuickEquipSkillCard", quickEquip.gameObject));
		var press = Slot<UILongPressButton>(null, ("skillButton", Button<UISkillSwordButton>()), ("imageLongPressIndicator", Img));
		var indicator = I(press, "imageLongPressIndicator");
		var logs = new System.Collections.Generic.List<string>();
		// Collects every message so that the analytics line can be checked.
		Application.logMessageReceived += (text, stack, type) => logs.Add(text);
		press.OnPointerDown(null);
		EngineHost.RunSeconds(0.1f);
		press.OnPointerUp(null);
		// A 0.1 s press counts as a tap: the sword is used.
		Assert.Equal(ActiveSkillState.CoolDown, State(ActiveSkillType.Sword));
		press.OnPointerDown(null);
		EngineHost.RunSeconds(0.3f);
		// 0.3 s of holding fills half the indicator, so a hold completes at 0.6 s; the 0.7 s hold
		// here passes that.
		Assert.Equal(0.5f, R(indicator.fillAmount));
		EngineHost.RunSeconds(0.4f);
		press.OnPointerUp(null);
		// Releasing after a full hold opens quick equip for the held button's skill and empties
		// the indicator.
		Assert.Equal((true, "Sword", 0f), (quickEquip.gameObject.activeSelf, F<Text>(quickEquip, "textSkill").text, indicator.fillAmount));
		Assert.Contains("Analytics: QuickEquipUsed", logs);
	}

	[Fact]
	public void ATappedPotionIsUsedAndTheWheelHides()
	{
		Make<BuffController>();
		// Two Attack potions are stored; Speed has no key, so its count is 0.
		PlayerPrefs.SetInt("Potions.Attack", 2);
		var items = new[] { BuffEffect.BuffEffectType.Attack, BuffEffect.BuffEffectType.Speed }.Select(t => Slot<UIPotionWheelItem>(null, ("potionImage", Img),
			("potionCounterText", Tmp), ("frameImage", Img), ("backgroundImage", Img), ("amountImage", Img),
			("button", typeof(Button)), ("potionType", t))).ToArray();
		var (wheel, dark) = (new GameObject("Wheel"), Make<Image>("Dark").gameObject);
		var potionWheel = Make<UIPotionWheel>(null, false, ("potionWheelItems", items), ("potionWheel", wheel), ("darkBackground", dark));
		potionWheel.transform.SetParent(new GameObject("Canvas").transform);
		potionWheel.gameObject.SetActive(true);
		GuiGame.Instance.ActionOpenPotionWheel();
		EngineHost.RunSeconds(0.5f);
		var counts = items.Select(i => (F<TextMeshProUGUI>(i, "potionCounterText").text, F<Button>(i, "button").enabled, I(i, "potionImage").color.r));
		// The empty Speed item is disabled and its image's red is 0.
		Assert.Equal(new[] { ("2", true, 1f), ("0", false, 0f) }, counts.ToArray());
		items[0].ActionOnPotionTapped();
		EngineHost.RunSeconds(0.5f);
		// A tap spends one potion, counts one use and hides the wheel and its dark background.
		Assert.Equal((1, 1, false, false), (PlayerPrefs.GetInt("Potions.Attack"), PlayerPrefs.GetInt("PotionEffectUsage.Attack"), wheel.activeSelf, dark.activeSelf));
		GuiGame.Instance.ActionOpenPotionWheel();
		// Player 2 reaching the round's winning points closes the wheel that was just opened.
		Make<LeaderboardController>().AddScoreToPlayer(2, "", 1, 0, 0, Balancing.Instance.PointsNeededToWinRound, LeaderboardController.PointIncreaseSource.Mercenary);
		EngineHost.RunSeconds(0.5f);
		Assert.False(wheel.activeSelf);
	}

	[Fact]
	public void TheMissionTimerTheBombAndTheSpectatorButton()
	{
		StartMission(LiveMissionType.LastManStanding, 12);
		var timer = Slot<UILiveMissionTimerWidget>(null, ("timerTextMeshPro", Tmp));
		EngineHost.RunSeconds(3.5f);
		Assert.Equal("", F<TextMeshProUGUI>(timer, "timerTextMeshPro").text);
		EngineHost.RunSeconds(1f);
		// The timer stays blank at first and shows two digits, 09, a second later.
		Assert.Equal("09", F<TextMeshProUGUI>(timer, "timerTextMeshPro").text);

		var bomb = Slot<UILiveMissionBombButton>(null, Parts.Append(("bwImage", Img)).ToArray());
		EngineHost.PressKey(KeyCode.Q);
		EngineHost.RunSeconds(1f);
		// Q fires the bomb; 1 s later its timer shows 4, and the button is enabled again 4.1 s
		// after that.
		Assert.Equal((PowerUp.PowerUpType.Bomb, false, "4"), (group.LastPowerUpUsed, F<Button>(bomb, "button").enabled, Timer(bomb)));
		EngineHost.RunSeconds(4.1f);
		Assert.True(F<Button>(bomb, "button").enabled);

		var (second, dead) = (Group(2, true), Group(3, false));
		var camera = Make<CameraController>();
		var spectator = Make<UILiveMissionLastManStandingButton>();
		camera.FollowSwarm(group, false);
		spectator.ActionOnLiveMissionLastManStandingClicked();
		// Group 3's swarm is dead, so each click moves the camera to the next live group: from 1
		// to 2, then back to 1.
		Assert.Same(second, camera.FollowSwarmTarget);
		spectator.ActionOnLiveMissionLastManStandingClicked();
		Assert.Same(group, camera.FollowSwarmTarget);
	}
}
