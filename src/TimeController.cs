using System;
using System.Collections;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// The game's clock: a one-second tick for the screens, the battle timer that runs from the start
	/// of a match until its round ends, it is cancelled or StopBattleTimer, and the server's UTC time once
	/// the backend has told it.
	/// </summary>
	public class TimeController : MonoBehaviour
	{
		public static TimeController Instance;

		public delegate void OnTickActionHandler();
		public static event OnTickActionHandler OnTickAction;
		public delegate void OnTimeIsRunningHandler(bool isRunning);
		public static event OnTimeIsRunningHandler OnTimeIsRunning;

		public bool ServerTimeIsAvailable { get; private set; }
		DateTime serverUtcTime;
		float serverTimeReceivedAt;

		/// <summary>The server's time told last, moved on by the time passed since.</summary>
		public DateTime CurrentServerUTCTime
		{
			get { return serverUtcTime.AddSeconds(Time.realtimeSinceStartup - serverTimeReceivedAt); }
		}

		public static DateTime GetServerOrLocalUtcTime()
		{
			return Instance != null && Instance.ServerTimeIsAvailable ? Instance.CurrentServerUTCTime : DateTime.UtcNow;
		}

		public void SetServerTime(DateTime utcTime)
		{
			serverUtcTime = utcTime;
			serverTimeReceivedAt = Time.realtimeSinceStartup;
			ServerTimeIsAvailable = true;
		}

		public void StopBattleTimer()
		{
			if (OnTimeIsRunning != null) OnTimeIsRunning(false);
		}

		void HandleOnMatchStated()
		{
			if (OnTimeIsRunning != null) OnTimeIsRunning(true);
		}

		void HandleOnRoundFinished(PhotonPlayer playerWhoWon) { StopBattleTimer(); }

		void HandleOnCancelGame(bool forceCancel) { StopBattleTimer(); }

		void Awake()
		{
			Instance = this;
		}

		void OnEnable()
		{
			NetworkController.OnMatchStated += HandleOnMatchStated;
			LeaderboardController.OnRoundFinished += HandleOnRoundFinished;
			GameController.OnCancelGame += HandleOnCancelGame;
			StartCoroutine(Tick());
		}

		void OnDisable()
		{
			NetworkController.OnMatchStated -= HandleOnMatchStated;
			LeaderboardController.OnRoundFinished -= HandleOnRoundFinished;
			GameController.OnCancelGame -= HandleOnCancelGame;
		}

		IEnumerator Tick()
		{
			WaitForSeconds second = new WaitForSeconds(1f);
			while (true)
			{
				yield return second;
				if (OnTickAction != null) OnTickAction();
			}
		}
	}
}
