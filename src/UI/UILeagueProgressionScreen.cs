/*
 * League standings screen for the playing phase. Init subscribes to the tick and to top-player
 * updates, shows the waiting spinner and, if a team is joined, asks the server for its top
 * players. Two flags gate the build: CheckWaitingSpinner fills the list only once both are set. It
 * then lists the ranked team scores, followed for a joined player by the own entry and the top
 * players, and hides the spinner. The tick handler updates the remaining time and returns to the
 * main screen once the phase has run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeagueProgressionScreen : MonoBehaviour
	{
		[SerializeField]
		private GameObject TeamEntryPrefab;

		[SerializeField]
		private GameObject OwnPlayerEntryPrefab;

		[SerializeField]
		private GameObject LeaguePlayerEntryPrefab;

		[SerializeField]
		private Transform Content;

		[SerializeField]
		private Text timeLeftText;

		[SerializeField]
		private UIWelcomeModule welcomeModuleProgression;

		[SerializeField]
		private UIWelcomeModule welcomeModuleNoTeam;

		/// <summary>
		/// Set when team data may be shown; Init sets it at once, since the team rows come from the
		/// cached team list.
		/// </summary>
		private bool isSetTeamScore;

		/// <summary>
		/// Set when the top players are ready, or at once when no team is joined.
		/// </summary>
		private bool isSetPlayerScore;

		public void ActionClose()
		{
			MainUIController.Instance.OpenScreen(GameScreen.MainScreen, null);
		}

		public void ActionOpenNews()
		{
			MainUIController.Instance.OpenWebviewer(Balancing.Instance.UrlNewsPage);
		}

		public void ActionOpenHelpDesk()
		{
			MainUIController.Instance.OpenWebviewer(Balancing.Instance.UrlHelpCenter);
		}

		public void Init()
		{
			TimeController.OnTickAction += HandleOnTickAction;
			LeagueController.OnLeagueTopPlayersUpdated += InitLeaguePlayerScore;
			MainUIController.Instance.SetWaitingSpinner(true);
			// -1 means no team joined; then no player request is sent and the player flag is set
			// at once. Else the list waits for the top players of this request.
			isSetPlayerScore = false;
			if (LeagueController.LeagueJoinedTeamId != -1)
			{
				ServerCommunicationController.Instance.GetLeagueTeamTopPlayer();
			}
			else
			{
				isSetPlayerScore = true;
			}
			isSetTeamScore = true;
			string text = ScriptLocalization.Get("League.EndsIn");
			text = text.Replace("[time]", Helpers.GetTimeStringFromTimeSpan(LeagueController.GetTimeLeftInLeaguePhase(Phase.Playing)));
			timeLeftText.text = text;
			// Players without a team get a different welcome module, tracked under its own phase
			// flag.
			if (LeagueController.LeagueJoinedTeamId == -1)
			{
				if (!LeagueController.GetWelcomeModuleSeenState(Phase.RunningWithoutTeam))
				{
					if (welcomeModuleNoTeam != null)
					{
						welcomeModuleNoTeam.gameObject.SetActive(true);
					}
					LeagueController.SetWelcomeModulSeenState(Phase.RunningWithoutTeam, true);
				}
			}
			else if (!LeagueController.GetWelcomeModuleSeenState(Phase.Playing))
			{
				if (welcomeModuleProgression != null)
				{
					welcomeModuleProgression.gameObject.SetActive(true);
				}
				LeagueController.SetWelcomeModulSeenState(Phase.Playing, true);
			}
			// Without a team both flags are already set, so the list is built here; with a team
			// this returns, and the build waits for the top-player event.
			CheckWaitingSpinner();
		}

		private void OnDisable()
		{
			LeagueController.OnLeagueTeamsUpdated -= InitLeagueTeamScore;
			LeagueController.OnLeagueTopPlayersUpdated -= InitLeaguePlayerScore;
			TimeController.OnTickAction -= HandleOnTickAction;
		}

		private void HandleOnTickAction()
		{
			TimeSpan timeLeftInLeaguePhase = LeagueController.GetTimeLeftInLeaguePhase(Phase.Playing);
			string text = ScriptLocalization.Get("League.EndsIn");
			text = text.Replace("[time]", Helpers.GetTimeStringFromTimeSpan(timeLeftInLeaguePhase));
			timeLeftText.text = text;
			// Once the playing time has run out, the tick switches to the main screen.
			if (timeLeftInLeaguePhase.TotalSeconds <= 0.0)
			{
				MainUIController.Instance.OpenScreen(GameScreen.MainScreen, null);
			}
		}

		private void InitLeagueTeamScore()
		{
			isSetTeamScore = true;
			CheckWaitingSpinner();
		}

		private void InitLeaguePlayerScore()
		{
			isSetPlayerScore = true;
			CheckWaitingSpinner();
		}

		private void CheckWaitingSpinner()
		{
			if (isSetPlayerScore && isSetTeamScore)
			{
				// Content goes through ClearSlot before each rebuild, and rows are then added in
				// this order: teams, own player, top players.
				Helpers.ClearSlot(Content.gameObject);
				InitTeamScores();
				if (LeagueController.LeagueJoinedTeamId != -1)
				{
					CreateOwnLeaguePlayerEntry(LeagueController.GetOwnLeaguePlayer());
					InitPlayerScores();
				}
				MainUIController.Instance.SetWaitingSpinner(false);
			}
		}

		private void InitTeamScores()
		{
			List<LeagueTeam> leagueTeams = Balancing.Instance.LeagueTeams;
			// Teams are ranked by score, highest first; OrderByDescending is stable, so tied teams
			// keep their list order and get consecutive ranks. Scores 500, 800 and 300 give rank 1
			// to 800, rank 2 to 500 and rank 3 to 300, each row with maxScore 800. Max throws on
			// an empty list, so at least one team is needed.
			List<LeagueTeam> rankedTeams = leagueTeams.OrderByDescending((LeagueTeam o) => o.TeamScore).ToList();
			int maxScore = leagueTeams.Max((LeagueTeam o) => o.TeamScore);
			int rank = 1;
			foreach (LeagueTeam team in rankedTeams)
			{
				CreateLeagueTeamScoreEntry(team, rank, maxScore);
				rank++;
			}
		}

		private void InitPlayerScores()
		{
			List<LeaguePlayer> topPlayers = LeagueController.GetTopPlayers();
			foreach (LeaguePlayer player in topPlayers)
			{
				CreateLeaguePlayerEntry(player);
			}
			base.gameObject.SetActive(true);
		}

		private void CreateLeagueTeamScoreEntry(LeagueTeam team, int rank, int maxScore)
		{
			GameObject entryObject = Instantiate(TeamEntryPrefab);
			entryObject.transform.SetParent(Content);
			entryObject.transform.localScale = Vector3.one;
			entryObject.transform.localPosition = Vector3.zero;
			UILeagueTeamScoreEntry scoreEntry = entryObject.GetComponent<UILeagueTeamScoreEntry>();
			scoreEntry.InitTeamScoreEntry(team, rank, maxScore, false);
		}

		private void CreateLeaguePlayerEntry(LeaguePlayer player)
		{
			GameObject entryObject = Instantiate(LeaguePlayerEntryPrefab);
			entryObject.transform.SetParent(Content);
			entryObject.transform.localScale = Vector3.one;
			entryObject.transform.localPosition = Vector3.zero;
			UILeaguePlayerEntry playerEntry = entryObject.GetComponent<UILeaguePlayerEntry>();
			playerEntry.InitPlayerScore(player);
			entryObject.SetActive(true);
		}

		/// <summary>
		/// Uses the same component as the other player rows but is built from its own prefab.
		/// </summary>
		private void CreateOwnLeaguePlayerEntry(LeaguePlayer player)
		{
			GameObject entryObject = Instantiate(OwnPlayerEntryPrefab);
			entryObject.transform.SetParent(Content);
			entryObject.transform.localScale = Vector3.one;
			entryObject.transform.localPosition = Vector3.zero;
			UILeaguePlayerEntry playerEntry = entryObject.GetComponent<UILeaguePlayerEntry>();
			playerEntry.InitPlayerScore(player);
			entryObject.SetActive(true);
		}
	}
}
