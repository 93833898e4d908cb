namespace TinyArmies
{
	/// <summary>
	/// Leaving the battle's room, and leaving it for a new one (Photon's OnLeftRoom then joins it).
	/// </summary>
	public partial class NetworkController
	{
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
	}
}
