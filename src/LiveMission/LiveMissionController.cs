/*
 * The master client picks missions round-robin from liveMissions, builds each through
 * BeginLiveMission and sends its type, duration, target and serialized state to the other clients,
 * which build the same mission type and load that state. currentLiveMission and nextStartTimeStamp
 * drive Tick: a running mission counts down to its EndTimeStamp, and no mission means the
 * cool-down counts to nextStartTimeStamp. A mission ends only through ReceiveLiveMissionFinished,
 * which every client runs. That handler drops the mission and restarts the cool-down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TinyArmies.SwarmLogic;

namespace TinyArmies.LiveMission
{
    /// <summary>
    /// Runs the live missions of a battle. The master client starts the missions of its list in turn,
    /// each Balancing.LiveMissionDelayBetweenMissions seconds after the last one ended, ends them at their
    /// end time, and sends start, state and end to the other clients; every client ticks the timer each second.
    /// </summary>
    public class LiveMissionController : Photon.MonoBehaviour
    {
        public static LiveMissionController Instance;

        public delegate void OnLiveMissionStartedHandler(LiveMissionData liveMissionData);
        public static event OnLiveMissionStartedHandler OnLiveMissionStarted;

        public delegate void OnLiveMissionFinishedHandler(string winnerName, int winnerId);
        public static event OnLiveMissionFinishedHandler OnLiveMissionFinished;

        /// <summary>
        /// Time left of the running mission, or during the cool-down (cooldown true) until the next one.
        /// </summary>
        public delegate void OnLiveMissionTimerTickedHandler(TimeSpan timeLeft, bool cooldown);
        public static event OnLiveMissionTimerTickedHandler OnLiveMissionTimerTicked;

        [SerializeField]
        private List<LiveMissionData> liveMissions = new List<LiveMissionData>();

        private LiveMission currentLiveMission;
        /// <summary>
        /// Only ever increases; the modulo in Tick turns it into a list position, so with three
        /// missions the values 0, 1, 2, 3 pick entries 0, 1, 2, 0.
        /// </summary>
        private int nextLiveMissionIndex;
        /// <summary>
        /// Photon server time in milliseconds, so it compares directly with
        /// PhotonNetwork.ServerTimestamp on every client.
        /// </summary>
        private int nextStartTimeStamp;

        private void Awake()
        {
            Instance = this;
        }

        private IEnumerator Start()
        {
            // The delay is in seconds and the timestamp in milliseconds; a delay of 30 puts the
            // first start 30000 ms ahead.
            nextStartTimeStamp = PhotonNetwork.ServerTimestamp + Balancing.Instance.LiveMissionDelayBetweenMissions * 1000;
            while (true)
            {
                yield return new WaitForSeconds(1f);
                Tick();
            }
        }

        private void Tick()
        {
            int now = PhotonNetwork.ServerTimestamp;
            if (PhotonNetwork.isMasterClient)
            {
                if (currentLiveMission == null && liveMissions.Count > 0 && now >= nextStartTimeStamp)
                {
                    // Advancing the index before the RPC means a mission that ends leads to the
                    // next list entry, not a repeat.
                    LiveMissionData data = liveMissions[nextLiveMissionIndex++ % liveMissions.Count];
                    BeginLiveMission(data, true);
                    // The state is serialized after BeginLiveMission, so the other clients receive
                    // the freshly started mission's state.
                    PhotonNetwork.RPC(photonView, "ReceiveLiveMissionStarted", PhotonTargets.Others, false,
                                      (byte)data.LiveMissionType, data.DurationInSeconds, data.TargetValue, currentLiveMission.SerializeLiveMission());
                }
                else if (currentLiveMission != null && now >= currentLiveMission.EndTimeStamp)
                {
                    // Only the master ends missions by time; the other clients clear theirs when
                    // ReceiveLiveMissionFinished arrives.
                    currentLiveMission.StopLiveMission();
                }
                else if (currentLiveMission != null)
                {
                    // While a mission runs, the master pushes its state each second; clients
                    // without a running mission ignore it.
                    PhotonNetwork.RPC(photonView, "ReceiveLiveMissionState", PhotonTargets.Others, false, currentLiveMission.SerializeLiveMission());
                }
            }

            if (OnLiveMissionTimerTicked != null)
            {
                int end = currentLiveMission != null ? currentLiveMission.EndTimeStamp : nextStartTimeStamp;
                // Math.Max clamps an overdue end to zero, so an end 4500 ms ahead gives 4.5 s and
                // one 200 ms past gives 0. The flag is true while no mission runs.
                OnLiveMissionTimerTicked(TimeSpan.FromMilliseconds(Math.Max(0, end - now)), currentLiveMission == null);
            }
        }

        private void BeginLiveMission(LiveMissionData data, bool setEndTime)
        {
            switch (data.LiveMissionType)
            {
                case LiveMissionType.ArrowFestival: currentLiveMission = new LiveMissionArrowFestival(); break;
                case LiveMissionType.CampRace: currentLiveMission = new LiveMissionCampRace(); break;
                // Types without a subclass of their own run the base LiveMission.
                default: currentLiveMission = new LiveMission(); break;
            }
            currentLiveMission.InitLiveMission(data, this);
            // Only the master passes true; clients get false and then load the master's state.
            currentLiveMission.StartLiveMission(setEndTime);
            if (OnLiveMissionStarted != null)
            {
                OnLiveMissionStarted(data);
            }
        }

        public LiveMissionType GetCurrentLiveMissionType()
        {
            return currentLiveMission != null ? currentLiveMission.LiveMissionType : LiveMissionType.None;
        }

        /// <summary>
        /// Called by the mission when it ends (winnerId -1: none won); the master ends it on every client.
        /// </summary>
        public void FinishLiveMission(int winnerId)
        {
            if (currentLiveMission != null && PhotonNetwork.isMasterClient)
            {
                // PhotonTargets.All makes the master run the handler too, which clears its own
                // mission and restarts its cool-down.
                PhotonNetwork.RPC(photonView, "ReceiveLiveMissionFinished", PhotonTargets.All, false, winnerId);
            }
        }

        /// <summary>
        /// Every client scores the capture, so the capturing client also marks the camp as taken.
        /// </summary>
        public void SendOnLiveMissionCampRaceConquerEvent(LiveMissionType liveMissionType, int conquererId, int conqueredPhotonID)
        {
            // Sent to All, the sender included, so the capture is scored once on each client
            // through the RPC.
            PhotonNetwork.RPC(photonView, "ReceiveLiveMissionCampRaceConquerEvent", PhotonTargets.All, false, (byte)liveMissionType, conquererId, conqueredPhotonID);
        }

        #region RPCs

        [PunRPC]
        private void ReceiveLiveMissionStarted(byte liveMissionType, int durationInSeconds, int targetValue, byte[] state)
        {
            // The data is rebuilt from the three fields the master sent, so clients need no copy
            // of the master's list.
            BeginLiveMission(new LiveMissionData { LiveMissionType = (LiveMissionType)liveMissionType, DurationInSeconds = durationInSeconds, TargetValue = targetValue }, false);
            currentLiveMission.DeserializeLiveMission(state);
        }

        [PunRPC]
        private void ReceiveLiveMissionState(byte[] state)
        {
            if (currentLiveMission != null)
            {
                currentLiveMission.DeserializeLiveMission(state);
            }
        }

        [PunRPC]
        private void ReceiveLiveMissionFinished(int winnerId)
        {
            // A finish that arrives with no running mission changes nothing, not even the
            // cool-down.
            if (currentLiveMission == null)
            {
                return;
            }
            currentLiveMission.Destroy();
            currentLiveMission = null;
            // Each client restarts the cool-down from the server time at which the message
            // arrived.
            nextStartTimeStamp = PhotonNetwork.ServerTimestamp + Balancing.Instance.LiveMissionDelayBetweenMissions * 1000;
            PhotonPlayer winner = PhotonPlayer.Find(winnerId);
            if (OnLiveMissionFinished != null)
            {
                // An id that matches no Photon player, such as -1 for no winner, gives an empty
                // name.
                OnLiveMissionFinished(winner != null ? winner.NickName : string.Empty, winnerId);
            }
        }

        [PunRPC]
        private void ReceiveLiveMissionCampRaceConquerEvent(byte liveMissionType, int conquererId, int conqueredPhotonID)
        {
            LiveMissionCampRace campRace = currentLiveMission as LiveMissionCampRace;
            // The message is dropped unless a camp race of the sent type is running.
            if (campRace != null && campRace.LiveMissionType == (LiveMissionType)liveMissionType)
            {
                campRace.AddConqueredMercenaryCamp(conquererId, conqueredPhotonID);
            }
        }

        #endregion
    }
}
