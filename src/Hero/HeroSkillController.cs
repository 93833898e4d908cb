using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies.Hero
{
	/// <summary>
	/// The heroes' part of the game: heroes are unlocked once the player reaches Balancing's HeroUnlockLevel.
	/// </summary>
	public class HeroSkillController : MonoBehaviour
	{
		public static HeroSkillController Instance;

		public bool IsHeroLogicUnlocked()
		{
			return Level.PlayerLevel >= Balancing.Instance.HeroUnlockLevel;
		}

		void Awake()
		{
			Instance = this;
		}
	}
}
