/*
 * Checks the sliding mission panel, its mission overview, the reward icon's flight and mission
 * progression. The constructor records every log message plus the panel's two visibility events in
 * one list, so a test can assert their order, and Frame builds the panel beside a tutorial
 * controller whose step count selects the tutorial case. Shakes steps the engine frame by frame
 * and counts how often the button leaves its rest angle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using I2.Loc;
using TinyArmies;
using TinyArmies.Mission;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TweenFrameTests : EngineTest
{
	private readonly List<string> log = new List<string>();

	public TweenFrameTests()
	{
		Application.logMessageReceived += (m, s, t) => log.Add(m);
		UITweenFrame.OnMissionVisibilityChanged += v => log.Add("mission " + v);
		UITweenFrame.OnUITweenFrameVisibilityChanged += v => log.Add("frame " + v);
	}

	/// <summary>A mission panel sliding on X between -300 (hidden) and 0, its button shaking every 2 s.</summary>
	private static UITweenFrame Frame(Image button, bool tutorial = false)
	{
		// The tutorial flag becomes a step count of 8, otherwise 0.
		Make<TutorialController>(null, true, ("StepCount", tutorial ? 8 : 0));
		return Make<UITweenFrame>("Frame", true, ("rectTransform", new GameObject("Panel").AddComponent<RectTransform>()), ("MoveX", true),
			("xInvisible", -300f), ("isConnectedToMissionPanel", true), ("inOutImage", button), ("HasShake", true), ("ShakeRepeatTime", 2f),
			("spriteButtonOut", Resources.Load<Sprite>("out")), ("spriteButtonIn", Resources.Load<Sprite>("in")));
	}

	private static float X(UITweenFrame frame) { return ((RectTransform)Get(frame, "rectTransform")).anchoredPosition.x; }

	/// <summary>How many shakes start within the time (the button turns away from rest).</summary>
	private static int Shakes(Transform button, float seconds)
	{
		int count = 0;
		bool was = false;
		// Runs one engine step per frame until the given simulated time is covered.
		for (int i = 0; i < seconds / EngineHost.DeltaTime; i++)
		{
			EngineHost.Frame();
			// A rotation just under 360 also counts, as localEulerAngles wraps negative angles; a
			// shake is counted only on its first tilted frame, though it spans many.
			bool tilted = button.localEulerAngles.magnitude > 0.5f;
			if (tilted && !was) count++;
			was = tilted;
		}
		return count;
	}

	[Fact]
	public void PanelSlidesInAndOutRaisingItsEventsAndShakesWhileHidden()
	{
		var button = Make<Image>("Button");
		var frame = Frame(button);
		frame.ActionMoveInOut();
		EngineHost.RunSeconds(0.5f);
		// The mission event and the sound fire as the slide starts; the frame event waits for its
		// end.
		Assert.Equal(new[] { "mission True", "Sound: Swoosh" }, log);
		Assert.True(X(frame) > -300 && !frame.IsVisible);
		EngineHost.RunSeconds(0.4f);
		Assert.Equal(new[] { "mission True", "Sound: Swoosh", "frame True" }, log);
		Assert.Equal("in", button.sprite.name);
		Assert.Equal(0f, X(frame));
		// A shown panel does not shake.
		Assert.Equal(0, Shakes(button.transform, 3f));

		log.Clear();
		Make<UIScoreDarkBackground>().ActionTap();
		// Tapping the dark background slides the panel out; within 2.1 s one shake begins.
		Assert.Equal(1, Shakes(button.transform, 2.1f));
		Assert.Equal(new[] { "Sound: Swoosh", "frame False", "mission False" }, log);
		Assert.Equal(-300f, X(frame));
		// The hidden events come in the reverse order of the shown ones.
		Assert.Equal("out", button.sprite.name);

		frame.ActionMoveInOut();
		EngineHost.RunSeconds(1f);
		// Reset after a full slide-in returns the panel to hidden at once.
		frame.Reset();
		Assert.True(X(frame) == -300f && !frame.IsVisible && button.sprite.name == "out");
		frame.ActionMoveInOut();
		EngineHost.RunSeconds(1f);
		log.Clear();
		// Disabling a shown panel raises both hidden events and puts it back at -300.
		frame.gameObject.SetActive(false);
		Assert.Equal(new[] { "frame False", "mission False" }, log);
		Assert.Equal(-300f, X(frame));
	}

	private static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Adds Localize to a new Text child, as the mission title and description fields expect.
	/// </summary>
	private static Localize Loc(GameObject parent, string name) { return Child<Text>(parent, name).gameObject.AddComponent<Localize>(); }

	/// <summary>
	/// Reads the Text on the same object as the stored component.
	/// </summary>
	private static string Shown(object holder, string field) { return ((Component)Get(holder, field)).GetComponent<Text>().text; }

	[Fact]
	public void MissionPanelShowsTheCurrentMissionAndTheListWithDoneMarks()
	{
		// The second mission, with 4 counted, is current, so the first shows as done.
		PlayerPrefs.SetInt("MissionIndex", 1);
		PlayerPrefs.SetInt("MissionCurrentValue", 4);
		var missions = Make<MissionController>();
		var frame = Frame(Make<Image>("Button"));
		var prefab = new GameObject("Row");
		var item = prefab.AddComponent<UIMissionListItem>();
		// Each image is a child of the row prefab.
		foreach (var f in new[] { "missionImage", "bgShadowImage", "checkBoxImage" }) Set(item, f, Child<Image>(prefab, f));
		Set(item, "missionTitleText", Loc(prefab, "Title"));
		Set(item, "missionDescText", Loc(prefab, "Desc"));
		Set(item, "checkMark", new GameObject("Check"));
		((GameObject)Get(item, "checkMark")).transform.SetParent(prefab.transform);
		Set(item, "checkedSprite", Resources.Load<Sprite>("checked"));
		Set(item, "missionDoneColor", new Color32(0, 255, 0, 255));
		var list = new GameObject("List");
		var panel = new GameObject("Overview");
		var overview = Make<UIMissionOverview>(null, true, ("canvasGroup", panel.AddComponent<CanvasGroup>()), ("MissionList", list), ("MissionListItemPref", prefab),
			("allMissionTitleText", Child<Text>(panel, "All")), ("currentMissionTitleText", Loc(panel, "Title")), ("currentMissionDescText", Loc(panel, "Desc")),
			("currentMissionProgressText", Child<Text>(panel, "Progress")), ("currentMissionImage", Child<Image>(panel, "Icon")));
		Func<string> rows = () => string.Join(", ", Enumerable.Range(0, list.transform.childCount).Select(i => list.transform.GetChild(i).GetComponent<UIMissionListItem>())
			.Select(r => Shown(r, "missionTitleText") + (((GameObject)Get(r, "checkMark")).activeSelf ? " done" : "")));
		// The overview stays transparent until the panel starts sliding in.
		Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

		frame.ActionMoveInOut();
		// Alpha turns 1 at the call itself, before any frame runs.
		Assert.Equal(1f, panel.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(("Camp raider", "Conquer 10 mercenary camps", "4/10", "MissionIcons/Mission_CAMPS10"), (Shown(overview, "currentMissionTitleText"),
			Shown(overview, "currentMissionDescText"), ((Text)Get(overview, "currentMissionProgressText")).text, ((Image)Get(overview, "currentMissionImage")).sprite.name));
		Assert.Equal("First camps done, Camp raider, Camp lord", rows());
		Assert.Equal("All missions 1/3", ((Text)Get(overview, "allMissionTitleText")).text);
		var first = list.transform.GetChild(0).GetComponent<UIMissionListItem>();
		// A done row gets the checked sprite and the done color on its shadow.
		Assert.True(((Image)Get(first, "checkBoxImage")).sprite.name == "checked" && ((Image)Get(first, "bgShadowImage")).color == new Color32(0, 255, 0, 255));
		EngineHost.RunSeconds(1f);
		frame.ActionMoveInOut();
		EngineHost.RunSeconds(1f);
		Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

		// Six more camps bring the count from 4 to 10, completing Camp raider; CheckCurrentMission
		// then advances to Camp lord at 0/25.
		missions.CheckMission(MissionType.MapProp, MissionTarget.Camp, 6);
		missions.CheckCurrentMission();
		frame.ActionMoveInOut();
		EngineHost.Frame();
		Assert.Equal(("Camp lord", "0/25"), (Shown(overview, "currentMissionTitleText"), ((Text)Get(overview, "currentMissionProgressText")).text));
		Assert.Equal("First camps done, Camp raider done, Camp lord", rows());
		Assert.Equal("All missions 2/3", ((Text)Get(overview, "allMissionTitleText")).text);
	}

	[Fact]
	public void RewardIconFliesThroughTheControlPointsToItsCounterAndIsDestroyed()
	{
		// The tagged object marks the gold counter the icon flies to.
		var gold = new GameObject("Gold") { tag = "UiGold" };
		gold.transform.position = new Vector3(100, 80, 5);
		var icon = Make<Image>("Icon");
		var fly = icon.gameObject.AddComponent<UIPathTween>();
		var arrived = new List<string>();
		UIPathTween.OnPathTweenCompleted += t => arrived.Add(t + " at " + icon.transform.position);
		fly.Init(RewardType.Gold, 1f, Resources.Load<Sprite>("gold"));
		Assert.Equal("gold", icon.sprite.name);
		float nearest = float.MaxValue;
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Frame();
			// Destroyed objects compare equal to null in Unity, so the distance is read only while
			// the icon exists.
			if (icon != null) nearest = Math.Min(nearest, (icon.transform.position - new Vector3(50, 20, 0)).magnitude);
		}
		Assert.True(nearest < 3f, "passes the first control point, " + nearest);
		// It arrives on the counter's x and y but at z 0.
		Assert.Equal(new[] { "Gold at (100.0, 80.0, 0.0)" }, arrived);
		Assert.True(icon == null);

		var potion = Make<Image>("Potion").gameObject.AddComponent<UIPathTween>();
		// No potion counter is made here, so this icon stays at the origin, is kept and completes
		// nothing.
		potion.Init(RewardType.Potion, 1f, null);
		EngineHost.RunSeconds(2f);
		Assert.True(potion != null && potion.transform.position == Vector3.zero && arrived.Count == 1);
	}

	/// <summary>The current mission moves on only when done, keeps its count in prefs, and the last one stays.</summary>
	[Fact]
	public void MissionsMoveOnOnlyFromADoneOneAndTheLastStays()
	{
		// Renders the current mission's id and counted value.
		Func<MissionController, string> current = c => c.GetCurrentMission().MissionID + " " + c.GetCurrentMission().CurrentValue;
		var missions = Make<MissionController>();
		missions.CheckMission(MissionType.MapProp, MissionTarget.Camp, 2);
		missions.CheckCurrentMission();
		// Two camps leave camps3 unfinished, so a new controller reads it again with its count of
		// 2 from prefs.
		Assert.Equal("camps3 2", current(Make<MissionController>()));
		PlayerPrefs.SetInt("MissionIndex", 2);
		PlayerPrefs.SetInt("MissionCurrentValue", 25);
		missions = Make<MissionController>();
		// Index 2 is the last mission; once completed it stays current instead of moving on.
		missions.CheckCurrentMission();
		Assert.Equal("camps25 25", current(missions));
	}

	/// <summary>Mended: one shake chain at a time (a tap on the dark background slid an already hidden
	/// panel out again and started a second chain), none after sliding out in the tutorial.</summary>
	[Fact]
	public void ButtonShakesOnOneChainAndNeverInTheTutorial()
	{
		var button = Make<Image>("Button");
		Frame(button);
		EngineHost.RunSeconds(1f);
		Make<UIScoreDarkBackground>().ActionTap();
		Assert.Equal(1, Shakes(button.transform, 3.5f));

		// Clears the engine so the tutorial case starts without the earlier panel.
		EngineHost.Reset();
		button = Make<Image>("Button");
		var frame = Frame(button, true);
		frame.ActionMoveInOut();
		EngineHost.RunSeconds(1f);
		frame.ActionMoveInOut();
		Assert.Equal(0, Shakes(button.transform, 5f));
	}

	/// <summary>Mended: a panel without a button image reports hidden when disabled.</summary>
	[Fact]
	public void PanelWithoutButtonImageReportsHiddenOnDisable()
	{
		var frame = Frame(null);
		log.Clear();
		frame.gameObject.SetActive(false);
		Assert.Equal(new[] { "frame False", "mission False" }, log);
	}
}
