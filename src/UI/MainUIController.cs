using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// Switches the main menu's screens: it holds one object per GameScreen (in the enum's order, empty
	/// where a screen has none) and shows only the open one; the screen fills itself on OnRefreshScreen.
	/// </summary>
	public class MainUIController : MonoBehaviour
	{
		public static MainUIController Instance;

		public delegate void OnGameScreenChangedHandler(GameScreen gameScreen);
		public static event OnGameScreenChangedHandler OnGameScreenChanged;

		public delegate void OnRefreshScreenHandler(GameScreen gameScreen, object parameter, object parameter2);
		public static event OnRefreshScreenHandler OnRefreshScreen;

		[SerializeField]
		private GameObject[] screens = new GameObject[0];
		[SerializeField]
		private UIStatisticsScreen statisticsScreen;

		[SerializeField]
		private UILeagueJoinScreen leagueJoinScreen;
		[SerializeField]
		private UILeagueInviteScreen leagueInviteScreen;
		[SerializeField]
		private UILeagueProgressionScreen leagueProgressionScreen;
		[SerializeField]
		private GameObject waitingSpinner;

		public GameScreen CurrentGameScreen { get; private set; }

		public void OpenScreen(GameScreen gameScreen, object parameter = null, object parameter2 = null)
		{
			CurrentGameScreen = gameScreen;
			for (int i = 0; i < screens.Length; i++)
			{
				if (screens[i] != null && i != (int)gameScreen)
					screens[i].SetActive(false);
			}
			if ((int)gameScreen < screens.Length && screens[(int)gameScreen] != null)
				screens[(int)gameScreen].SetActive(true);

			if (gameScreen == GameScreen.Stats && statisticsScreen != null)
				statisticsScreen.InitScreen(parameter);
			if (OnGameScreenChanged != null)
				OnGameScreenChanged(gameScreen);
			if (OnRefreshScreen != null)
				OnRefreshScreen(gameScreen, parameter, parameter2);
		}

		/// <summary>The league's screen of the current phase (join, invite, progression) inside the LeagueJoin
		/// screen, the introduction first until the player was introduced; after the end the results, through
		/// their welcome module until the player was notified. Nothing opens while no league is active.</summary>
		public void OpenLeague()
		{
			Phase phase = LeagueController.GetCurrentLeagueState();
			if (!LeagueController.IsPlayerIntroducedToLeague)
				UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueIntroductionWM);
			else if (phase == Phase.Ended && !LeagueController.IsPlayerNotifiedAboutLeagueResult)
				UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueResultsKnownWM);
			else if (phase == Phase.Ended)
				OpenWebviewer(Balancing.Instance.LeagueResultUrl);
			else if (phase != Phase.NotActive)
			{
				OpenScreen(GameScreen.LeagueJoin);
				leagueJoinScreen.gameObject.SetActive(false);
				leagueInviteScreen.gameObject.SetActive(false);
				leagueProgressionScreen.gameObject.SetActive(false);
				if (phase == Phase.Joining) { leagueJoinScreen.gameObject.SetActive(true); leagueJoinScreen.Init(); }
				if (phase == Phase.Prewarm) { leagueInviteScreen.gameObject.SetActive(true); leagueInviteScreen.Init(); }
				if (phase == Phase.Playing) { leagueProgressionScreen.gameObject.SetActive(true); leagueProgressionScreen.Init(); }
			}
		}

		/// <summary>The page in the device's browser, which stands in for the in-game web viewer.</summary>
		public void OpenWebviewer(string url)
		{
			Application.OpenURL(url);
		}

		/// <summary>Shows the spinner while the game waits for the backend.</summary>
		public void SetWaitingSpinner(bool active)
		{
			waitingSpinner.SetActive(active);
		}

		/// <summary>Shows the waiting screen while NetworkController joins a battle (the battle screen follows as the match starts).</summary>
		public void CheckAndStartBattle()
		{
			OpenScreen(GameScreen.Waiting);
			NetworkController.Instance.JoinBattle();
		}

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>The menu opens on the main screen.</summary>
		private void Start()
		{
			OpenScreen(GameScreen.MainScreen);
		}

		private void OnEnable()
		{
			NetworkController.OnMatchStated += HandleOnMatchStated;
		}

		private void OnDisable()
		{
			NetworkController.OnMatchStated -= HandleOnMatchStated;
		}

		/// <summary>A match has started: its battle screen opens.</summary>
		private void HandleOnMatchStated()
		{
			OpenScreen(GameScreen.Battle);
		}

		public delegate void OnPotionWheelVisibilityChangedHandler(bool visible);
		public static event OnPotionWheelVisibilityChangedHandler OnPotionWheelVisibilityChanged;

		/// <summary>Set as the player leaves a match with the button (for the skill card menu's repair check).</summary>
		public bool CheckRepairAtSkillCardMenu { get; set; }

		public bool IsPotionWheelOpen { get; private set; }

		/// <summary>The battle screen's potion button opens the wheel.</summary>
		public void ShowPotionWheel()
		{
			IsPotionWheelOpen = true;
			if (OnPotionWheelVisibilityChanged != null)
				OnPotionWheelVisibilityChanged(true);
		}

		public void HidePotionWheel()
		{
			IsPotionWheelOpen = false;
			if (OnPotionWheelVisibilityChanged != null)
				OnPotionWheelVisibilityChanged(false);
		}
	}
}
