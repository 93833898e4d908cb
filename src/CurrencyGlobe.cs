/*
 * Stores the player's globe balance in ObscuredPrefs under the "Globes" key, falling back to
 * Balancing.Instance.GlobesAtStart while nothing is stored. RemoveGlobes asks HasEnoughGlobes
 * first, which raises OnPlayerNotEnoughGlobes on a shortfall, then lowers the balance, raises
 * OnPlayerGlobesChanged with increase false and logs the sink to analytics. AddGlobes raises the
 * same event with increase true, while ResetGlobes and LoadFromCloud write through SetGlobes
 * without raising any event.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies.SwarmLogic;


namespace TinyArmies
{
    public class CurrencyGlobe
    { 
        public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt Globes
        {
            // Every read goes to the prefs store, so a compound update such as += does one read
            // and one write of the stored value.
            get { return ObscuredPrefs.GetInt("Globes", Balancing.Instance.GlobesAtStart); }
            private set { ObscuredPrefs.SetInt("Globes", value); }
        }

        public delegate void OnPlayerGlobesCountChangedHandler(int Globes, bool increase);

        public delegate void OnPlayerNotEnoughGlobesCountHandler();

        public static event OnPlayerGlobesCountChangedHandler OnPlayerGlobesChanged;

        public static event OnPlayerNotEnoughGlobesCountHandler OnPlayerNotEnoughGlobes;

        public static bool HasEnoughGlobes(int amount)
        {
            if (Globes < amount && OnPlayerNotEnoughGlobes != null)
            {
                OnPlayerNotEnoughGlobes();
            }

            return Globes >= amount;
        }

        public static void AddGlobes(int amount)
        {
            // A negative amount is ignored, so it can never lower the balance through this path.
            if (amount < 0)
            {
                return;
            }

            Globes += amount;
            if (OnPlayerGlobesChanged != null)
            {
                OnPlayerGlobesChanged(Globes, true);
            }

        }

        public static bool RemoveGlobes(int amount, SinkType sinkType)
        {
            // A negative amount returns false before the balance check, so neither event nor
            // analytics fires.
            if (amount < 0)
            {
                return false;
            }

            if (!HasEnoughGlobes(amount))
            {
                return false;
            }

            Globes -= amount;
            if (OnPlayerGlobesChanged != null)
            {
                OnPlayerGlobesChanged(Globes, false);
            }
            AnalyticsController.Instance.LogCurrencySink(RewardType.Globes,amount,sinkType);
            return true;
        }

        public static void ResetGlobes()
        {
            SetGlobes(0);
        }

        public static void LoadFromCloud(JSONObject json)
        {
            int globes;
            // The current balance is the fallback passed for a missing "Globes" field.
            json.GetField(out globes, "Globes", Globes);
            SetGlobes(globes);
        }

        private static void SetGlobes(int amount)
        {
            Globes = amount;
        }

    }
    
}
