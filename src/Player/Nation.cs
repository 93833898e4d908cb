using System;
using System.Collections.Generic;

namespace TinyArmies.Player
{
	/// <summary>
	/// The player's nation and its heroes, one of them the current (the one played with).
	/// </summary>
	[Serializable]
	public class Nation
	{
		public List<Hero.Hero> Heroes = new List<Hero.Hero>();
		public int CurrentHeroId;

		/// <summary>null when the nation has no hero of that id.</summary>
		public Hero.Hero GetCurrentHero()
		{
			return Heroes.Find(hero => hero.Id == CurrentHeroId);
		}
	}
}
