using System;
using System.Collections;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
    /// <summary>
    /// Talks to the game's backend at Balancing.BackendServerUrl: registers this device when it
    /// starts (the server's user id goes to GameState.UserIdFromServer), then sends the player's data.
    /// </summary>
    public class ServerCommunicationController : MonoBehaviour
    {
        public static ServerCommunicationController Instance;

        public bool IsRegisteredOnServer { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            StartCoroutine(Call("register?device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), reply =>
            {
                int serverTime;
                if (reply.GetField(out serverTime, "server_time", 0) && TimeController.Instance != null)
                    TimeController.Instance.SetServerTime(Helpers.TimeFromUnixTimestamp(serverTime));
                JSONObject userId = reply.GetField("user_id");
                if (userId == null || !userId.IsString)
                    return;
                GameState.Instance.UserIdFromServer = userId.str;
                IsRegisteredOnServer = true;
            }));
        }

        /// <summary>
        /// Sends the player's current progress and balances; info is passed on as it is.
        /// </summary>
        public void UpdateUser(string info)
        {
            if (!IsRegisteredOnServer)
                return;
            StartCoroutine(Call("user/update?user_id=" + Uri.EscapeDataString(GameState.Instance.UserIdFromServer) + "&level=" + Level.PlayerLevel +
                "&prestige=" + Level.PrestigeLevel + "&xp=" + Level.CurrentXp + "&gold=" + CurrencyGold.Gold + "&globes=" + CurrencyGlobe.Globes +
                "&rubies=" + CurrencyRuby.Rubies + "&info=" + Uri.EscapeDataString(info), null));
        }

        /// <summary>
        /// Asks the backend for the user's finished offers; OfferController credits them.
        /// </summary>
        public void GetFinishedOffers()
        {
            StartCoroutine(Call("offers/finished?user_id=" + Uri.EscapeDataString(GameState.Instance.UserIdFromServer), OfferController.Instance.ReceivedFinishedOffers));
        }

        /// <summary>
        /// Asks the backend and hands a JSON reply to onReply; errors are logged.
        /// </summary>
        private IEnumerator Call(string query, Action<JSONObject> onReply)
        {
            WWW www = new WWW(Balancing.Instance.BackendServerUrl + query);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
                DebugController.LogError("Backend " + query + ": " + www.error);
            else if (onReply != null)
                onReply(new JSONObject(www.text));
        }
    }
}
