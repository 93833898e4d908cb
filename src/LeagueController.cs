using System;
using System.Collections.Generic;
using TinyArmies.SwarmLogic;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The player's league state, kept in prefs: the invites rewarded through finished offers, the team
	/// join, the invite slots and the welcome modules seen. The phase follows Balancing's timestamps
	/// against the server's (else the local) time; the rankings are the backend's last answer.
	/// </summary>
	public static class LeagueController
	{
		public enum InviteState
		{
			Open,
			Checking,
			Rewarded
		}

		public static event Action OnLeagueTeamsUpdated;
		public static event Action OnLeagueTopPlayersUpdated;

		private static LeaguePlayer ownLeaguePlayer;
		private static List<LeaguePlayer> topPlayers = new List<LeaguePlayer>();

		public static void IncreaseRewardedLeagueInvites()
		{
			PlayerPrefs.SetInt("RewardedLeagueInvites", GetRewardedLeagueInvites() + 1);
		}

		public static int GetRewardedLeagueInvites()
		{
			return PlayerPrefs.GetInt("RewardedLeagueInvites", 0);
		}

		private static int Now
		{
			get { return Helpers.UnixTimestampFromDateTime(TimeController.GetServerOrLocalUtcTime()); }
		}

		/// <summary>NotActive without a league (no end set) or before its join start; joining until the
		/// play starts (Prewarm once in a team), playing until the end, then Ended.</summary>
		public static Phase GetCurrentLeagueState()
		{
			Balancing b = Balancing.Instance;
			int now = Now;
			if (b.LeagueEndedUnixTimestamp <= 0 || now < b.LeagueJoinStartedUnixTimestamp)
				return Phase.NotActive;
			if (now >= b.LeagueEndedUnixTimestamp)
				return Phase.Ended;
			if (now >= b.LeaguePlayingStartUnixTimestamp)
				return Phase.Playing;
			return LeagueJoinedTeamId != -1 ? Phase.Prewarm : Phase.Joining;
		}

		/// <summary>Time until the phase ends (zero once it has): the play's start for Joining and Prewarm, the end for Playing.</summary>
		public static TimeSpan GetTimeLeftInLeaguePhase(Phase phase)
		{
			int end = phase == Phase.Playing ? Balancing.Instance.LeagueEndedUnixTimestamp : Balancing.Instance.LeaguePlayingStartUnixTimestamp;
			TimeSpan left = Helpers.TimeFromUnixTimestamp(end) - TimeController.GetServerOrLocalUtcTime();
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}

		public static bool IsLeagueInPlayingState()
		{
			return GetCurrentLeagueState() == Phase.Playing;
		}

		/// <summary>The team the player joined; -1 without one.</summary>
		public static int LeagueJoinedTeamId
		{
			get { return PlayerPrefs.GetInt("League.JoinedTeam", -1); }
			private set { PlayerPrefs.SetInt("League.JoinedTeam", value); }
		}

		public static int GetLeagueTeamId()
		{
			return LeagueJoinedTeamId;
		}

		/// <summary>The team applied for; -1 when no join process runs.</summary>
		public static int LeagueJoinRequestedTeamId
		{
			get { return PlayerPrefs.GetInt("League.RequestedTeam", -1); }
			private set { PlayerPrefs.SetInt("League.RequestedTeam", value); }
		}

		public static bool LeagueJoinProcessStarted
		{
			get { return LeagueJoinRequestedTeamId != -1; }
		}

		public static void StartJoinTeamPeriode(int teamId)
		{
			LeagueJoinRequestedTeamId = teamId;
			PlayerPrefs.SetInt("League.RequestedAt", Now);
		}

		/// <summary>True once LeagueJoinTeamLocalDelayInSeconds have passed since the application, while not in a team.</summary>
		public static bool CanPlayerJoinTeam()
		{
			return LeagueJoinProcessStarted && LeagueJoinedTeamId == -1 &&
				Now - PlayerPrefs.GetInt("League.RequestedAt", 0) >= Balancing.Instance.LeagueJoinTeamLocalDelayInSeconds;
		}

		/// <summary>The backend's answer to the join: in the requested team, or not; the join process ends either way.</summary>
		public static void SetJoinResult(bool joined)
		{
			if (joined)
				LeagueJoinedTeamId = LeagueJoinRequestedTeamId;
			LeagueJoinRequestedTeamId = -1;
		}

		/// <summary>The first slots, as many as invites were rewarded, are Rewarded; a slot set Checking stays
		/// so for LeagueInviteCardCheckingLockedInMinutes, then it is Open again.</summary>
		public static InviteState GetInviteSlotState(int slot)
		{
			if (slot < GetRewardedLeagueInvites())
				return InviteState.Rewarded;
			if (PlayerPrefs.GetInt("League.Invite" + slot, 0) == (int)InviteState.Checking &&
				Now - PlayerPrefs.GetInt("League.InviteAt" + slot, 0) < Balancing.Instance.LeagueInviteCardCheckingLockedInMinutes * 60)
				return InviteState.Checking;
			return InviteState.Open;
		}

		public static void SetInviteSlotState(InviteState state, int slot)
		{
			PlayerPrefs.SetInt("League.Invite" + slot, (int)state);
			PlayerPrefs.SetInt("League.InviteAt" + slot, Now);
		}

		public static bool GetWelcomeModuleSeenState(Phase phase)
		{
			return PlayerPrefs.GetInt("League.WelcomeSeen." + phase, 0) == 1;
		}

		public static void SetWelcomeModulSeenState(Phase phase, bool seen)
		{
			PlayerPrefs.SetInt("League.WelcomeSeen." + phase, seen ? 1 : 0);
		}

		public static bool IsPlayerIntroducedToLeague
		{
			get { return PlayerPrefs.GetInt("League.Introduced", 0) == 1; }
			set { PlayerPrefs.SetInt("League.Introduced", value ? 1 : 0); }
		}

		public static bool IsPlayerNotifiedAboutLeagueResult
		{
			get { return PlayerPrefs.GetInt("League.ResultNotified", 0) == 1; }
			set { PlayerPrefs.SetInt("League.ResultNotified", value ? 1 : 0); }
		}

		/// <summary>The teams' member counts and scores in Balancing.LeagueTeams were updated.</summary>
		public static void LeagueTeamsUpdated()
		{
			if (OnLeagueTeamsUpdated != null)
				OnLeagueTeamsUpdated();
		}

		public static void SetTopPlayers(LeaguePlayer ownPlayer, List<LeaguePlayer> players)
		{
			ownLeaguePlayer = ownPlayer;
			topPlayers = players;
			if (OnLeagueTopPlayersUpdated != null)
				OnLeagueTopPlayersUpdated();
		}

		/// <summary>The player's own entry of the backend's last answer.</summary>
		public static LeaguePlayer GetOwnLeaguePlayer()
		{
			return ownLeaguePlayer;
		}

		public static List<LeaguePlayer> GetTopPlayers()
		{
			return topPlayers;
		}
	}
}
