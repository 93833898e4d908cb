// Stands in for Photon PUN's rooms: joining a random or a named room, and leaving it. The offline client's
// room is always at hand, so each call succeeds at once and PUN's OnJoinedRoom (or OnLeftRoom) is sent to
// every enabled script, as PUN does.
using UnityEngine;

public static partial class PhotonNetwork
{
	public static bool JoinRandomRoom() { return Join("a room"); }

	public static bool JoinRoom(string roomName) { return Join("room " + roomName); }

	public static bool LeaveRoom()
	{
		inRoom = false;
		Debug.Log("Photon: left the room");
		EngineHost.Broadcast("OnLeftRoom");
		return true;
	}

	static bool Join(string room)
	{
		inRoom = true;
		Debug.Log("Photon: joined " + room);
		EngineHost.Broadcast("OnJoinedRoom");
		return true;
	}
}
