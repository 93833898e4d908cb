/*
 * Builds the hero usage list once, in Awake: it clears the content slot and instantiates one entry
 * per PlayerStats hero time usage, filled with the matching nation hero and percentage.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TinyArmies.UI
{
	public class UIStatsHeroUsage : MonoBehaviour
	{
		[SerializeField]
		GameObject heroUsageEntryGo = null;

		[SerializeField]
		GameObject Content = null;

		public UIStatsHeroUsage()
		{}

		void Awake()
		{	
			Helpers.ClearSlot(Content);

			List<HeroUsage> HeroUsageList = PlayerStats.Instance.GetHeroTimeUsageList();
			foreach(HeroUsage usage in HeroUsageList)
			{	
				GameObject goHeroUsage = GameObject.Instantiate(heroUsageEntryGo, Content.transform.position, gameObject.transform.rotation);
				goHeroUsage.transform.SetParent(Content.transform);
				// SetParent keeps the world transform by default, so the scale is reset to one
				// after parenting.
				goHeroUsage.transform.localScale = Vector3.one;

				UIHeroUsageEntry entry = goHeroUsage.GetComponent<UIHeroUsageEntry>();

				Hero.Hero hero = Player.Instance.GetNationHeroByID(usage.HeroId);
				entry.Init(hero, usage.Percentage);
			}
		}
	}
}
