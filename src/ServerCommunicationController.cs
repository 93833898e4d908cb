using System;
using System.Collections;
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using TinyArmies.UI;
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

        /// <summary>The registration has been answered, or has failed (the game then goes on offline).</summary>
        public bool IsRegistrationEnded { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private IEnumerator Start()
        {
            yield return StartCoroutine(Call("register?device_id=" + Uri.EscapeDataString(SystemInfo.deviceUniqueIdentifier), reply =>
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
            IsRegistrationEnded = true;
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
        /// Asks the backend for the teams' member counts and scores, puts them into Balancing.LeagueTeams
        /// and tells LeagueController.
        /// </summary>
        public void GetLeagueTeams()
        {
            StartCoroutine(Call("league/teams", reply =>
            {
                JSONObject teams = reply.GetField("teams");
                if (teams != null && teams.IsArray)
                    foreach (JSONObject entry in teams.list)
                    {
                        int teamId;
                        entry.GetField(out teamId, "team_id", -1);
                        LeagueTeam team = Balancing.Instance.GetLeagueTeamById(teamId);
                        if (team == null)
                            continue;
                        entry.GetField(out team.MemberCount, "member_count", team.MemberCount);
                        entry.GetField(out team.TeamScore, "team_score", team.TeamScore);
                    }
                LeagueController.LeagueTeamsUpdated();
            }));
        }

        /// <summary>
        /// Asks the backend for the player's own entry and the top players of the joined team.
        /// </summary>
        public void GetLeagueTeamTopPlayer()
        {
            StartCoroutine(Call("league/top?user_id=" + Uri.EscapeDataString(GameState.Instance.UserIdFromServer) + "&team_id=" + LeagueController.LeagueJoinedTeamId, reply =>
            {
                var topPlayers = new List<LeaguePlayer>();
                JSONObject top = reply.GetField("top");
                if (top != null && top.IsArray)
                    foreach (JSONObject entry in top.list)
                        topPlayers.Add(ToLeaguePlayer(entry));
                LeagueController.SetTopPlayers(ToLeaguePlayer(reply.GetField("own")), topPlayers);
            }));
        }

        private static LeaguePlayer ToLeaguePlayer(JSONObject entry)
        {
            if (entry == null || entry.IsNull)
                return null;
            var player = new LeaguePlayer { PlayerName = entry.HasField("name") ? entry.GetField("name").str : "", FacebookId = entry.HasField("facebook_id") ? entry.GetField("facebook_id").str : "" };
            entry.GetField(out player.Rank, "rank", 0);
            entry.GetField(out player.Score, "score", 0);
            entry.GetField(out player.Level, "level", 1);
            entry.GetField(out player.PrestigeLevel, "prestige", 0);
            return player;
        }

        /// <summary>
        /// Sends the join of the requested team; then the spinner goes and the league reopens in the team,
        /// or the join failure dialog opens when the backend refuses.
        /// </summary>
        public void UpdateLeagueTeam()
        {
            StartCoroutine(Call("league/join?user_id=" + Uri.EscapeDataString(GameState.Instance.UserIdFromServer) + "&team_id=" + LeagueController.LeagueJoinRequestedTeamId, reply =>
            {
                bool joined;
                reply.GetField(out joined, "joined", false);
                LeagueController.SetJoinResult(joined);
                MainUIController.Instance.SetWaitingSpinner(false);
                if (joined)
                    MainUIController.Instance.OpenLeague();
                else
                    UIFeedbackController.Instance.OpenFeedbackScreen(FeedbackScreen.LeagueJoinFailure);
            }));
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
