// Stands in for ExitGames.Client.Photon's PhotonPeer (the connection under PUN: round-trip time, network
// simulation settings, traffic statistics) and for PUN's SetMasterClient. The peer counts the RPCs that
// PhotonNetwork really sends (one message and packet each) and delivers to the other clients' copies of a
// view (incoming), with their size in bytes. Its round-trip time is the region's ping plus, while the
// simulation is on, the simulated lag of both directions. Host entry: AddOtherPlayer.
using ExitGames.Client.Photon;
using UnityEngine;

public static partial class PhotonNetwork
{
	public static PhotonPeer networkingPeer { get; private set; }

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		masterClient = masterClientPlayer;
		return true;
	}

	/// <summary>Host entry: another client's player joins the room; the scripts hear OnPhotonPlayerConnected.</summary>
	public static PhotonPlayer AddOtherPlayer(int id)
	{
		var p = new PhotonPlayer(id, System.Guid.NewGuid().ToString());
		players.Add(p);
		EngineHost.Broadcast("OnPhotonPlayerConnected", p);
		return p;
	}
}

namespace ExitGames.Client.Photon
{
	public class NetworkSimulationSet
	{
		public int IncomingLag, OutgoingLag, IncomingJitter, OutgoingJitter, IncomingLossPercentage, OutgoingLossPercentage;
	}

	public class TrafficStats
	{
		public int TotalPacketCount, TotalPacketBytes;
	}

	public class TrafficStatsGameLevel
	{
		public int TotalOutgoingMessageCount, TotalIncomingMessageCount;
		public int TotalMessageCount { get { return TotalOutgoingMessageCount + TotalIncomingMessageCount; } }
	}

	public class PhotonPeer
	{
		private float statsStart;

		public bool IsSimulationEnabled { get; set; }
		public NetworkSimulationSet NetworkSimulationSettings { get; } = new NetworkSimulationSet();
		public int RoundTripTime { get { return PhotonNetwork.GetPing() + (IsSimulationEnabled ? NetworkSimulationSettings.IncomingLag + NetworkSimulationSettings.OutgoingLag : 0); } }
		public int RoundTripTimeVariance { get { return IsSimulationEnabled ? NetworkSimulationSettings.IncomingJitter + NetworkSimulationSettings.OutgoingJitter : 0; } }

		/// <summary>Turning the stats on the first time starts them from zero, timed on the engine's clock.</summary>
		public bool TrafficStatsEnabled
		{
			get { return TrafficStatsGameLevel != null; }
			set
			{
				if (!value || TrafficStatsEnabled) return;
				(TrafficStatsGameLevel, TrafficStatsIncoming, TrafficStatsOutgoing) = (new TrafficStatsGameLevel(), new TrafficStats(), new TrafficStats());
				statsStart = Time.realtimeSinceStartup;
			}
		}
		public long TrafficStatsElapsedMs { get { return TrafficStatsEnabled ? (long)((Time.realtimeSinceStartup - statsStart) * 1000) : 0; } }
		public TrafficStatsGameLevel TrafficStatsGameLevel { get; private set; }
		public TrafficStats TrafficStatsIncoming { get; private set; }
		public TrafficStats TrafficStatsOutgoing { get; private set; }

		/// <summary>One RPC message sent (outgoing) or delivered to another client: view id, method name and arguments.</summary>
		internal void Count(bool incoming, string methodName, object[] parameters)
		{
			if (!TrafficStatsEnabled) return;
			int bytes = 4 + 2 + methodName.Length;
			foreach (object p in parameters)
				bytes += p switch { byte[] b => 4 + b.Length, string s => 2 + s.Length, bool or byte => 1, Vector2 => 8, Vector3 => 12, double or long => 8, _ => 4 };
			TrafficStats stats = incoming ? TrafficStatsIncoming : TrafficStatsOutgoing;
			stats.TotalPacketCount++;
			stats.TotalPacketBytes += bytes;
			if (incoming) TrafficStatsGameLevel.TotalIncomingMessageCount++;
			else TrafficStatsGameLevel.TotalOutgoingMessageCount++;
		}
	}
}
