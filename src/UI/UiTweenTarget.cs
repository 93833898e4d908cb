using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// A counter of the menu that reward icons fly to, marked with what it counts.
	/// </summary>
	public class UiTweenTarget : MonoBehaviour
	{
		public enum TweenTargetType { Skill, Potion, Mana, Rubies, Gold }

		public TweenTargetType Type;
	}
}
