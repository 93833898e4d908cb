using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The sprites the scripts pick by value, set in the inspector.
	/// </summary>
	public class SpritePool : MonoBehaviour
	{
		public static SpritePool Instance;

		/// <summary>The in-game skill slot's art by the card's stars (1..3).</summary>
		[SerializeField]
		private Sprite[] skillCardSlotInGameBackgroundSprites;
		[SerializeField]
		private Sprite[] skillCardSlotInGameFrameSprites;
		[SerializeField]
		private Sprite[] skillCardHealthbarIngameBackgroundSprites;
		/// <summary>The in-game health bar's fill, from empty to full.</summary>
		[SerializeField]
		private Sprite[] skillCardHealthbarIngameSprites;

		/// <summary>The currencies' art: gold, globes, rubies.</summary>
		[SerializeField]
		private Sprite[] currencySprites;

		/// <summary>The currency's sprite; null for a reward type that is no currency.</summary>
		public Sprite GetCurrencySprite(RewardType rewardType)
		{
			switch (rewardType)
			{
				case RewardType.Gold: return currencySprites[0];
				case RewardType.Globes: return currencySprites[1];
				case RewardType.Rubies: return currencySprites[2];
				default: return null;
			}
		}

		public Sprite GetSkillCardSlotInGameBackgroundSprites(int stars)
		{
			return skillCardSlotInGameBackgroundSprites[stars - 1];
		}

		public Sprite GetSkillCardSlotInGameFrameSprites(int stars)
		{
			return skillCardSlotInGameFrameSprites[stars - 1];
		}

		public Sprite GetSkillCardHealthbarIngameBackgroundSprite(int stars)
		{
			return skillCardHealthbarIngameBackgroundSprites[stars - 1];
		}

		/// <summary>The fill sprite for a health of 0..100 percent.</summary>
		public Sprite GetSkillCardHealthbarIngameSprite(int percent)
		{
			return skillCardHealthbarIngameSprites[percent * (skillCardHealthbarIngameSprites.Length - 1) / 100];
		}

		private void Awake()
		{
			Instance = this;
		}
	}
}
