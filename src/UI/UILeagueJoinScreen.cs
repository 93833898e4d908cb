/*
 * Team selection screen for the joining phase. Init builds one entry per team from the cached team
 * list, shows the waiting spinner and asks the server for fresh team data. When the teams-updated
 * event fires, existing entries are refreshed by team id and the spinner is hidden. A tick handler
 * keeps the remaining joining time current, and both event subscriptions made in Init are removed
 * in OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeagueJoinScreen : MonoBehaviour
	{
		[SerializeField]
		private Text timeLeftText;

		[SerializeField]
		private Transform TeamContent;

		[SerializeField]
		private GameObject TeamEntryPrefab;

		[SerializeField]
		private UIWelcomeModule WelcomeModule;

		/// <summary>
		/// Entries created by InitScreen, searched by team id when updated data arrives.
		/// </summary>
		private List<UILeagueTeamEntry> teamEntries = new List<UILeagueTeamEntry>();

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
			// Subscribing before the request is sent means a reply that raises the event straight
			// away is still handled.
			TimeController.OnTickAction += HandleOnTickAction;
			LeagueController.OnLeagueTeamsUpdated += HandleOnLeagueTeamsUpdated;
			InitScreen();
			MainUIController.Instance.SetWaitingSpinner(true);
			ServerCommunicationController.Instance.GetLeagueTeams();
			string text = ScriptLocalization.Get("League.EndsIn");
			// Filled here as well, because the tick handler only runs on the next tick.
			text = text.Replace("[time]", Helpers.GetTimeStringFromTimeSpan(LeagueController.GetTimeLeftInLeaguePhase(Phase.Joining)));
			timeLeftText.text = text;
			if (!LeagueController.GetWelcomeModuleSeenState(Phase.Joining))
			{
				if (WelcomeModule != null)
				{
					WelcomeModule.gameObject.SetActive(true);
				}
				LeagueController.SetWelcomeModulSeenState(Phase.Joining, true);
			}
			// A join that was already begun but can no longer go ahead opens the application
			// verification feedback.
			if (LeagueController.LeagueJoinProcessStarted && !LeagueController.CanPlayerJoinTeam())
			{
				UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueApplicationVerification, null);
			}
		}

		private void OnDisable()
		{
			TimeController.OnTickAction -= HandleOnTickAction;
			LeagueController.OnLeagueTeamsUpdated -= HandleOnLeagueTeamsUpdated;
		}

		private void HandleOnTickAction()
		{
			TimeSpan timeLeftInLeaguePhase = LeagueController.GetTimeLeftInLeaguePhase(Phase.Joining);
			string text = ScriptLocalization.Get("League.EndsIn");
			text = text.Replace("[time]", Helpers.GetTimeStringFromTimeSpan(timeLeftInLeaguePhase));
			timeLeftText.text = text;
		}

		private void HandleOnLeagueTeamsUpdated()
		{
			foreach (LeagueTeam leagueTeam in Balancing.Instance.LeagueTeams)
			{
				foreach (UILeagueTeamEntry teamEntry in teamEntries)
				{
					// Only the first entry with a matching id is refreshed; an updated team
					// without an entry gets no new one.
					if (teamEntry.GetTeamEntryId() == leagueTeam.TeamId)
					{
						teamEntry.InitTeamEntry(leagueTeam);
						break;
					}
				}
			}
			MainUIController.Instance.SetWaitingSpinner(false);
		}

		private void InitScreen()
		{
			Helpers.ClearSlot(TeamContent.gameObject);
			teamEntries.Clear();
			List<LeagueTeam> leagueTeams = Balancing.Instance.LeagueTeams;
			foreach (LeagueTeam team in leagueTeams)
			{
				CreateTeam(team);
			}
		}

		private void CreateTeam(LeagueTeam team)
		{
			GameObject entryObject = Instantiate(TeamEntryPrefab);
			entryObject.transform.SetParent(TeamContent);
			// SetParent keeps the world transform, so the local scale is reset to fit the parent.
			entryObject.transform.localScale = Vector3.one;
			UILeagueTeamEntry teamEntry = entryObject.GetComponent<UILeagueTeamEntry>();
			teamEntry.InitTeamEntry(team);
			teamEntries.Add(teamEntry);
		}
	}
}
