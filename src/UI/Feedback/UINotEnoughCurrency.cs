using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Tells the player which amount of which currency is missing.
	/// </summary>
	public class UINotEnoughCurrency : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textAmount = null;
		[SerializeField]
		private Text textCurrency = null;

		public void InitScreen(Reward missing)
		{
			textAmount.text = missing.RewardValue.ToString();
			textCurrency.text = missing.RewardType.ToString();
		}
	}
}
