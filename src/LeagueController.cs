using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The player's league state, kept in prefs: the invites rewarded through finished offers.
	/// </summary>
	public static class LeagueController
	{
		public static void IncreaseRewardedLeagueInvites()
		{
			PlayerPrefs.SetInt("RewardedLeagueInvites", GetRewardedLeagueInvites() + 1);
		}

		public static int GetRewardedLeagueInvites()
		{
			return PlayerPrefs.GetInt("RewardedLeagueInvites", 0);
		}
	}
}
