/*
 * Keeps the player's XP, level and prestige in ObscuredPrefs and turns earned XP into level-ups.
 * AddXp pays each level's requirement from the balancing curve and calls LevelUp, which raises the
 * level, rolls over into prestige at the balancing maximum and triggers achievement, event and
 * user updates. Every level write raises OnLevelUp, and each AddXp ends with one OnProgressChanged
 * call. LoadFromCloud and SaveToCloud carry the same three values to and from JSON.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Pattern;

namespace TinyArmies
{
    public class Level
    {
        public delegate void OnLevelUpHandler(int level);
        public static event OnLevelUpHandler OnLevelUp;
        public delegate void OnProgressChangedHandler(float progress, int levelUps);
        public static event OnProgressChangedHandler OnProgressChanged;

        /// <summary>
        /// Each get and set goes straight to ObscuredPrefs, so a compound assignment such as +=
        /// reads the stored value and writes it back.
        /// </summary>
        public static ObscuredInt CurrentXp
        {
            get { return ObscuredPrefs.GetInt("XP", 0); }
            private set { ObscuredPrefs.SetInt("XP", value); }
        }
        public static ObscuredInt PlayerLevel
        {
            get { return ObscuredPrefs.GetInt("PlayerLevel", 1); }
            private set
            {
                ObscuredPrefs.SetInt("PlayerLevel", value);
                // Every write, including loads and resets, raises OnLevelUp with a level counted
                // across prestiges: with MaxPlayerLevel 20, level 3 at prestige 2 reports 3 + 2 *
                // 20 = 43.
                if (OnLevelUp != null) OnLevelUp(value + PrestigeLevel * SwarmLogic.Balancing.Instance.MaxPlayerLevel);
            }
        }
        public static ObscuredInt PrestigeLevel { get { return ObscuredPrefs.GetInt("PrestigeLevel", 0); } private set { ObscuredPrefs.SetInt("PrestigeLevel", value); } }

        public static void AddXp(int amount)
        {
            CurrentXp += amount;

            int levelUps = 0;
            // The requirement is read again on every pass because PlayerLevel changes inside the
            // loop. With 80 XP at a level needing 100, adding 50 gives 130, pays 100 to leave 30
            // and levels once; if the next level needs 150 the loop stops and listeners get
            // progress 0.2 with one level-up.
            while (CurrentXp >= GetRequiredXp())
            {
                CurrentXp -= GetRequiredXp();

                LevelUp();
                levelUps++;

                // A requirement of zero or below would keep the loop running without spending XP,
                // so it stops here.
                if (GetRequiredXp() <= 0)
                    break;
            }
            SetLevelProgress(levelUps);
        }
        public static int GetRequiredXp()
        {
            return GetRequiredXpForLevel(PlayerLevel);
        }
        public static int GetXpAmountForLevelUp()
        {
            return GetRequiredXp() - CurrentXp;
        }
        public static float GetLevelProgress()
        { 
            // A zero requirement counts as a full bar rather than dividing by zero.
            if (GetRequiredXp() == 0)
                return 1f;
            return Mathf.Clamp(((float)CurrentXp) / GetRequiredXp(), 0f, 1f);
        }
        public static int GetRequiredXpForLevel(int lv)
        {
            // The curve is sampled at the level number and rounded, so a curve value of 149.6
            // gives 150 XP.
            return Mathf.RoundToInt(SwarmLogic.Balancing.Instance.PlayerLevelXpCurve.Evaluate(lv));
        }

        private static void LevelUp()
        {
            PlayerLevel += 1;

            // Reaching MaxPlayerLevel moves the player to level 1 of the next prestige, which
            // raises OnLevelUp a second time for the same level-up.
            if (PlayerLevel >= SwarmLogic.Balancing.Instance.MaxPlayerLevel)
            {
                PrestigeLevel ++;
                PlayerLevel = 1;
            }

            // The thresholds are cumulative, so every level-up at level 4 or above repeats the
            // unlock calls for all lower thresholds too.
            if (PlayerLevel >= 4) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_4");
            }
            if (PlayerLevel >= 5) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_5");
            }
            if (PlayerLevel >= 6) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_6");
            }
            if (PlayerLevel >= 7) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_7");
            }
            if (PlayerLevel >= 8) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_8");
            }
            if (PlayerLevel >= 9) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_9");
            }
            if (PlayerLevel >= 10) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_10");
            }
            if (PlayerLevel >= 11) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_11");
            }
            if (PlayerLevel >= 12) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_12");
            }
            if (PlayerLevel >= 13) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_13");
            }
            if (PlayerLevel >= 14) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_14");
            }
            if (PlayerLevel >= 15) {
                GooglePlayManager.Instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_LEVEL_15");
            }

            GooglePlayEvents.Instance.SumbitEvent("YOUR_LEVEL_UP_EVENT_ID", 1);

            ServerCommunicationController.Instance.UpdateUser(string.Empty);
        }

        private static void SetLevelProgress(int levelUps)
        {
            if (OnProgressChanged != null) OnProgressChanged(GetLevelProgress(), levelUps);
        }


        public static void LoadFromCloud(JSONObject json)
        {
            if (json.HasField("Level"))
            {
                int level;
                // Level and XP are applied only when present, but PrestigeLevel is always written,
                // falling back to 0; the level is written first, so the OnLevelUp it raises uses
                // the prestige held before the load.
                json.GetField(out level, "Level", 1);
                PlayerLevel = level;
            }
            int prestigeLevel;
            json.GetField(out prestigeLevel, "PrestigeLevel", 0);
            PrestigeLevel = prestigeLevel;

            if (json.HasField("XP"))
            {
                int xp;
                json.GetField(out xp, "XP", 0);
                CurrentXp = xp;
            }
        }
        public static void SaveToCloud(ref JSONObject json)
        {
            json.AddField("Level", PlayerLevel);
            json.AddField("PrestigeLevel", PrestigeLevel);
            json.AddField("XP", CurrentXp);
        }
        /// <summary>
        /// Prestige is reset before the level is written, so OnLevelUp reports the total level 1.
        /// </summary>
        public static void ResetLevel()
        {
            PrestigeLevel = 0;
            PlayerLevel = 1;
            CurrentXp = 0;
        }
    }
}
