/*
 * Each time it is shown, rebuilds eight reward rows numbered 1 to 8 from the invite rewards,
 * marking a row done when its slot has been rewarded.
 */
using UnityEngine;
using UnityEngine.UI;
using TinyArmies;
using TinyArmies.SwarmLogic;

public class UILeagueMainMenuRewardOverview : MonoBehaviour
{
	[SerializeField]
	private GameObject rewardEntryPrefab;

	[SerializeField]
	private Transform rewardEntryOverview;

	private void OnEnable()
	{
		Helpers.ClearSlot(rewardEntryOverview.gameObject);
		// The count is fixed, so LeagueInviteRewards needs at least eight items.
		for (int i = 0; i < 8; i++)
		{
			GameObject entryObject = Instantiate(rewardEntryPrefab);
			entryObject.transform.SetParent(rewardEntryOverview);
			entryObject.transform.localScale = Vector3.one;
			entryObject.transform.localPosition = Vector3.zero;
			UILeagueRewardEntry rewardEntry = entryObject.GetComponent<UILeagueRewardEntry>();
			rewardEntry.Init(i + 1, Balancing.Instance.LeagueInviteRewards[i], LeagueController.GetInviteSlotState(i) == LeagueController.InviteState.Rewarded);
		}
	}
}
