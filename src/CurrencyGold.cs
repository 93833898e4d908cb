/*
 * Stores the player's gold in ObscuredPrefs under the "Gold" key, defaulting to
 * Balancing.Instance.GoldAtStart. Spending goes through RemoveGold, which checks HasEnoughGold
 * (raising OnPlayerNotEnoughGold on a shortfall), subtracts, raises OnPlayerGoldChanged with
 * increase false and logs the sink. AddGold raises the event with increase true, while ResetGold
 * and LoadFromCloud set the value silently.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies.SwarmLogic;


namespace TinyArmies
{
    public class CurrencyGold
    {

        public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Gold
        {
            get { return ObscuredPrefs.GetInt("Gold", Balancing.Instance.GoldAtStart); }
            private set { ObscuredPrefs.SetInt("Gold", value); }
        }

        public delegate void OnPlayerGoldCountChangedHandler(int gold, bool increase);

        public delegate void OnPlayerNotEnoughGoldCountHandler();

        public static event OnPlayerGoldCountChangedHandler OnPlayerGoldChanged;

        public static event OnPlayerNotEnoughGoldCountHandler OnPlayerNotEnoughGold;

        public static bool HasEnoughGold(int amount)
        {
            // The event fires only when a handler is subscribed; the result below is returned
            // either way.
            if (Gold < amount && OnPlayerNotEnoughGold != null)
            {
                OnPlayerNotEnoughGold();
            }

            return Gold >= amount;
        }

        public static void AddGold(int amount)
        {
            // Negative amounts are dropped, not subtracted.
            if (amount < 0)
            {
                return;
            }

            Gold += amount;
            if (OnPlayerGoldChanged != null)
            {
                OnPlayerGoldChanged(Gold, true);
            }
            
        }

        public static bool RemoveGold(int amount, SinkType sinkType)
        {
            if (amount < 0)
            {
                return false;
            }

            // Returning false here leaves the balance untouched and skips the analytics sink log.
            if (!HasEnoughGold(amount))
            {
                return false;
            }

            Gold -= amount;
            if (OnPlayerGoldChanged != null)
            {
                OnPlayerGoldChanged(Gold, false);
            }
            AnalyticsController.Instance.LogCurrencySink(RewardType.Gold,amount,sinkType);
            return true;

        }

        public static void ResetGold()
        {          
            SetGold(0);
        }

        public static void LoadFromCloud(JSONObject json)
        {
            int gold;
            // Falls back to the current gold when the JSON lacks the "Gold" field.
            json.GetField(out gold, "Gold", Gold);
            SetGold(gold);
        }

        private static void SetGold(int amount)
        {
            Gold = amount;
        }
    }
}
