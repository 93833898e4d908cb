/*
 * Team score summary for the main menu. OnEnable subscribes to team updates, clears the list and
 * asks the server for teams, so rows appear only when the update event fires. Each update clears
 * the list again and shows the teams by descending score, with the top score as the reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;

public class UILeagueMainMenuScoreOverview : MonoBehaviour
{
	[SerializeField]
	private GameObject scoreEntryPrefab;

	[SerializeField]
	private Transform scoreEntryOverview;

	private void OnEnable()
	{
		LeagueController.OnLeagueTeamsUpdated += InitTeamScores;
		Helpers.ClearSlot(scoreEntryOverview.gameObject);
		ServerCommunicationController.Instance.GetLeagueTeams();
	}

	private void OnDisable()
	{
		// Removing the handler keeps updates that arrive while the summary is hidden from
		// rebuilding the list.
		LeagueController.OnLeagueTeamsUpdated -= InitTeamScores;
	}

	private void InitTeamScores()
	{
		Helpers.ClearSlot(scoreEntryOverview.gameObject);
		List<LeagueTeam> leagueTeams = Balancing.Instance.LeagueTeams;
		List<LeagueTeam> rankedTeams = leagueTeams.OrderByDescending((LeagueTeam o) => o.TeamScore).ToList();
		int maxScore = leagueTeams.Max((LeagueTeam o) => o.TeamScore);
		int rank = 1;
		foreach (LeagueTeam team in rankedTeams)
		{
			CreateLeagueTeamScoreEntry(team, rank, maxScore);
			rank++;
		}
	}

	private void CreateLeagueTeamScoreEntry(LeagueTeam team, int rank, int maxScore)
	{
		GameObject entryObject = Instantiate(scoreEntryPrefab);
		entryObject.transform.SetParent(scoreEntryOverview);
		entryObject.transform.localScale = Vector3.one;
		entryObject.transform.localPosition = Vector3.zero;
		UILeagueTeamScoreEntry scoreEntry = entryObject.GetComponent<UILeagueTeamScoreEntry>();
		// The last argument is true here and false on the progression screen.
		scoreEntry.InitTeamScoreEntry(team, rank, maxScore, true);
	}
}
