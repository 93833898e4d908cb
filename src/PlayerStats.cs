using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The player's statistics: the battle time played with each hero, kept in prefs ("HeroTimeUsage",
	/// a JSON array of {"HeroId", "Seconds"}), and the stats worked out from the save game's played time.
	/// </summary>
	public class PlayerStats
	{
		public static readonly PlayerStats Instance = new PlayerStats();

		/// <summary>Each hero played with and its share of the time played with heroes, in percent.</summary>
		public List<HeroUsage> GetHeroTimeUsageList()
		{
			List<JSONObject> entries = new JSONObject(PlayerPrefs.GetString("HeroTimeUsage", "[]")).list;
			float total = 0f;
			foreach (JSONObject entry in entries) total += entry.GetField("Seconds").n;
			List<HeroUsage> usages = new List<HeroUsage>();
			foreach (JSONObject entry in entries)
			{
				usages.Add(new HeroUsage((int)entry.GetField("HeroId").n, total > 0f ? entry.GetField("Seconds").n * 100f / total : 0f));
			}
			return usages;
		}

		/// <summary>Adds the seconds of a match to the hero's time.</summary>
		public void AddHeroTimeUsage(int heroId, int seconds)
		{
			JSONObject usages = new JSONObject(PlayerPrefs.GetString("HeroTimeUsage", "[]"));
			JSONObject entry = usages.list.Find(e => (int)e.GetField("HeroId").n == heroId);
			if (entry == null)
			{
				entry = new JSONObject();
				entry.AddField("HeroId", heroId);
				usages.Add(entry);
			}
			int total;
			entry.GetField(out total, "Seconds", 0);
			entry.AddField("Seconds", total + seconds);
			PlayerPrefs.SetString("HeroTimeUsage", usages.Print());
		}

		/// <summary>All the gold credited at the ends of matches, kept in prefs.</summary>
		public uint TotalCollectedGold
		{
			get { return (uint)PlayerPrefs.GetInt("TotalCollectedGold", 0); }
			set { PlayerPrefs.SetInt("TotalCollectedGold", (int)value); }
		}

		public int GetStatValue(PlayerStatsType type)
		{
			switch (type)
			{
				case PlayerStatsType.PlayedMinutes: return SaveController.Instance.PlayedTime / 60;
				case PlayerStatsType.KcalBurned: return SaveController.Instance.PlayedTime * Balancing.Instance.KcalBurnedPerHour / 3600;
				default: return 0;
			}
		}

		/// <summary>Counts a potion used, per buff type, in prefs ("PotionEffectUsage.&lt;type&gt;").</summary>
		public void AddPotionEffectUsage(BuffEffect.BuffEffectType type)
		{
			PlayerPrefs.SetInt("PotionEffectUsage." + type, PlayerPrefs.GetInt("PotionEffectUsage." + type, 0) + 1);
		}
	}

	public class HeroUsage
	{
		public readonly int HeroId;
		public readonly float Percentage;

		public HeroUsage(int heroId, float percentage)
		{
			HeroId = heroId;
			Percentage = percentage;
		}
	}
}
