using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The match's leaderboard: each player's (or bot's) points by id, PointsPerKill for each kill. The
	/// first to reach Balancing.PointsNeededToWinRound wins the round (not in endless play). What the
	/// local player scores and collects counts for the session in GameController.
	/// </summary>
	public class LeaderboardController : MonoBehaviour
	{
		public enum PointIncreaseSource { Mercenary, Kill }

		public static LeaderboardController Instance;

		/// <summary>The winner; null for a bot.</summary>
		public delegate void OnRoundFinishedHandler(PhotonPlayer playerWhoWon);
		public static event OnRoundFinishedHandler OnRoundFinished;

		private readonly Dictionary<int, int> points = new Dictionary<int, int>();
		private bool roundFinished;

		public void AddScoreToPlayer(int playerId, string userId, int kills, int gold, int bonusGold, int score, PointIncreaseSource source)
		{
			int total;
			points.TryGetValue(playerId, out total);
			points[playerId] = total += score;
			if (LeaderboardUI.Instance != null) LeaderboardUI.Instance.SetPlayerPoints(userId, total);
			if (playerId == PhotonNetwork.player.ID && GameController.Instance != null)
			{
				GameController.Instance.GamePoints += score;
				GameController.Instance.GoldCollectedInSession += gold;
				GameController.Instance.BonusGoldCollectedInSession += bonusGold;
			}
			if (!roundFinished && !Balancing.Instance.IsEndless && total >= Balancing.Instance.PointsNeededToWinRound)
			{
				roundFinished = true;
				if (OnRoundFinished != null)
				{
					OnRoundFinished(PhotonPlayer.Find(playerId));
				}
			}
		}

		/// <summary>A new round: nobody has points.</summary>
		public void ClearCurrentLeaderboard()
		{
			points.Clear();
			roundFinished = false;
		}

		private void Awake()
		{
			Instance = this;
		}

		private void OnEnable()
		{
			SwarmGroupController.OnPlayerKilled += HandleOnPlayerKilled;
		}

		private void OnDisable()
		{
			SwarmGroupController.OnPlayerKilled -= HandleOnPlayerKilled;
		}

		/// <summary>A kill gives the winner (a player, or a bot known by its group's name) PointsPerKill and counts it.</summary>
		private void HandleOnPlayerKilled(int victimId, int killerId, bool victimWasPlayer, SwarmController.HitByType hitByType)
		{
			PhotonPlayer killer = PhotonPlayer.Find(killerId);
			string userId = killer != null ? killer.UserId : SwarmsController.Instance.GetSwarmGroupByID(killerId).name;
			AddScoreToPlayer(killerId, userId, 1, 0, 0, Balancing.Instance.PointsPerKill, PointIncreaseSource.Kill);
		}
	}
}
