/*
 * Refreshes a traffic-stats panel about once per second from the Photon peer's statistics, which
 * OnEnable switches on. Byte rates come from the change in cumulative packet bytes since the
 * previous refresh, kept in lastBytesIn and lastBytesOut. The session clock restarts on every
 * frame the client is outside a room. SwitchToHost lets a client take over as master client and
 * then raises the static OnSwitchToHost event.
 */
using System;
using UnityEngine;
using ExitGames.Client.Photon;
using TinyArmies.SwarmLogic;
using UnityEngine.UI;

namespace TinyArmies
{
    /// <summary>
    /// Shows most used traffic stats.
    /// </summary>
    public class NetworkStats : MonoBehaviour
    {
        public delegate void OnSwitchToHostHandler();

        public static event OnSwitchToHostHandler OnSwitchToHost;

        public static NetworkStats Instance;

        public Text Total;
        public Text Time;
        public Text Messages;

        public Text Incoming;
        public Text Outcoming;

        public Text MasterClientText;
        public Text ClientAmountText;

        public Text TimeText;

        float lastTime = 0.0f;

        int lastBytesIn = 0;
        int lastBytesOut = 0;

        bool isConnected = false;

        DateTime startTime = DateTime.Now;

        void OnEnable()
        {
            Instance = this;

            PhotonNetwork.networkingPeer.TrafficStatsEnabled = true;

            this.lastTime = UnityEngine.Time.time;
        }

        public void Update()
        {

            if (!PhotonNetwork.inRoom)
            {
                // Because this resets on every frame outside a room, the shown session time counts
                // from the moment the room was joined.
                startTime = System.DateTime.Now;
            }

            // Limits the refresh to once per second. lastTime only moves forward inside the stats
            // branch, so while the game-level stats object is null this check passes on every
            // frame.
            if (UnityEngine.Time.time < this.lastTime + 1.0f)
            {
                return;
            }

            TrafficStatsGameLevel gls = PhotonNetwork.networkingPeer.TrafficStatsGameLevel;
            if (gls != null)
            {
                long timeSum = PhotonNetwork.networkingPeer.TrafficStatsElapsedMs / 1000;
                if (timeSum == 0)
                    timeSum = 1;

                Total.text = "Out " + gls.TotalOutgoingMessageCount + " In: " + gls.TotalIncomingMessageCount + " Sum:" + gls.TotalMessageCount;

                int packSumIn = PhotonNetwork.networkingPeer.TrafficStatsIncoming.TotalPacketCount;
                int packSumOut = PhotonNetwork.networkingPeer.TrafficStatsOutgoing.TotalPacketCount;


                // This is the difference between cumulative byte totals since the last refresh,
                // which is at least one second old. For example, totals of 51200 now and 50000
                // before show 1200 Bytes/s.
                float bpsIn = PhotonNetwork.networkingPeer.TrafficStatsIncoming.TotalPacketBytes - this.lastBytesIn;
                this.lastBytesIn = PhotonNetwork.networkingPeer.TrafficStatsIncoming.TotalPacketBytes;

                float bpsOut = PhotonNetwork.networkingPeer.TrafficStatsOutgoing.TotalPacketBytes - this.lastBytesOut;
                this.lastBytesOut = PhotonNetwork.networkingPeer.TrafficStatsOutgoing.TotalPacketBytes;

                Messages.text = "Packages Out:" + packSumOut + " In :" + packSumIn;

                // Integer division gives whole kilobytes, so 51200 bytes shows as 50kB.
                Incoming.text = "Bytes In: " + lastBytesIn / 1024 + "kB ->  " + bpsIn.ToString("F1") + "Bytes/s";
                Outcoming.text = "Bytes Out: " + lastBytesOut / 1024 + "kB -> " + bpsOut.ToString("F1") + "Bytes/s";

                MasterClientText.text = PhotonNetwork.isMasterClient? "Status: Host" : "Status: Client";
                ClientAmountText.text = "Clients: " + PhotonNetwork.playerList.Length;

                TimeSpan sessionTime = DateTime.Now.Subtract(startTime);

                TimeText.text = "Time: " + sessionTime.Hours + "h : " + sessionTime.Minutes + "m : " +sessionTime.Seconds + "s";

                this.lastTime = UnityEngine.Time.time;

                if (SwarmsController.Instance)
                {
                    Time.text = " Collisions: ";
                    
                }
            }
        }

        public void SwitchToHost()
        {
            // Does nothing when this client is already host. Otherwise it makes the local player
            // master client and then notifies any subscribers of OnSwitchToHost.
            if (PhotonNetwork.isMasterClient)
                return;

            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
            if (OnSwitchToHost != null)
            {
                OnSwitchToHost();
            }
        }
    }
}
