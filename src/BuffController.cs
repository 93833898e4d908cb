using System;
using System.Collections.Generic;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The player's potions, a count per buff type kept in prefs ("Potions.&lt;type&gt;").
	/// </summary>
	public class BuffController : MonoBehaviour
	{
		public static BuffController Instance;

		public class PotionInventoryInfo
		{
			public readonly BuffEffect.BuffEffectType Type;
			public readonly int Amount;

			public PotionInventoryInfo(BuffEffect.BuffEffectType type, int amount)
			{
				Type = type;
				Amount = amount;
			}
		}

		/// <summary>The potion types the player has, with their counts.</summary>
		public List<PotionInventoryInfo> GetPlayerPotionInventoryList()
		{
			List<PotionInventoryInfo> inventory = new List<PotionInventoryInfo>();
			foreach (BuffEffect.BuffEffectType type in Enum.GetValues(typeof(BuffEffect.BuffEffectType)))
			{
				int amount = PlayerPrefs.GetInt("Potions." + type, 0);
				if (amount > 0) inventory.Add(new PotionInventoryInfo(type, amount));
			}
			return inventory;
		}

		/// <summary>Takes one potion of the type (none left: nothing happens).</summary>
		public void UsePotionOfEffect(BuffEffect.BuffEffectType type)
		{
			int amount = PlayerPrefs.GetInt("Potions." + type, 0);
			if (amount <= 0) return;
			PlayerPrefs.SetInt("Potions." + type, amount - 1);
			Debug.Log("Potion used: " + type);
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
