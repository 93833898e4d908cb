/*
 * Keeps the ruby balance in ObscuredPrefs under the key "Rubies". Rewards add to it through
 * AddRubies, and a cloud save replaces it through LoadFromCloud. Only AddRubies raises
 * OnPlayerRubiesChanged.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies.SwarmLogic;

namespace TinyArmies
{
    /// <summary>
    /// The third currency, kept like gold and globes in ObscuredPrefs; until a value is saved the
    /// balance is Balancing.Instance.RubiesAtStart.
    /// </summary>
    public class CurrencyRuby
    {
        public static ObscuredInt Rubies
        {
            // Reading the balance needs Balancing.Instance, even once a value has been saved.
            get { return ObscuredPrefs.GetInt("Rubies", Balancing.Instance.RubiesAtStart); }
            private set { ObscuredPrefs.SetInt("Rubies", value); }
        }

        public delegate void OnPlayerRubiesCountChangedHandler(int rubies, bool increase);

        public static event OnPlayerRubiesCountChangedHandler OnPlayerRubiesChanged;

        public static void AddRubies(int amount)
        {
            // Negative amounts are ignored. Zero passes and still raises the event, with increase
            // set to true.
            if (amount < 0)
            {
                return;
            }

            // The balance is read, then written back: 10 rubies plus 5 stores 15.
            Rubies += amount;
            if (OnPlayerRubiesChanged != null)
            {
                OnPlayerRubiesChanged(Rubies, true);
            }
        }

        public static void LoadFromCloud(JSONObject json)
        {
            int rubies;
            // When the JSON has no "Rubies" field, the current balance is kept as the default. The
            // write-back below raises no event.
            json.GetField(out rubies, "Rubies", Rubies);
            Rubies = rubies;
        }
    }
}
