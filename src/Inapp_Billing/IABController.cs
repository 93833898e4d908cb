using Billing;
using UnityEngine;

namespace TinyArmies.Inapp_Billing
{
	/// <summary>
	/// The store's catalogue as the billing service lists it; a hero is sold as the product
	/// HeroProductPrefix + its id.
	/// </summary>
	public class IABController : MonoBehaviour
	{
		public const string HeroProductPrefix = "tinyarmy.hero.";

		public static IABController Instance;

		/// <summary>The product's store details; null when the store does not list it.</summary>
		public IABItem GetItemInfo(string productId)
		{
			BillingProduct product = BillingService.GetProduct(productId);
			return product == null ? null : new IABItem { Title = product.Title, Description = product.Description, Price = product.Price };
		}

		public IABItem GetHeroIabItem(int heroId)
		{
			return GetItemInfo(HeroProductPrefix + heroId);
		}

		void Awake()
		{
			Instance = this;
		}
	}
}
