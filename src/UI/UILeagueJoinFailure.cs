/*
 * Feedback panel whose OK button only closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	public class UILeagueJoinFailure : UIFeedbackPanelBase
	{
		public void ActionOnOk()
		{
			ActionClose();
		}
	}
}
