/*
 * One row of the league player list, filled from a player's name, rank, score, level and avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace TinyArmies.UI
{
	public class UILeaguePlayerEntry : MonoBehaviour
	{
		[SerializeField]
		private Text playerNameText;

		[SerializeField]
		private Text playerRankText;

		[SerializeField]
		private Text playerScoreText;

		[SerializeField]
		private UIPrestigeLevel uiPrestigeLevel;

		private LeaguePlayer leaguePlayer;

		public void InitPlayerScore(LeaguePlayer player)
		{
			leaguePlayer = player;
			playerNameText.text = leaguePlayer.PlayerName;
			// Rank 3 shows as "3."; a score of 12345 gets group separators from the game's
			// culture, for example "12,345".
			playerRankText.text = leaguePlayer.Rank + ".";
			playerScoreText.text = leaguePlayer.Score.ToString("n0", GameController.CultureInfo) + " " + ScriptLocalization.Get("Score");
			uiPrestigeLevel.SetPrestigeLevel(leaguePlayer.PrestigeLevel, leaguePlayer.Level, false);
			uiPrestigeLevel.SetOtherPlayerFacebookAvatar(leaguePlayer.FacebookId);
		}
	}
}
