/*
 * Each time the grid is shown, every entry is set up again from the saved state and the reward of
 * the slot with the same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TinyArmies.SwarmLogic;

namespace TinyArmies.UI
{
	public class UILeagueInviteGrid : MonoBehaviour
	{
		[SerializeField]
		private List<UILeagueInviteEntry> inviteEntries;

		private void OnEnable()
		{
			UpdateLeagueInviteGrid();
		}

		private void UpdateLeagueInviteGrid()
		{
			for (int i = 0; i < inviteEntries.Count; i++)
			{
				inviteEntries[i].Init(LeagueController.GetInviteSlotState(i), i, Balancing.Instance.LeagueInviteRewards[i]);
			}
		}
	}
}
