// Stands in for Photon PUN's leaving of a room and joining a named one. Offline both succeed at once:
// the client is out of (or in) its room and PUN's OnLeftRoom (or OnJoinedRoom) is sent to every
// enabled script.
using UnityEngine;

public static partial class PhotonNetwork
{
	public static bool LeaveRoom()
	{
		inRoom = false;
		Debug.Log("Photon: left the room");
		EngineHost.Broadcast("OnLeftRoom");
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		inRoom = true;
		Debug.Log("Photon: joined room " + roomName);
		EngineHost.Broadcast("OnJoinedRoom");
		return true;
	}
}
