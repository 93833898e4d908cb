/*
 * Tests the in-battle overlay and the game UI scene through whole rounds. The constructor sets
 * tutorial step 8, adds player 2 and creates the controllers. It then builds the overlay under a
 * canvas, registers the GameUI_Scene builder and records screen changes, panel open and close
 * events and log messages before opening the battle screen. Build, Fill and Overlay give
 * components inactive child objects for their empty GameObject and Text fields so their code finds
 * them. Raise, Panel, TextOf and Shown trigger or read private members by name. Timings are
 * checked just before and just after each expected delay.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Enums;
using TinyArmies;
using TinyArmies.Cutscene;
using TinyArmies.Game;
using TinyArmies.LiveMission;
using TinyArmies.Mission;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A battle as the host builds it, past the tutorial, on the battle screen: the controllers, the overlay under a
/// canvas, the local group 1 (an inactive swarm) and the enemy's group 2 (player "Rex"); the game UI scene's builder
/// makes a GameScreen-tagged root whose child is the game screen, with one live mission button per mission type.</summary>
public class OverlayTests : EngineTest
{
	private static readonly Color Red = new Color(1, 0, 0, 1);
	private readonly GUIController gui;
	private readonly UIFeedbackController feedback;
	private readonly SwarmGroupController enemy;
	private readonly PhotonPlayer rex;
	private readonly List<string> screens = new List<string>(), panelEvents = new List<string>(), logs = new List<string>();

	public OverlayTests()
	{
		// Step 8 is past the tutorial; single tests set earlier steps where they need them.
		PlayerPrefs.SetInt("TutorialStep", 8);
		rex = PhotonNetwork.AddOtherPlayer(2);
		rex.NickName = "Rex";
		Make<Balancing>(null, true, ("dontUpdateBalancing", true));
		// These controllers are added as plain components on their own objects, without Fill.
		foreach (var t in new[] { typeof(GameState), typeof(TutorialController), typeof(MainUIController), typeof(NetworkController), typeof(TimeController), typeof(MissionController),
			typeof(LeaderboardController), typeof(GameController), typeof(InputController), typeof(AnalyticsController), typeof(TreasureChestController), typeof(Player), typeof(TinyArmies.ActiveSkills.SkillCardController) })
			new GameObject(t.Name).AddComponent(t);
		feedback = Build<UIFeedbackController>();
		Build<LogoAnimationCanvas>();
		Build<CutsceneController>();
		Make<SwarmsController>();
		ControlsTests.Group(1, false);
		// Group 2 is the enemy, colored red so the killer's name color can be checked.
		enemy = ControlsTests.Group(2, false);
		enemy.GroupColor = Red;
		gui = Overlay(new GameObject("Canvas").AddComponent<RectTransform>());
		// Loading GameUI_Scene runs this builder, which gives the screen one button per
		// LiveMissionType name, with null for None.
		EngineHost.RegisterScene("GameUI_Scene", () =>
			Set(GameUiScreen(), "liveMissionButtons", System.Enum.GetNames(typeof(LiveMissionType)).Select(n => n == "None" ? null : new GameObject(n)).ToArray()));
		EngineHost.Frame();
		// The recorders are attached after the first frame, so the screen list starts with the
		// Battle screen opened next.
		MainUIController.OnGameScreenChanged += s => screens.Add(s.ToString());
		GUIController.OnGamePanelOpenClose += open => panelEvents.Add(open ? "open" : "closed");
		Application.logMessageReceived += (text, stack, type) => logs.Add(text);
		MainUIController.Instance.OpenScreen(GameScreen.Battle);
	}

	/// <summary>The overlay under the canvas: its panels inactive children, the kill, hint and emoji panels with their scripts.</summary>
	public static GUIController Overlay(Transform canvas)
	{
		// The overlay is built inactive so its panels and panel scripts are in place before it
		// becomes active.
		var gui = Build<GUIController>(false);
		gui.transform.SetParent(canvas);
		Fill(Panel(gui, "panelKilled").AddComponent<SetKilledByName>());
		var killedBy = Panel(gui, "panelKilledBy").AddComponent<UIKilledBy>();
		Fill(killedBy);
		// The league membership sits under panelKilledBy with its own team name text and is linked
		// into UIKilledBy's field.
		var membership = Build<UILeagueTeamMembership>();
		membership.transform.SetParent(killedBy.transform);
		Set(membership, "teamNameText", new GameObject("TeamName").AddComponent<TMPro.TextMeshProUGUI>());
		Set(killedBy, "leagueTeamMembership", membership);
		Fill(Panel(gui, "panelHint").AddComponent<GUIHintPanel>());
		Panel(gui, "panelEmojiReaction").AddComponent<UIShowEmojiReactionButtons>();
		gui.gameObject.SetActive(true);
		return gui;
	}

	/// <summary>The game UI scene's objects: a GameScreen-tagged root whose child is the game screen (inactive), returned.</summary>
	internal static GuiGame GameUiScreen()
	{
		var root = new GameObject("GameUI") { tag = "GameScreen" };
		root.AddComponent<SceneChildActivator>();
		var screen = Build<GuiGame>(false);
		// The screen gets a RectTransform before it is parented under the root.
		screen.gameObject.AddComponent<RectTransform>().SetParent(root.transform);
		return screen;
	}

	private static GameObject Panel(Component c, string field) { return (GameObject)Get(c, field); }

	internal static T Build<T>(bool active = true) where T : Component
	{
		// Fill runs before the object is set to the requested active state.
		var c = Make<T>(null, false);
		Fill(c);
		c.gameObject.SetActive(active);
		return c;
	}

	/// <summary>Each empty serialized GameObject or Text field gets an inactive child of that name.</summary>
	private static void Fill(Component c)
	{
		// Only fields declared on the component's own type count. Each must be public or marked
		// [SerializeField], of type GameObject or Text, and still null; a Text field gets a Text
		// on the new child.
		foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Text)) && f.GetValue(c) == null)
			{
				var go = new GameObject(f.Name);
				go.SetActive(false);
				go.transform.SetParent(c.transform);
				f.SetValue(c, f.FieldType == typeof(Text) ? go.AddComponent<Text>() : (object)go);
			}
	}

	/// <summary>
	/// Reads the private static event's delegate field; with no subscribers it is null, and nothing
	/// is raised.
	/// </summary>
	private static void Raise(System.Type type, string evt, params object[] args)
	{
		((System.Delegate)type.GetField(evt, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.DynamicInvoke(args);
	}

	private GameObject Panel(string field) { return Panel(gui, field); }

	private static Text TextOf(Component c, string field) { return (Text)Get(c, field); }

	/// <summary>A text as shown ("-" when hidden).</summary>
	private static string Shown(Component c, string field) { return TextOf(c, field).gameObject.activeSelf ? TextOf(c, field).text : "-"; }

	private static string Feedback { get { return Shown(GuiGame.Instance, "feedbackText"); } }

	private static string Countdown { get { return Shown(LogoAnimationCanvas.Instance, "countdownText"); } }

	/// <summary>
	/// The names of the active live mission buttons, skipping the null slot for None; empty when
	/// none are shown.
	/// </summary>
	private static string Buttons { get { return string.Join(" ", ((GameObject[])Get(GuiGame.Instance, "liveMissionButtons")).Where(b => b != null && b.activeSelf).Select(b => b.name)); } }

	[Fact]
	public void TheGameUiComesWithTheMatchAndGoesWithTheRoundToTheTreasureChamber()
	{
		gui.StartGameUI();
		// The game UI scene is not loaded at 1.9 s but is by 2.2 s, with its screen moved under
		// the overlay's canvas as the first child and active.
		EngineHost.RunSeconds(1.9f);
		Assert.False(SceneManager.GetSceneByName("GameUI_Scene").IsValid());
		EngineHost.RunSeconds(0.3f);
		var screen = GuiGame.Instance.gameObject;
		Assert.Equal((gui.transform.parent, 0, true), (screen.transform.parent, screen.transform.parent.GetChild(0) == screen.transform ? 0 : -1, screen.activeSelf));
		Assert.True(GuiGame.Instance.InGameButtonsAvailable && gui.PanelLeaderboard.activeSelf);

		Raise(typeof(SwarmsController), "OnPlayerSwarmHitCritical", 0.5f);
		// The critical-hit feedback appears only between 0.4 and 0.6 s after the hit.
		EngineHost.RunSeconds(0.4f);
		Assert.Equal("-", Feedback);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal("Critical hit!", Feedback);

		enemy.RequestDestroyOnMerge(1, Vector3.zero, SwarmController.HitByType.Direct, false); // the player's army takes Rex's
		SwarmGroupController.Instance.RequestDestroyOnMerge(2, Vector3.zero, SwarmController.HitByType.Direct, false); // and Rex's the player's
		Assert.True(Panel("panelDeathVignette").activeSelf && !gui.PanelLeaderboard.activeSelf);
		var (killed, killedBy) = (Panel("panelKilled").GetComponent<SetKilledByName>(), Panel("panelKilledBy").GetComponent<UIKilledBy>());
		// Both death panels show the killer's name, the killed-by name in the enemy's red, and the
		// game screen is hidden.
		Assert.Equal(("Rex", "Rex", Red, false), (TextOf(killed, "killedByText").text, TextOf(killedBy, "enemyNameText").text, TextOf(killedBy, "enemyNameText").color, screen.activeSelf));
		killed.ActionSkip();
		// Skipping hides both death panels and starts a countdown at 3.
		Assert.Equal((false, false, "3"), (Panel("panelKilled").activeSelf, Panel("panelKilledBy").activeSelf, Countdown));
		EngineHost.RunSeconds(3.1f);
		Assert.Equal(("-", true, "closed"), (Countdown, screen.activeSelf, panelEvents.Last()));
		EngineHost.RunSeconds(3f); // the skipped screen's timed respawn is off: no second countdown
		Assert.Equal("-", Countdown);

		LiveMissionTests.Controller(true, LiveMissionType.MineMarathon, 2); // the master's live missions: a mine marathon of 2 s
		EngineHost.RunSeconds(41f); // after the delay between missions
		Assert.Equal("MineMarathon", Buttons);
		EngineHost.RunSeconds(2f + 3.1f); // it ends, then the emoji reactions show
		Assert.Equal(("", true), (Buttons, Panel("panelEmojiReaction").activeSelf));
		EngineHost.RunSeconds(5f);
		Assert.False(Panel("panelEmojiReaction").activeSelf);

		// Player 2 reaching the points to win the round ends it: the screen is still there at 2.9
		// s and is gone with its scene by 3.1 s, and 2 s later the Upgrades screen follows.
		LeaderboardController.Instance.AddScoreToPlayer(2, rex.UserId, 0, 0, 0, Balancing.Instance.PointsNeededToWinRound, LeaderboardController.PointIncreaseSource.Mercenary);
		EngineHost.RunSeconds(2.9f);
		Assert.True(screen.activeSelf);
		EngineHost.RunSeconds(0.2f);
		Assert.True(screen == null && !SceneManager.GetSceneByName("GameUI_Scene").IsValid() && !gui.PanelLeaderboard.activeSelf);
		EngineHost.RunSeconds(2f);
		Assert.Equal(new[] { "Battle", "Upgrades" }, screens);
	}

	[Fact]
	public void LeavingTheBattleContinuingInANewRoomALostConnectionAndTheHeroCutscene()
	{
		gui.StartGameUI();
		EngineHost.RunSeconds(2.2f);
		// Continuing raises GamePoints to 1 and goes through Waiting back to Battle in a room,
		// with a new 3-second countdown after which the in-game buttons are available.
		gui.ActionContinueBattle();
		Assert.Equal((1, "Waiting Battle", true, true), (GameController.Instance.GamePoints, string.Join(" ", screens.TakeLast(2)), PhotonNetwork.inRoom, GuiGame.Instance.gameObject.activeSelf));
		Assert.Equal("3", Countdown);
		EngineHost.RunSeconds(3.1f);
		Assert.Equal(("-", true), (Countdown, GuiGame.Instance.InGameButtonsAvailable));

		MainUIController.Instance.OpenScreen(GameScreen.Battle);
		PhotonNetwork.Disconnect();
		// Respawning without a connection shows the connection-lost feedback instead of the
		// leaderboard.
		gui.ActionRespawn();
		Assert.Equal((FeedbackScreen.ConnectionLost, false), (feedback.CurrentFeedbackScreen, gui.PanelLeaderboard.activeSelf));
		NetworkController.Instance.ConnectToPhoton(false);

		gui.ActionForwardToHeroScreen();
		CutsceneController.Instance.ActionAbort();
		EngineHost.RunSeconds(2.1f);
		// Aborting the hero cutscene reaches the Hero screen once, 2.1 s later.
		Assert.Equal(("Hero", 1), (screens.Last(), screens.Count(s => s == "Hero")));

		bool? timerRunning = null;
		TimeController.OnTimeIsRunning += running => timerRunning = running;
		gui.ActionLeaveBattle();
		EngineHost.RunFrames(3);
		// Leaving raises GamePoints to 3 and returns to MainScreen outside the room, with the
		// timer stopped and the Empty scene active; one Google Play event is counted.
		Assert.Equal((3, "MainScreen", false, false, "Empty"), (GameController.Instance.GamePoints, screens.Last(), PhotonNetwork.inRoom, timerRunning, SceneManager.GetActiveScene().name));
		Assert.Equal(1, GooglePlayEvents.Instance.Events["YOUR_GOOGLE_PLAY_EVENT_ID"]);
	}

	[Fact]
	public void TheHintPanelShowsTheStepsHintAndClosesThroughTheOverlay()
	{
		PlayerPrefs.SetInt("TutorialStep", 6);
		// Index 6 of the step hints is Energy, matching tutorial step 6.
		TutorialController.Instance.StepHints = new[] { HintType.None, HintType.None, HintType.None, HintType.None, HintType.None, HintType.None, HintType.Energy };
		var hint = Panel("panelHint").GetComponent<GUIHintPanel>();
		var animator = hint.gameObject.AddComponent<Animator>();
		Set(hint, "animator", animator);
		var closed = new List<HintType>();
		GUIHintPanel.OnHintPanelClosed += h => closed.Add(h);
		// The swarms are frozen first, so the swarm can be seen enabled again after the hint
		// closes.
		SwarmsController.Instance.FrezzeSwarms(true);
		gui.ShowHint();
		Assert.Equal(("Watch your energy", false, true, "StartShow"), (TextOf(hint, "textHint").text, Panel(hint, "contentHintAttack").activeSelf, Panel(hint, "contentHintEnergy").activeSelf, string.Join(" ", animator.Triggers)));
		hint.CloseHint();
		EngineHost.RunSeconds(0.9f);
		Assert.True(hint.gameObject.activeSelf);
		// The panel closes between 0.9 and 1.1 s after CloseHint, with StartIdle sent to the
		// animator after StartShow.
		EngineHost.RunSeconds(0.2f);
		var swarm = SwarmGroupController.Instance.GetComponentInChildren<SwarmController>(true);
		Assert.Equal((false, true, "StartShow StartIdle"), (hint.gameObject.activeSelf, swarm.enabled, string.Join(" ", animator.Triggers)));

		PlayerPrefs.SetInt("TutorialStep", 5);
		gui.ShowHint();
		Assert.False(hint.gameObject.activeSelf);
		// At step 5 the hint is None, so the panel stays hidden, yet OnHintPanelClosed still
		// reports None and the overlay records another close.
		Assert.Equal(new[] { HintType.Energy, HintType.None }, closed);
		Assert.Equal(new[] { "open", "closed", "closed", "closed" }, panelEvents);
	}

	[Fact]
	public void TheLeaveDialogShowsTheChestsResumesOnCloseAndLeavesOnLeave()
	{
		var dialog = Panel(feedback, "ExitLiveGame");
		var leave = dialog.AddComponent<UILeaveLiveGame>();
		var (full, empty) = (new Sprite(), new Sprite());
		var slots = new[] { new GameObject().AddComponent<Image>(), new GameObject().AddComponent<Image>(), new GameObject().AddComponent<Image>() };
		Set(leave, "chestsConqueredCheckboxes", slots);
		Set(leave, "chestSlotCollectedSprite", full);
		Set(leave, "chestSlotEmptySprite", empty);
		foreach (var owner in new[] { 1, 2, 1 })
			Raise(typeof(TinyArmies.ConquerObject.ConquerObject), "OnObjectSuccessfulConqueredEvent", owner, TinyArmies.ConquerObject.ConquerObject.Type.Treasure, Vector3.zero, 7);
		gui.StartGameUI();
		EngineHost.RunSeconds(2.2f);
		GameController.Instance.GameCanceled = true;

		gui.ShowLeaveGame();
		Assert.Equal((true, false), (dialog.activeSelf, GuiGame.Instance.gameObject.activeSelf));
		Assert.Equal(new[] { full, full, empty }, slots.Select(s => s.sprite));
		leave.ActionClose();
		// Closing resets GameCanceled and brings back the match input and the game screen.
		Assert.Equal((false, false, true, true), (dialog.activeSelf, GameController.Instance.GameCanceled, InputController.Instance.IsInMatch, GuiGame.Instance.gameObject.activeSelf));

		gui.ShowLeaveGame();
		leave.ActionLeaveGame();
		// Leaving keeps GameCanceled set, sets the skill-card repair check and logs the analytics
		// event; 2.1 s later the Upgrades screen opens.
		Assert.Equal((false, true, true), (dialog.activeSelf, GameController.Instance.GameCanceled, MainUIController.Instance.CheckRepairAtSkillCardMenu));
		Assert.Contains("Analytics: LeaveMatchWithButton", logs);
		EngineHost.RunSeconds(2.1f);
		Assert.Equal("Upgrades", screens.Last());
	}

	[Fact]
	public void TheRoundEndGoesBackToTheMainScreenInTrainingAndEarlyTutorialAndToTheMapAtStepSeven()
	{
		// Training at step 8 and battle at step 5 go back to MainScreen, while battle at step 7
		// goes to MapResult, each 5.1 s after the winning points.
		foreach (var (mode, step, expected) in new[] { (GameState.PlayMode.Training, 8, "MainScreen"), (GameState.PlayMode.Battle, 5, "MainScreen"), (GameState.PlayMode.Battle, 7, "MapResult") })
		{
			GameState.Instance.CurrentPlayMode = mode;
			PlayerPrefs.SetInt("TutorialStep", step);
			MainUIController.Instance.OpenScreen(GameScreen.Battle);
			LeaderboardController.Instance.ClearCurrentLeaderboard();
			LeaderboardController.Instance.AddScoreToPlayer(1, "", 0, 0, 0, Balancing.Instance.PointsNeededToWinRound, LeaderboardController.PointIncreaseSource.Mercenary);
			EngineHost.RunSeconds(5.1f);
			// Only the screens from the last Battle onward are compared, so each case must add
			// exactly one screen after it.
			Assert.Equal(new[] { "Battle", expected }, screens.Skip(screens.LastIndexOf("Battle")));
		}
	}
}
