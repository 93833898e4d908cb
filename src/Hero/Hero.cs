using System;

namespace TinyArmies.Hero
{
	/// <summary>
	/// A hero of the player's nation, known by its id, with the id of its active skill card.
	/// </summary>
	[Serializable]
	public class Hero
	{
		public int Id;
		public string Name;
		public int ActiveHeroSkillDataId;

		public int GetActiveHeroSkillDataId()
		{
			return ActiveHeroSkillDataId;
		}
	}
}
