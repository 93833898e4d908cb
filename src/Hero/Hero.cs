using System;

namespace TinyArmies.Hero
{
	/// <summary>
	/// A hero of the player's nation, known by its id.
	/// </summary>
	[Serializable]
	public class Hero
	{
		public int Id;
		public string Name;
	}
}
