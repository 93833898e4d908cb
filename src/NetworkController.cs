using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TinyArmies
{
	/// <summary>
	/// Talks to Photon: connects to the player's preferred region or else the best one, joins a battle
	/// and leaves its room (Photon's OnLeftRoom then joins a new one), tells when a match has started
	/// (Photon's OnJoinedRoom), and measures the frames per second on the engine clock.
	/// </summary>
	public class NetworkController : MonoBehaviour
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
			CloudRegionCode region = OptionController.Instance != null ? OptionController.Instance.PreferedRegion : CloudRegionCode.none;
			if (region == CloudRegionCode.none)
				PhotonNetwork.ConnectToBestCloudServer(GameVersion);
			else
				PhotonNetwork.ConnectToRegion(region, GameVersion);
		}

		/// <summary>The play scenes, each named as its scene. The prototype scene is last: the level list
		/// leaves it out, so the list's index is the scene's value.</summary>
		public enum PlayScene { Grassland_scene, Desert_scene, Winter_scene, SwarmPrototype_scene }

		public PlayScene CurrentPlayScene { get; set; }

		/// <summary>Loads the current play scene, then joins a room on Photon (OnJoinedRoom starts the match),
		/// leaving the room of a finished match first.</summary>
		public void JoinBattle()
		{
			StartCoroutine(LoadPlaySceneAndJoin());
		}

		private IEnumerator LoadPlaySceneAndJoin()
		{
			yield return SceneManager.LoadSceneAsync(CurrentPlayScene.ToString());
			if (PhotonNetwork.inRoom)
			{
				LeaveAndJoinNewRoom(string.Empty);
				yield break;
			}
			if (OnPrepareToConnectToRoom != null) OnPrepareToConnectToRoom();
			PhotonNetwork.JoinRandomRoom();
		}

		public delegate void OnPrepareToConnectToRoomHandler();

		/// <summary>Raised just before a new room is joined.</summary>
		public static event OnPrepareToConnectToRoomHandler OnPrepareToConnectToRoom;

		/// <summary>Set while the player's own leave is under way; a leave not asked for is not followed by a join.</summary>
		public bool IsActiveLeaveRoom { get; set; }

		/// <summary>The connection to Photon is gone.</summary>
		public bool IsConnectionLost { get { return !PhotonNetwork.connected; } }

		private string roomToJoin;

		public void LeaveRoom()
		{
			PhotonNetwork.LeaveRoom();
		}

		/// <summary>Leaves the room, then joins the named room, or a random one for an empty name.</summary>
		public void LeaveAndJoinNewRoom(string roomName)
		{
			roomToJoin = roomName;
			IsActiveLeaveRoom = true;
			LeaveRoom();
		}

		void OnLeftRoom()
		{
			if (!IsActiveLeaveRoom) return;
			IsActiveLeaveRoom = false;
			string room = roomToJoin;
			roomToJoin = null;
			if (room == null) return;
			if (OnPrepareToConnectToRoom != null) OnPrepareToConnectToRoom();
			if (room.Length == 0) PhotonNetwork.JoinRandomRoom();
			else PhotonNetwork.JoinRoom(room);
		}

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

		/// <summary>A player in a league team tells the room its team ("Team", the team's id).</summary>
		void OnJoinedRoom()
		{
			if (LeagueController.LeagueJoinedTeamId != -1)
				PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "Team", LeagueController.LeagueJoinedTeamId } });
			if (OnMatchStated != null) OnMatchStated();
		}
	}
}
