using CodeStage.AntiCheat.ObscuredTypes;

namespace TinyArmies
{
	/// <summary>
	/// Pays a reward to the player: gold, globes and rubies to their currency, skill cards to the
	/// player's count of won skill cards (kept in prefs); the other types give nothing.
	/// </summary>
	public static class DailyRewardController
	{
		public static void GiveUserReward(RewardType rewardType, int amount)
		{
			switch (rewardType)
			{
				case RewardType.Gold: CurrencyGold.AddGold(amount); break;
				case RewardType.Globes: CurrencyGlobe.AddGlobes(amount); break;
				case RewardType.Rubies: CurrencyRuby.AddRubies(amount); break;
				case RewardType.Skill: ObscuredPrefs.SetInt("SkillCards", ObscuredPrefs.GetInt("SkillCards", 0) + amount); break;
			}
		}
	}
}
