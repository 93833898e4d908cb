/*
 * Drives a network-simulation panel. Every frame it shows the Photon peer's round-trip time and
 * reads the package-count slider that GetDummyPackageCount reports. Only while simulation is on,
 * it also copies the lag, jitter and loss sliders into the peer's simulation settings for both
 * directions. The peer is taken from PhotonNetwork in OnEnable, so Update and ActionSimulateToggle
 * rely on that having run first.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace TinyArmies
{
    public class NetworkSimUI : MonoBehaviour
    {
        public static NetworkSimUI Instance;

        public Text TextRtt;
        public Text TextLag;
        public Slider SliderLag;
        public Text TextJit;
        public Slider SliderJit;
        public Text TextLoss;
        public Slider SliderLoss;

        public Text DummyPackageCountText;
        public Slider DummyPackageCountSlider;

        private int dummyPackageCount;

        public void ActionSimulateToggle(bool toogle)
        {
            Peer.IsSimulationEnabled = toogle;
        }

        public PhotonPeer Peer { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnEnable()
        {
            this.Peer = PhotonNetwork.networkingPeer;
        }

        private void Update()
        {
            TextRtt.text = String.Format("Rtt:{0,4} +/-{1,3}", Peer.RoundTripTime, Peer.RoundTripTimeVariance);

            // The cast truncates the slider's float, so 12.7 becomes 12, and GetDummyPackageCount
            // returns this value as of the last Update.
            dummyPackageCount = (int)DummyPackageCountSlider.value;
            DummyPackageCountText.text = "Swarm Packages (a 27 Byte): " + dummyPackageCount;

            if (!Peer.IsSimulationEnabled)
            {
                return;
            }

            float val = SliderLag.value;
            TextLag.text = "Lag : " + val;
            // The label shows the raw float while the setting gets the truncated int, and the same
            // value is written to both the incoming and the outgoing side.
            this.Peer.NetworkSimulationSettings.IncomingLag = (int)val;
            this.Peer.NetworkSimulationSettings.OutgoingLag = (int)val;

            val = SliderJit.value;
            TextJit.text = "Jit : " + val;
            this.Peer.NetworkSimulationSettings.IncomingJitter = (int)val;
            this.Peer.NetworkSimulationSettings.OutgoingJitter = (int)val;

            val = SliderLoss.value;
            TextLoss.text = "Loss : " + val;
            this.Peer.NetworkSimulationSettings.IncomingLossPercentage = (int)val;
            this.Peer.NetworkSimulationSettings.OutgoingLossPercentage = (int)val;
        }

        public int GetDummyPackageCount()
        {
            return dummyPackageCount;
        }
    }
}
