/*
 * Feedback panel whose OK button only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class UILeagueInviteProcessing : UIFeedbackPanelBase
	{
		public void ActionOnOk()
		{
			ActionClose();
		}
	}
}
