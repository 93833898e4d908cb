using TinyArmies.Player;
using UnityEngine;

namespace TinyArmies.UI
{
	/// <summary>
	/// The local player: its name, kept in prefs, and its nation (set in the inspector). The time of each
	/// match, from the start of its battle timer to its stop, goes to the current hero's usage.
	/// </summary>
	public class Player : MonoBehaviour
	{
		public static Player Instance;

		public delegate void OnPlayerNameChangedHandler(string playerName);
		public static event OnPlayerNameChangedHandler OnPlayerNameChanged;

		[SerializeField]
		private Nation nation = new Nation();

		public string PlayerName
		{
			get { return PlayerPrefs.GetString("PlayerName", string.Empty); }
			set
			{
				PlayerPrefs.SetString("PlayerName", value);
				if (OnPlayerNameChanged != null) OnPlayerNameChanged(value);
			}
		}

		/// <summary>The nation's hero with that id; null if the nation has none.</summary>
		public Hero.Hero GetNationHeroByID(int heroId)
		{
			return nation.Heroes.Find(hero => hero.Id == heroId);
		}

		/// <summary>Credits the reward to its currency.</summary>
		public void AddReward(Reward reward)
		{
			DailyRewardController.GiveUserReward(reward.RewardType, reward.RewardValue);
		}

		private float battleStartedAt = -1f;

		void Awake()
		{
			Instance = this;
		}

		void OnEnable()
		{
			TimeController.OnTimeIsRunning += HandleOnTimeIsRunning;
		}

		void OnDisable()
		{
			TimeController.OnTimeIsRunning -= HandleOnTimeIsRunning;
		}

		private void HandleOnTimeIsRunning(bool isRunning)
		{
			if (isRunning)
			{
				battleStartedAt = Time.time;
			}
			else if (battleStartedAt >= 0f && nation.GetCurrentHero() != null)
			{
				PlayerStats.Instance.AddHeroTimeUsage(nation.CurrentHeroId, Mathf.RoundToInt(Time.time - battleStartedAt));
				battleStartedAt = -1f;
			}
		}

		public Nation CurrentNation
		{
			get { return nation; }
		}
	}
}
