using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The match's leaderboard panel: the points of each player in the match, by user id.
	/// </summary>
	public class LeaderboardUI : MonoBehaviour
	{
		public static LeaderboardUI Instance;

		private readonly Dictionary<string, int> points = new Dictionary<string, int>();

		/// <summary>Shows a player's points (the leaderboard's scores are handed on here).</summary>
		public void SetPlayerPoints(string userId, int playerPoints)
		{
			points[userId] = playerPoints;
		}

		/// <summary>1 for the most points, players with equal points share a rank; 0 when the player is not on the board.</summary>
		public int GetPlayerRank(string userId)
		{
			int own;
			if (userId == null || !points.TryGetValue(userId, out own)) return 0;
			return 1 + points.Values.Count(p => p > own);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
