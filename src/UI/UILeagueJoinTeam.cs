/*
 * Confirmation panel: joining sends the team update request and leaves the waiting spinner on as
 * the panel closes; declining only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class UILeagueJoinTeam : UIFeedbackPanelBase
	{
		public void ActionJoinTeam()
		{
			ServerCommunicationController.Instance.UpdateLeagueTeam();
			MainUIController.Instance.SetWaitingSpinner(true);
			ActionClose();
		}

		public void ActionDecline()
		{
			ActionClose();
		}
	}
}
