using TinyArmies.Inapp_Billing;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI.Feedback
{
	/// <summary>
	/// Shows a store package: title, description and price; a daily offer also shows the promo badge.
	/// </summary>
	public class UIInappPackageInfo : UIFeedbackPanelBase
	{
		[SerializeField]
		private Text textTitle = null;
		[SerializeField]
		private Text textDescription = null;
		[SerializeField]
		private Text textPrice = null;
		[SerializeField]
		private GameObject promoBadge = null;

		public void InitPackageInfo(IABItem item)
		{
			textTitle.text = item.Title;
			textDescription.text = item.Description;
			textPrice.text = item.Price;
			promoBadge.SetActive(false);
		}

		public void InitPromoPackageInfo(DailyOffer offer)
		{
			InitPackageInfo(offer);
			promoBadge.SetActive(true);
		}
	}
}
