using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TinyArmies
{
    /// <summary>
    /// What the player spent currency on.
    /// </summary>
    public enum SinkType
    {
        UpgradeSkillCard,
        GlobesExchange
    }

    /// <summary>
    /// Hands the game's events to the analytics service, which is not part of this build, so each
    /// event is logged.
    /// </summary>
    public class AnalyticsController : MonoBehaviour
    {
        public static AnalyticsController Instance;

        private void Awake()
        {
            Instance = this;
        }

        public void LogEvent(string eventName)
        {
            LogEvent(eventName, new Dictionary<string, object>());
        }

        public void LogEvent(string eventName, Dictionary<string, object> properties)
        {
            Debug.Log("Analytics: " + eventName + string.Concat(properties.Select(p => " " + p.Key + "=" + p.Value)));
        }

        public void LogCurrencySink(RewardType currency, int amount, SinkType sinkType)
        {
            LogEvent("CurrencySink", new Dictionary<string, object> { { "Currency", currency }, { "Amount", amount }, { "Sink", sinkType } });
        }
    }
}
