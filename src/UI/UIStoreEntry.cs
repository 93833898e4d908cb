using TinyArmies.Inapp_Billing;
using UnityEngine;
using UnityEngine.UI;

namespace TinyArmies.UI
{
	/// <summary>
	/// One product of the store: its title and price, the store's price or, when it is sold for a
	/// currency, that amount. Its buy Button sits below it; the screen showing the entry attaches the click.
	/// </summary>
	public class UIStoreEntry : MonoBehaviour
	{
		[SerializeField]
		private Text textTitle = null;
		[SerializeField]
		private Text textPrice = null;

		public void InitProduct(IABItem item, Reward price)
		{
			textTitle.text = item.Title;
			textPrice.text = price == null ? item.Price : price.RewardValue + " " + price.RewardType;
		}

		/// <summary>A hero offer: the hero's product at the offer's price in rubies.</summary>
		public void InitProduct(SpecialOffer specialOffer)
		{
			InitProduct(IABController.Instance.GetHeroIabItem(specialOffer.GetHeroId()), new Reward(RewardType.Rubies, specialOffer.GetPrice()));
		}
	}
}
