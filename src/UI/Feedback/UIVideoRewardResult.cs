using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Shows what the chest opened after a video gave.
	/// </summary>
	public class UIVideoRewardResult : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textAmount = null;
		[SerializeField]
		private Text textCurrency = null;

		public void Init(ChestOffer chest)
		{
			textAmount.text = chest.Reward.RewardValue.ToString();
			textCurrency.text = chest.Reward.RewardType.ToString();
		}
	}
}
