/*
 * Drives the in-battle overlay panels: the game UI screen loaded from an additive scene, the kill
 * and killed-by panels, the leaderboard, mission, hint, death vignette and emoji reaction. It
 * reacts to static events from the swarm, leaderboard, countdown, network, cutscene and
 * live-mission controllers, which it subscribes in OnEnable and removes in OnDisable. It sequences
 * transitions with Invoke by method name and with coroutines. panelGameUI is the shared state:
 * LoadSceneAndInitScreen fills it by moving a child out of the loaded scene, and
 * RemoveScreenAndDestroyScene sends it back and clears it. Many entry points first check
 * IsBattleScreen, so late calls after leaving battle do nothing.
 */
using System.Collections;
using I2.Loc;
using SA.Common.Pattern;
using TinyArmies.Cutscene;
using TinyArmies.Game;
using TinyArmies.LiveMission;
using TinyArmies.Mission;
using TinyArmies.SwarmLogic;
using TinyArmies.Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TinyArmies.UI
{
	public class GUIController : Photon.MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and OnEnable; other components such as GUIHintPanel reach this controller
		/// through it.
		/// </summary>
		public static GUIController Instance;

        public delegate void OnGamePanelOpenCloseHandler(bool isAnyGamePanelOpen);
		/// <summary>
		/// Raised with false by ActionRespawn, and with the hint panel's state by ShowHint and
		/// CloseHint.
		/// </summary>
		public static event OnGamePanelOpenCloseHandler OnGamePanelOpenClose;
		public delegate void OnHeroLevelUpUiShownHandler();
		public static event OnHeroLevelUpUiShownHandler OnHeroLevelUpScreenShown;
		public delegate void OnNationLevelUpUiShownHandler();
		public static event OnNationLevelUpUiShownHandler OnNationLevelUpScreenShown;
		public delegate void OnShowInGameUIHandler(bool afterRespawn);
		/// <summary>
		/// Raised with true by HandleOnMatchCountdownEnded in both of its branches, unless it
		/// returned early for tutorial steps 0 to 2.
		/// </summary>
		public static event OnShowInGameUIHandler OnShowInGameUI;
		[SerializeField]
		private GameObject PanelLeaveGame;
		[SerializeField]
		private GameObject panelKilled;
		[SerializeField]
		private GameObject panelKilledBy;
		public GameObject PanelMission;
		public GameObject PanelLeaderboard;
		[SerializeField]
		private GameObject panelHint;
		[SerializeField]
		private GameObject panelDeathVignette;
		[SerializeField]
		private GameObject panelMissionOverview;
		[SerializeField]
		private GameObject panelEmojiReaction;
		public LiveMissionType CurrentLiveMissionType;
		/// <summary>
		/// Root of the loaded game UI, or null when none is loaded; while loaded it sits under this
		/// object's parent, outside GameUI_Scene.
		/// </summary>
		private GameObject panelGameUI;
		/// <summary>
		/// One shared yield instruction, reused by every polling step in LoadSceneAndInitScreen.
		/// </summary>
		private WaitForSeconds waitForSeconds = new WaitForSeconds(1f / 1000f);
		/// <summary>
		/// Set when this player scores a kill; the next critical-hit event clears it instead of
		/// showing the critical-hit text.
		/// </summary>
		private bool playerKilled;

		public void OnSwitchToHostClick()
		{
			NetworkStats.Instance.SwitchToHost();
		}

		/// <summary>
		/// With leaveGame the game UI is destroyed together with its scene, otherwise it is only
		/// hidden and can be shown again without reloading. StopAllCoroutines also aborts a running
		/// LoadSceneAndInitScreen or LeaveBattleAndRoom, but pending Invokes stay scheduled.
		/// </summary>
		public void DisablePanels(bool leaveGame)
		{
			StopAllCoroutines();
			if (leaveGame)
			{
				RemoveScreenAndDestroyScene(ref panelGameUI, "GameUI_Scene");
			}
			else if (panelGameUI != null)
			{
				panelGameUI.SetActive(false);
			}
			PanelLeaderboard.SetActive(false);
			UIFeedbackController.Instance.CloseExitLiveGameFeedbackScreen();
			PanelLeaveGame.SetActive(false);
			panelKilled.SetActive(false);
			panelKilledBy.SetActive(false);
			PanelMission.SetActive(false);
			panelDeathVignette.SetActive(false);
			panelMissionOverview.SetActive(false);
			panelEmojiReaction.SetActive(false);
		}

		private void Awake()
		{
			Instance = this;
		}

		private void DisablePanelsAfterLeaveGame()
		{
			DisablePanels(true);
		}

		/// <summary>
		/// During the tutorial this returns true whatever screen is open.
		/// </summary>
		private bool IsBattleScreen()
		{
			if (TutorialController.Instance.IsInTutorial)
			{
				return true;
			}
			return MainUIController.Instance.CurrentGameScreen == GameScreen.Battle;
		}

		/// <summary>
		/// Reached 3 s after a round ends through HandleOnRoundFinished, then waits another 2 s
		/// before acting. Tutorial steps below 6 and training leave battle, and tutorial step 7
		/// outside training opens the map result. Everything else opens the treasure chamber, so a
		/// tutorial at step 7 in training mode still leaves battle, because the training check
		/// comes first.
		/// </summary>
		public void SetUiToHandleOnRoundFinished()
		{
			// A respawn still pending at round end would otherwise reopen the battle UI; the
			// string must match the method name exactly.
			CancelInvoke("StartRespawn");
			if (!IsBattleScreen())
			{
				return;
			}
			RemoveScreenAndDestroyScene(ref panelGameUI, "GameUI_Scene");
			if (TutorialController.Instance.IsInTutorial && TutorialController.Instance.CurrentTutorialStep < 6)
			{
				Invoke("LeaveBattle", 2f);
			}
			else
			{
				// Training goes back to the main screen only, not to the treasure chamber as well.
				if (GameState.Instance.CurrentPlayMode == GameState.PlayMode.Training)
				{
					Invoke("LeaveBattle", 2f);
				}
				else if (TutorialController.Instance.IsInTutorial && TutorialController.Instance.CurrentTutorialStep == 7)
				{
					Invoke("PostHexMapTutorialBattle", 2f);
				}
				else
				{
					Invoke("ShowTreasureChamber", 2f);
				}
			}
		}

		private void PostHexMapTutorialBattle()
		{
			MainUIController.Instance.OpenScreen(GameScreen.MapResult);
		}

		public void ShowLeaveGame()
		{
			if (IsBattleScreen())
			{
				DisablePanels(false);
				MainUIController.Instance.HidePotionWheel();
				UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.ExitLiveGame);
			}
		}

		/// <summary>
		/// Shown to the killer; it is skipped while this player's own killed-by panel is up or
		/// before tutorial step 6.
		/// </summary>
		public void ShowKilledPlayer(string killedByName)
		{
			if (!IsKillScreenActive() && TutorialController.Instance.CurrentTutorialStep >= 6)
			{
				panelKilled.SetActive(true);
				panelKilled.GetComponent<SetKilledByName>().InitKilledPlayer(killedByName);
				playerKilled = true;
				HideEmojiReaction();
			}
		}

		public void ShowEmojiReaction()
		{
			if (!IsKillScreenActive() && !TutorialController.Instance.IsInTutorial)
			{
				panelEmojiReaction.SetActive(true);
				panelEmojiReaction.GetComponent<UIShowEmojiReactionButtons>().Init(true);
			}
		}

		public void HideEmojiReaction()
		{
			if (panelEmojiReaction.activeInHierarchy)
			{
				panelEmojiReaction.GetComponent<UIShowEmojiReactionButtons>().Hide();
			}
		}

		/// <summary>
		/// Only shows and fills the killed-by panel; respawn runs later through StartRespawn, for
		/// example when the kill screen is skipped.
		/// </summary>
		public void ShowKilledByAndRespawnDelayed(PhotonPlayer enemy, SwarmGroupController enemySwarmGroupController)
		{
			panelKilledBy.SetActive(true);
			panelKilledBy.GetComponent<UIKilledBy>().Init(enemy, enemySwarmGroupController);
		}

		/// <summary>
		/// Cancelling first keeps a pending StartRespawn from running a second time after this
		/// direct call.
		/// </summary>
		private void HandleOnSkippedKillScreen()
		{
			CancelInvoke("StartRespawn");
			StartRespawn();
		}

		/// <summary>
		/// GameCanceled is cleared before ActionRespawn so the new life starts uncancelled.
		/// </summary>
		public void StartRespawn()
		{
			if (IsBattleScreen())
			{
				panelKilledBy.SetActive(false);
				GameController.Instance.GameCanceled = false;
				ActionRespawn();
			}
		}

		public void ShowStartMatchUI()
		{
			LogoAnimationCanvas.Instance.StartCountdownAnimationAfterRespawn();
		}

		/// <summary>
		/// A first start (afterRespawn false) destroys any old game UI so a fresh one is loaded,
		/// while after a respawn the existing one is hidden and then shown again.
		/// </summary>
		public void StartGameUI(bool afterRespawn = false)
		{
			if (!IsBattleScreen())
			{
				return;
			}
			DisablePanels(!afterRespawn);
			ShowGameUI(true, afterRespawn);
		}

		public void StartTutorialUI()
		{
			DisablePanels(false);
			ShowGameUI(true);
		}

		/// <summary>
		/// A loaded UI is reactivated at once; otherwise the load coroutine starts and the UI
		/// appears no sooner than 2 s later. Passing false unloads GameUI_Scene.
		/// </summary>
		public void ShowGameUI(bool showGameUI, bool afterRespawn = false)
		{
			if (showGameUI)
			{
				if (panelGameUI != null)
				{
					panelGameUI.SetActive(true);
					panelGameUI.GetComponent<GuiGame>().InitButtons(afterRespawn);
					PanelLeaderboard.SetActive(TutorialController.Instance.CurrentTutorialStep >= 6);
				}
				else
				{
					StartCoroutine(LoadSceneAndInitScreen("GameUI_Scene", afterRespawn));
				}
			}
			else
			{
				RemoveScreenAndDestroyScene(ref panelGameUI, "GameUI_Scene");
			}
		}

		/// <summary>
		/// GUIHintPanel calls this with the default false once its hint closes.
		/// </summary>
		public void CloseHint(bool afterPause = false)
		{
			panelHint.SetActive(false);
			if (GUIController.OnGamePanelOpenClose != null)
			{
				GUIController.OnGamePanelOpenClose(afterPause);
			}
		}

		public void ShowHint()
		{
			panelHint.SetActive(true);
			if (GUIController.OnGamePanelOpenClose != null)
			{
				// Without a hint the panel has closed itself already as it was enabled.
				GUIController.OnGamePanelOpenClose(panelHint.activeSelf);
			}
		}

		public void ShowLostConnectionUI()
		{
			DebugController.Log("#### ShowLostConnectionUI");
			if (IsBattleScreen())
			{
				MainUIController.Instance.HidePotionWheel();
				DisablePanels(false);
				UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.ConnectionLost);
			}
		}

		public void ShowMission(bool showMission)
		{
			if (GameState.Instance.CurrentPlayMode != GameState.PlayMode.Training)
			{
				if (TutorialController.Instance.CurrentTutorialStep < 6)
				{
					return;
				}
			}
			else
			{
				PanelMission.SetActive(false);
			}
		}

		public void ShowLeaderboard(bool showLeaderboard)
		{
			PanelLeaderboard.SetActive(showLeaderboard);
		}

		public void ShowPlayerFeedbackText(string feedbackText)
		{
			// Returns silently while no game UI is loaded, which also covers ShowCriticalHitText.
			if (panelGameUI != null)
			{
				panelGameUI.GetComponent<GuiGame>().ShowPlayerFeedbackText(feedbackText);
			}
		}

		public void ShowCriticalHitText()
		{
			ShowPlayerFeedbackText(ScriptLocalization.Get("FeedbackFight.CriticalDamage"));
		}

		public void ActionLeaveBattle()
		{
			LeaveBattle(true);
		}

		/// <summary>
		/// Parameterless overload, so Invoke can reach it by name; it does not load the Empty
		/// scene.
		/// </summary>
		private void LeaveBattle()
		{
			LeaveBattle(false);
		}

		/// <summary>
		/// Panels are disabled before the coroutine starts, because the StopAllCoroutines inside
		/// DisablePanels would otherwise stop it at once.
		/// </summary>
		private void LeaveBattle(bool loadEmptyScene)
		{
			Singleton<GooglePlayEvents>.Instance.SumbitEvent("YOUR_GOOGLE_PLAY_EVENT_ID");
			DisablePanelsAfterLeaveGame();
			if (SaveController.Instance != null)
			{
				SaveController.Instance.Save();
			}
			StartCoroutine(LeaveBattleAndRoom(loadEmptyScene));
		}

		/// <summary>
		/// The leave flag is set before LeaveRoom, so it is already true while that call runs. The
		/// main screen and timer stop wait one frame, and the Empty scene loads one frame after
		/// that.
		/// </summary>
		private IEnumerator LeaveBattleAndRoom(bool loadEmptyScene)
		{
			if (LeaderboardController.Instance != null && PhotonNetwork.player != null)
			{
				LeaderboardController.Instance.AddScoreToPlayer(PhotonNetwork.player.ID, PhotonNetwork.player.UserId, 0, 0, 0, 2, LeaderboardController.PointIncreaseSource.Mercenary);
			}
			NetworkController.Instance.IsActiveLeaveRoom = true;
			NetworkController.Instance.LeaveRoom();
			yield return new WaitForEndOfFrame();
			MainUIController.Instance.OpenScreen(GameScreen.MainScreen);
			TimeController.Instance.StopBattleTimer();
			if (loadEmptyScene)
			{
				yield return new WaitForEndOfFrame();
				SceneManager.LoadScene("Empty");
            }
		}

		/// <summary>
		/// The leaderboard is cleared and seeded again with this player's swarm group id, and the
		/// game UI is only hidden, so the next room reuses it.
		/// </summary>
		public void ActionContinueBattle()
		{
			MissionController.Instance.CheckCurrentMission();
			DisablePanels(false);
			LeaderboardController.Instance.ClearCurrentLeaderboard();
			LeaderboardController.Instance.AddScoreToPlayer(SwarmGroupController.Instance.GetGroupID(), PhotonNetwork.player.UserId, 0, 0, 0, 1, LeaderboardController.PointIncreaseSource.Mercenary);
			MainUIController.Instance.OpenScreen(GameScreen.Waiting);
			NetworkController.Instance.LeaveAndJoinNewRoom(string.Empty);
			if (SaveController.Instance != null)
			{
				SaveController.Instance.Save();
			}
		}

		/// <summary>
		/// IsConnectionLost switches to the lost-connection screen itself when it returns true.
		/// This path expects the game UI to be loaded, since panelGameUI is used directly.
		/// </summary>
		public void ActionContinueGame()
		{
			if (!IsConnectionLost())
			{
				DisablePanels(false);
				panelGameUI.SetActive(true);
				if (TutorialController.Instance.CurrentTutorialStep >= 6)
				{
					PanelLeaderboard.SetActive(true);
				}
				GuiGame.Instance.InGameButtonsAvailable = true;
			}
		}

		/// <summary>
		/// Starts the countdown animation; the game UI comes back later through
		/// HandleOnMatchCountdownEnded when that countdown ends with afterRespawn true.
		/// </summary>
		public void ActionRespawn()
		{
			if (!IsConnectionLost())
			{
				PanelLeaderboard.SetActive(true);
				panelMissionOverview.SetActive(false);
				InputController.Instance.ActionFreezeCoolDownIsActive = false;
				ShowStartMatchUI();
				if (GUIController.OnGamePanelOpenClose != null)
				{
					GUIController.OnGamePanelOpenClose(false);
				}
			}
		}

		public void ActionForwardToMapResult()
		{
			DisablePanels(true);
			MainUIController.Instance.OpenScreen(GameScreen.MapResult);
		}

		public void ActionForwardToMainScreen()
		{
			MainUIController.Instance.OpenScreen(GameScreen.MainScreen);
		}

		public void ActionForwardToHeroScreen()
		{
			CutsceneController.Instance.ShowCutscene(GameScreen.Hero);
			// The hero screen opens after 2 seconds unless the cutscene is aborted first, in which
			// case HandleOnCutsceneAborted opens it at once.
			Invoke("OpenHeroScreenDelayed", 2f);
		}

		public void OnRestartClick()
		{
			GameController.Instance.RestartGame();
		}

		/// <summary>
		/// The mission type is stored either way, but the in-game buttons are switched off only
		/// when no killed-by panel is showing and a GuiGame is loaded.
		/// </summary>
		public void UpdateGameUIAfterWhenLiveMissionStateChanged(LiveMissionType liveMissionType)
		{
			CurrentLiveMissionType = liveMissionType;
			if (!IsKillScreenActive() && panelGameUI != null && panelGameUI.GetComponent<GuiGame>() != null)
			{
				panelGameUI.GetComponent<GuiGame>().SetButtonActivity(false);
			}
		}

		public bool IsKillScreenActive()
		{
			return panelKilledBy.activeInHierarchy;
		}

		private void OpenForgeScreenDelayed()
		{
			MainUIController.Instance.OpenScreen(GameScreen.Forge, true);
		}

		private void OpenHeroScreenDelayed()
		{
			MainUIController.Instance.OpenScreen(GameScreen.Hero, true);
		}

		/// <summary>
		/// Opens the screen at once and cancels the delayed call, so it is not opened a second
		/// time.
		/// </summary>
		private void HandleOnCutsceneAborted(GameScreen screen)
		{
			switch (screen)
			{
			case GameScreen.Hero:
				CancelInvoke("OpenHeroScreenDelayed");
				OpenHeroScreenDelayed();
				break;
			case GameScreen.Forge:
				CancelInvoke("OpenForgeScreenDelayed");
				OpenForgeScreenDelayed();
				break;
			}
		}

		/// <summary>
		/// Each subscription here has a matching removal in OnDisable, so a new handler needs to be
		/// added to both.
		/// </summary>
		private void OnEnable()
		{
			Instance = this;
			SwarmGroupController.OnFocusOnDeathPosition += HandleOnFocusOnDeathPosition;
			SwarmGroupController.OnPlayerKilled += HandleOnPlayerKilled;
			SwarmsController.OnPlayerSwarmHitCritical += HandleOnPlayerSwarmHitCritical;
			LeaderboardController.OnRoundFinished += HandleOnRoundFinished;
			LogoAnimationCanvas.OnMatchCountdownTimerInitialized += HandleOnMatchCountdownTimerInitialized;
			LogoAnimationCanvas.OnMatchCountdownEnded += HandleOnMatchCountdownEnded;
			NetworkController.OnPrepareToConnectToRoom += HandleOnPrepareToConnectToRoom;
			GameController.OnCancelGame += HandleOnCancelGame;
			SetKilledByName.OnSkippedKillScreen += HandleOnSkippedKillScreen;
			CutsceneController.OnCutsceneAborted += HandleOnCutsceneAborted;
			LiveMissionController.OnLiveMissionStarted += HandleOnLiveMissionStarted;
			LiveMissionController.OnLiveMissionFinished += HandleOnLiveMissionFinished;
		}

		private void OnDisable()
		{
			SwarmGroupController.OnFocusOnDeathPosition -= HandleOnFocusOnDeathPosition;
			SwarmGroupController.OnPlayerKilled -= HandleOnPlayerKilled;
			SwarmsController.OnPlayerSwarmHitCritical -= HandleOnPlayerSwarmHitCritical;
			LeaderboardController.OnRoundFinished -= HandleOnRoundFinished;
			LogoAnimationCanvas.OnMatchCountdownTimerInitialized -= HandleOnMatchCountdownTimerInitialized;
			LogoAnimationCanvas.OnMatchCountdownEnded -= HandleOnMatchCountdownEnded;
			NetworkController.OnPrepareToConnectToRoom -= HandleOnPrepareToConnectToRoom;
			GameController.OnCancelGame -= HandleOnCancelGame;
			SetKilledByName.OnSkippedKillScreen -= HandleOnSkippedKillScreen;
			CutsceneController.OnCutsceneAborted -= HandleOnCutsceneAborted;
			LiveMissionController.OnLiveMissionStarted -= HandleOnLiveMissionStarted;
			LiveMissionController.OnLiveMissionFinished -= HandleOnLiveMissionFinished;
			// Instance is cleared whenever this component is disabled, not only when it is
			// destroyed, unless a newer instance holds it; enabling it again publishes it again.
			if (Instance == this)
				Instance = null;
		}

		private void HandleOnPrepareToConnectToRoom()
		{
			ShowGameUI(true);
		}

		private void HandleOnFocusOnDeathPosition(bool focusOn)
		{
			if (focusOn)
			{
				ShowDeathVignette();
			}
		}

		/// <summary>
		/// Battle and Endless clear the live mission type for the new match, while Training and
		/// BossFight hide the mission panel.
		/// </summary>
		private void HandleOnMatchCountdownTimerInitialized()
		{
			switch (GameState.Instance.CurrentPlayMode)
			{
			case GameState.PlayMode.Battle:
			case GameState.PlayMode.Endless:
				CurrentLiveMissionType = LiveMissionType.None;
                break;
			case GameState.PlayMode.Training:
			case GameState.PlayMode.BossFight:
				PanelMission.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// On the first countdown this expects panelGameUI to be loaded, except at tutorial steps 0
		/// to 2, which return before touching it.
		/// </summary>
		private void HandleOnMatchCountdownEnded(bool afterRespawn)
		{
			if (afterRespawn)
			{
				StartGameUI(true);
			}
			else
			{
				int currentTutorialStep = TutorialController.Instance.CurrentTutorialStep;
				if (currentTutorialStep == 0 || currentTutorialStep == 1 || currentTutorialStep == 2)
				{
					return;
				}
				panelGameUI.GetComponent<GuiGame>().InitButtons(true);
			}
			if (OnShowInGameUI != null)
			{
				OnShowInGameUI(true);
			}
		}

		/// <summary>
		/// Both ids are compared with this client's Photon player ID: as victim it hides the game
		/// UI and shows the killed-by panel, and as killer it shows the kill panel. Kills between
		/// other players do nothing here.
		/// </summary>
		private void HandleOnPlayerKilled(int victimId, int winnerId, bool isPlayerGroup, SwarmController.HitByType hitByType)
		{
			if (victimId == PhotonNetwork.player.ID && panelGameUI != null)
			{
				panelGameUI.SetActive(false);
			}
			// The killer's player is null for a bot; the killed one's name is its group's for a bot.
			if (victimId == PhotonNetwork.player.ID)
			{
				ShowKilledByAndRespawnDelayed(PhotonPlayer.Find(winnerId), SwarmsController.Instance.GetSwarmGroupByID(winnerId));
			}
			else if (winnerId == PhotonNetwork.player.ID)
			{
				PhotonPlayer killed = PhotonPlayer.Find(victimId);
				ShowKilledPlayer(killed != null ? killed.NickName : SwarmsController.Instance.GetSwarmGroupByID(victimId).name);
			}
		}

		/// <summary>
		/// Both are scheduled 3 s out, and SetUiToHandleOnRoundFinished adds 2 s more, so the next
		/// screen opens about 5 s after the round ends.
		/// </summary>
		private void HandleOnRoundFinished(PhotonPlayer playerWhoWon)
		{
			Invoke("DisablePanelsAfterLeaveGame", 3f);
			Invoke("SetUiToHandleOnRoundFinished", 3f);
		}

		private void HandleOnPlayerSwarmHitCritical(float delay = 1f)
		{
			if (playerKilled)
			{
				playerKilled = false;
			}
			else
			{
				Invoke("ShowCriticalHitText", delay);
			}
		}

		/// <summary>
		/// The tutorial and every non-training mode go to the treasure chamber after 2 s; training
		/// leaves battle without loading the Empty scene.
		/// </summary>
		private void HandleOnCancelGame(bool forceCancel)
		{
			if (TutorialController.Instance.IsInTutorial)
			{
				Invoke("ShowTreasureChamber", 2f);
			}
			else if (GameState.Instance.CurrentPlayMode != GameState.PlayMode.Training)
			{
				Invoke("ShowTreasureChamber", 2f);
			}
			else
			{
				Invoke("LeaveBattle", 2f);
			}
		}

		private void HandleOnLiveMissionStarted(LiveMissionData liveMissionData)
		{
			UpdateGameUIAfterWhenLiveMissionStateChanged(liveMissionData.LiveMissionType);
		}

		private void HandleOnLiveMissionFinished(string winnerName, int winnerId)
		{
			UpdateGameUIAfterWhenLiveMissionStateChanged(LiveMissionType.None);
			Invoke("ShowEmojiReaction", 3f);
		}

		/// <summary>
		/// Not a plain query: when the connection is lost outside the tutorial, it cancels every
		/// pending Invoke on this component, hides the panels, idles the logo animation and shows
		/// the lost-connection screen.
		/// </summary>
		private bool IsConnectionLost()
		{
			if (!TutorialController.Instance.IsInTutorial && NetworkController.Instance.IsConnectionLost)
			{
				CancelInvoke();
				DisablePanels(false);
				LogoAnimationCanvas.Instance.GoToIdle();
				ShowLostConnectionUI();
				return true;
			}
			return false;
		}

		private void ShowDeathVignette()
		{
			panelDeathVignette.SetActive(true);
			PanelLeaderboard.SetActive(false);
		}

		private void ShowTreasureChamber()
		{
			DisablePanels(true);
			MainUIController.Instance.OpenScreen(GameScreen.Upgrades, GameScreen.TreasureChamber, true);
		}

		private void ResetLeaderboard()
		{
		}

		/// <summary>
		/// Waits 2 s, then polls until SwarmsController exists, then loads the scene additively
		/// with activation held back. It then adopts the screen: tutorial steps 0 and 2 show it and
		/// init its buttons with true, and steps 6 and up init with afterRespawn and show the
		/// leaderboard. Other steps keep it active with no button init.
		/// </summary>
		private IEnumerator LoadSceneAndInitScreen(string sceneName, bool afterRespawn)
		{
			yield return new WaitForSeconds(2f);
			while (SwarmsController.Instance == null)
			{
				yield return waitForSeconds;
			}
			AsyncOperation op = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			op.allowSceneActivation = false;
			while (!op.isDone)
			{
				// While activation is held back, Unity stops progress at 0.9 and isDone stays
				// false, so this break is what ends the loop.
				if (op.progress >= 0.9f)
				{
					break;
				}
				yield return waitForSeconds;
			}
			yield return waitForSeconds;
			op.allowSceneActivation = true;
			yield return op;
			AddCurrentScreenToGameUI(ref panelGameUI, "GameScreen");
			int currentTutorialStep = TutorialController.Instance.CurrentTutorialStep;
			if (currentTutorialStep == 0 || currentTutorialStep == 2)
			{
				panelGameUI.SetActive(true);
				panelGameUI.GetComponent<GuiGame>().InitButtons(true);
			}
			if (currentTutorialStep >= 6)
			{
				GuiGame.Instance.InitButtons(afterRespawn);
				PanelLeaderboard.SetActive(true);
				if (!afterRespawn)
				{
					ResetLeaderboard();
				}
			}
		}

		/// <summary>
		/// The tagged scene root hands over its child, which becomes the first sibling under this
		/// object's parent. Its scale, sizeDelta and anchored position are reset so the source
		/// scene's layout does not carry over.
		/// </summary>
		private void AddCurrentScreenToGameUI(ref GameObject currentScreen, string screenTag)
		{
			GameObject sceneRoot = GameObject.FindGameObjectWithTag(screenTag);
			currentScreen = sceneRoot.GetComponent<SceneChildActivator>().GetChildObject();
			currentScreen.SetActive(true);
			currentScreen.transform.SetParent(base.transform.parent);
			currentScreen.transform.SetAsFirstSibling();
			currentScreen.transform.localScale = Vector3.one;
			currentScreen.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
			currentScreen.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}

		/// <summary>
		/// Does nothing when the reference is already null. If the scene is gone the object is
		/// destroyed; otherwise it is unparented, because MoveGameObjectToScene takes only root
		/// objects, moved back and unloaded with the scene. The reference is cleared in both
		/// branches.
		/// </summary>
		private void RemoveScreenAndDestroyScene(ref GameObject screenToRemove, string sceneName)
		{
			if (screenToRemove != null)
			{
				if (!SceneManager.GetSceneByName(sceneName).IsValid())
				{
					UnityEngine.Object.Destroy(screenToRemove);
					screenToRemove = null;
				}
				else
				{
					screenToRemove.transform.SetParent(null);
					SceneManager.MoveGameObjectToScene(screenToRemove, SceneManager.GetSceneByName(sceneName));
					screenToRemove = null;
					SceneManager.UnloadSceneAsync(sceneName);
				}
			}
		}
	}
}
