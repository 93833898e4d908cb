using System;
using TinyArmies.Inapp_Billing;
using TinyArmies.SwarmLogic;

namespace TinyArmies
{
	/// <summary>
	/// A store product offered for a limited time: it runs Balancing.HeroOfferDurationInMinutes from its
	/// start, at Balancing.HeroOfferFixedDiscount's price in rubies.
	/// </summary>
	public class SpecialOffer
	{
		public SpecialOfferType Type;
		public string ProductId;
		public DateTime StartTime;

		/// <summary>The hero that a hero offer's product sells; -1 when there is none.</summary>
		public int GetHeroId()
		{
			int heroId;
			return Type == SpecialOfferType.Hero && ProductId.StartsWith(IABController.HeroProductPrefix)
				&& int.TryParse(ProductId.Substring(IABController.HeroProductPrefix.Length), out heroId) ? heroId : -1;
		}

		public int GetPrice()
		{
			return Balancing.Instance.HeroOfferFixedDiscount.RewardValue;
		}

		public TimeSpan TimeLeft
		{
			get { return StartTime.AddMinutes(Balancing.Instance.HeroOfferDurationInMinutes) - TimeController.GetServerOrLocalUtcTime(); }
		}
	}
}
