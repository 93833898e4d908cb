/*
 * Each time it is shown, the label shows the localized top-players text with the joined team's
 * name in place of [Team].
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeaguePlayerTeamName : MonoBehaviour
	{
		[SerializeField]
		private Text playerTeamNameText;

		private void OnEnable()
		{
			string text = ScriptLocalization.Get("League.Progression.TopPlayers");
			int leagueTeamId = LeagueController.GetLeagueTeamId();
			LeagueTeam leagueTeamById = Balancing.Instance.GetLeagueTeamById(leagueTeamId);
			string teamName = string.Empty;
			if (leagueTeamById != null)
			{
				teamName = leagueTeamById.TeamName;
			}
			// A missing team gives an empty name, and an empty localized text falls back to the
			// team name alone.
			if (string.IsNullOrEmpty(text))
			{
				text = teamName;
			}
			else
			{
				text = text.Replace("[Team]", teamName);
			}
			playerTeamNameText.text = text;
		}
	}
}
