using System;
using System.Collections.Generic;

namespace TinyArmies.Player
{
	/// <summary>
	/// The player's nation and its heroes.
	/// </summary>
	[Serializable]
	public class Nation
	{
		public List<Hero.Hero> Heroes = new List<Hero.Hero>();
	}
}
