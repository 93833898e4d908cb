using TinyArmies.Inapp_Billing;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Confirms a purchase with the bought product's title.
	/// </summary>
	public class UIShopBoughtFeedback : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textTitle = null;

		public void InitBoughtFeedback(IABItem item)
		{
			textTitle.text = item.Title;
		}
	}
}
