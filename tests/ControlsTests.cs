using System.Linq;
using System.Reflection;
using TinyArmies;
using TinyArmies.ActiveSkills;
using TinyArmies.ConquerObject;
using TinyArmies.FX;
using TinyArmies.LiveMission;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The battle's controls in a battle scene as the host builds it: the player's group (id 1) with a sword card and
/// a broken shield card, its hero's dragon card, the pools and controllers the buttons read.</summary>
public class ControlsTests : EngineTest
{
	private const KeyCode Key1 = (KeyCode)49;
	private static readonly Sprite[] Tiers = { new Sprite(), new Sprite(), new Sprite() };
	private readonly ActiveSkillData sword = new ActiveSkillData { SkillType = ActiveSkillType.Sword, Stars = 2, CoolDown = 10, Health = 200 };
	private readonly SwarmGroupController group;

	public ControlsTests()
	{
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		Make<SpritePool>(null, true, ("skillCardSlotInGameBackgroundSprites", Tiers), ("skillCardSlotInGameFrameSprites", Tiers),
			("skillCardHealthbarIngameBackgroundSprites", Tiers), ("skillCardHealthbarIngameSprites", Tiers));
		var healthFx = new GameObject("SkillHealthFx");
		healthFx.SetActive(false);
		Make<FXPool>(null, true, ("prefabs", new[] { null, healthFx }));
		var hero = new TinyArmies.Hero.Hero { Id = 4, ActiveHeroSkillDataId = 9 };
		Make<TinyArmies.UI.Player>(null, true, ("nation", new TinyArmies.Player.Nation { Heroes = { hero }, CurrentHeroId = 4 }));
		Make<SkillCardController>(null, true, ("selectedSkillCards", new[] { sword }.ToList()),
			("heroSkillCards", new[] { new ActiveSkillData { Id = 9, SkillType = ActiveSkillType.Dragon, Stars = 3, Health = 1 } }.ToList()));
		Make<MainUIController>().OpenScreen(GameScreen.Battle);
		Make<GuiGame>();
		Make<InputController>();
		Make<LiveMissionController>();
		Make<AnalyticsController>();
		Make<TinyArmies.Tutorial.TutorialController>().StepCount = 0;
		group = Group(1, true, sword, new ActiveSkillData { SkillType = ActiveSkillType.Schild, Stars = 1, CoolDown = 5 });
		group.SwarmUpgrades.CoolDown = 0.5f;
	}

	private static SwarmGroupController Group(int id, bool alive, params ActiveSkillData[] skills)
	{
		var go = new GameObject("Group" + id);
		go.SetActive(false);
		go.AddComponent<PhotonView>().viewID = id * 1000 + 1;
		var group = go.AddComponent<SwarmGroupController>();
		Set(group, "groupID", id);
		Set(group, "activeSkillData", skills.ToList());
		go.AddComponent<NetworkSwarmGroup>();
		var swarm = new GameObject("Swarm" + id);
		swarm.transform.SetParent(go.transform);
		Set(swarm.AddComponent<SwarmController>(), "swarmId", id * 10);
		new GameObject("Center").AddComponent<SwarmCenter>().transform.SetParent(swarm.transform);
		swarm.SetActive(alive);
		go.SetActive(true);
		return group;
	}

	private static T Part<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	private static T Button<T>(KeyCode key = KeyCode.None) where T : UISkillButton
	{
		var b = Make<T>(null, true, ("button", Part<Button>("Button")), ("bgImage", Part<Image>("Bg")), ("frameImage", Part<Image>("Frame")),
			("normalImage", Part<Image>("Normal")), ("fillImage", Part<Image>("Fill")), ("skillHealthBarImage", Part<Image>("Health")),
			("coolDownTimerText", Part<TextMeshProUGUI>("Timer")));
		b.SetKeyCode(key);
		return b;
	}

	private static void Raise(System.Type type, string evt, params object[] args)
	{
		((System.Delegate)type.GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.DynamicInvoke(args);
	}

	private static float R(float f) { return System.MathF.Round(f, 2); }

	private static T Field<T>(object o, string name) { return (T)Get(o, name); }

	[Fact]
	public void TheHotkeyUsesTheSkillAndTheButtonCoolsDownWithIt()
	{
		var button = Button<UISkillSwordButton>(Key1);
		var (enabled, fill, timer, health) = (Field<Button>(button, "button"), Field<Image>(button, "fillImage"), Field<TextMeshProUGUI>(button, "coolDownTimerText"), Field<Image>(button, "skillHealthBarImage"));
		Assert.Equal((Tiers[1], 0.5f), (Field<Image>(button, "bgImage").sprite, health.fillAmount));
		EngineHost.PressKey(Key1);
		EngineHost.RunSeconds(2f);
		Assert.Equal((ActiveSkillState.CoolDown, false, 0.6f, "3"), (group.GetActiveSkill(ActiveSkillType.Sword).GetActiveSkillState(), enabled.enabled, R(fill.fillAmount), timer.text));
		EngineHost.RunSeconds(3.1f);
		Assert.Equal((ActiveSkillState.CanUse, true, false), (group.GetActiveSkill(ActiveSkillType.Sword).GetActiveSkillState(), enabled.enabled, fill.gameObject.activeSelf));
		Raise(typeof(SwarmGroupController), "OnPlayerKilled", 2, 1, true, SwarmController.HitByType.Direct);
		EngineHost.RunSeconds(0.3f);
		Assert.Equal((0.6f, 1), (R(health.fillAmount), health.transform.childCount));
		Raise(typeof(MainUIController), "OnPotionWheelVisibilityChanged", true);
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(0.5f, Field<Image>(button, "normalImage").color.a);
		var broken = Button<UISkillShieldButton>();
		var dragon = Button<UISkillDragonButton>();
		Assert.Equal((false, 1f, Tiers[2]), (Field<Button>(broken, "button").enabled, Field<Image>(broken, "fillImage").fillAmount, Field<Image>(dragon, "bgImage").sprite));
	}
}
