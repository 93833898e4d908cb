using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// Talks to Photon: connects to the player's preferred region or else the best one, tells when a
	/// match has started (Photon's OnJoinedRoom), and measures the frames per second on the engine clock.
	/// </summary>
	public partial class NetworkController : MonoBehaviour
	{
		public static NetworkController Instance;

		public delegate void OnMatchStatedHandler();
		public static event OnMatchStatedHandler OnMatchStated;

		public string GameVersion = "1.0";

		/// <summary>Frames per second over the last full second.</summary>
		public float Fps { get; private set; }
		int framesCounted;
		float countingSince;

		/// <summary>Connects to Photon. A present connection is dropped first on reconnect, else kept.</summary>
		public void ConnectToPhoton(bool reconnect)
		{
			if (PhotonNetwork.connected)
			{
				if (!reconnect) return;
				PhotonNetwork.Disconnect();
			}
			CloudRegionCode region = CloudRegionCode.none;
			GetPreferedRegion(ref region);
			if (region == CloudRegionCode.none)
				PhotonNetwork.ConnectToBestCloudServer(GameVersion);
			else
				PhotonNetwork.ConnectToRegion(region, GameVersion);
		}

		/// <summary>The options' region, in OptionLinks.cs (compiled in with OptionController.cs).</summary>
		partial void GetPreferedRegion(ref CloudRegionCode region);

		void Awake()
		{
			Instance = this;
		}

		void Start()
		{
			ConnectToPhoton(false);
		}

		void Update()
		{
			framesCounted++;
			float elapsed = Time.realtimeSinceStartup - countingSince;
			if (elapsed >= 1f)
			{
				Fps = framesCounted / elapsed;
				framesCounted = 0;
				countingSince = Time.realtimeSinceStartup;
			}
		}

		void OnJoinedRoom()
		{
			if (OnMatchStated != null) OnMatchStated();
		}
	}
}
