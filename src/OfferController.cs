/*
 * Processes completed offer transactions returned by the server. Each valid, not-yet-seen
 * transaction adds its amount to an obscured coin counter and, depending on its type and currency,
 * may grant a reward through DailyRewardController. It is then remembered in finishedOffers, so
 * one that reappears in a later response is skipped. CheckFinishedOffers asks the server for these
 * transactions and runs whenever a save game finishes loading. The counter is read with
 * GetRewardedCoins and cleared by GiveUserRewardedCoins or ReduceUserCoins.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
    public class OfferController : MonoBehaviour
    {
        public static OfferController Instance;

        /// <summary>
        /// Running total of the amounts from processed transactions of every type. Only the two
        /// clearing methods reset it to 0.
        /// </summary>
        private ObscuredInt currentCoinReward;

        private List<FinishedOfferData> finishedOffers = new List<FinishedOfferData>();

        public void ReceivedFinishedOffers(JSONObject jsonFinishedOffers)
        {
            JSONObject jsonTransactions = jsonFinishedOffers.GetField("transactions");

            // A missing field or a non-array value leaves all state unchanged.
            if (jsonTransactions != null && jsonTransactions.IsArray)
            {
                DebugController.Log("ReceivedFinishedOffers_Count: " + jsonTransactions.list.Count);

                foreach (JSONObject jsonTransaction in jsonTransactions.list)
                {
                    RewardType rewardType = RewardType.None; // a currency other than gold, globes or gems pays nothing
                    FinishedOfferData finishedOffer = FinishedOfferData.ParseFinishedOfferData(jsonTransaction);

                    if (finishedOffer == null) // Something went wrong. 
                        continue;

                    if (finishedOffer.Amount <= 0) // Something went wrong. 
                        continue;

                    if (finishedOffer.Currency == "none") // Something went wrong. 
                        continue;

                    // Duplicate check runs through List.Contains, so it relies on
                    // FinishedOfferData's equality (on the transaction's id).
                    if (finishedOffers.Contains(finishedOffer)) // Already added. 
                        continue;

                    // The amount is added before the type switch, so rewarded_push and unknown
                    // types also count toward the total. For example, a 50-gold invite and a
                    // 20-gold custom offer make 70.
                    currentCoinReward += finishedOffer.Amount;

                    switch (finishedOffer.Type)
                    {
                        case "rewarded_push":
                            break;
                        case "invite":
                            switch (finishedOffer.Currency)
                            {
                                case "gold": { rewardType = RewardType.Gold; } break;
                                case "globes": { rewardType = RewardType.Globes; } break;
                                case "gems": { rewardType = RewardType.Rubies; } break;
                            }

                            // The invite counter rises even when no reward follows. With three
                            // LeagueInviteRewards entries, the fourth invite is counted and
                            // recorded but pays nothing.
                            LeagueController.IncreaseRewardedLeagueInvites();

                            if (LeagueController.GetRewardedLeagueInvites() <= Balancing.Instance.LeagueInviteRewards.Count)
                                DailyRewardController.GiveUserReward(rewardType, finishedOffer.Amount);
                            break;
                        case "custom":
                            switch (finishedOffer.Currency)
                            {
                                case "gold": { rewardType = RewardType.Gold; } break;
                                case "globes": { rewardType = RewardType.Globes; } break;
                                case "gems": { rewardType = RewardType.Rubies; } break;
                            }

                            DailyRewardController.GiveUserReward(rewardType, finishedOffer.Amount);
                            break;
                        default:

                            DebugController.LogWarning("Unknown finished offer type '" + finishedOffer.Type + "'");
                            break;
                    }

                    // Every transaction is recorded whatever its type, including unknown ones, so
                    // each is handled at most once for the lifetime of this component.
                    finishedOffers.Add(finishedOffer);
                }
            }
        }

        public int GetRewardedCoins()
        {
            return (int)currentCoinReward;
        }

        public void GiveUserRewardedCoins()
        {
            currentCoinReward = 0;
        }

        public void ReduceUserCoins()
        {
            currentCoinReward = 0;
        }

        public void CheckFinishedOffers()
        {
            // The server is only asked when the user id is other than "-9999" and the client is
            // registered on the server; otherwise nothing is requested.
            if (GameState.Instance.UserIdFromServer != "-9999" &&
                ServerCommunicationController.Instance.IsRegisteredOnServer)
            {
                ServerCommunicationController.Instance.GetFinishedOffers();
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            SaveController.OnSaveGameLoaded += HandleOnSaveGameLoaded;
        }

        private void OnDisable()
        {
            SaveController.OnSaveGameLoaded -= HandleOnSaveGameLoaded;
        }

        private void HandleOnSaveGameLoaded()
        {
            CheckFinishedOffers();
        }
    } 
}
