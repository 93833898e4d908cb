using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Offers to exchange globes; shows the amount.
	/// </summary>
	public class UIExchangeToMana : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textAmount = null;

		public void Init(int globes)
		{
			textAmount.text = globes.ToString();
		}
	}
}
