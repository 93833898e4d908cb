// Stands in for Photon PUN's matchmaking: joining a random room. The offline client's room is always at
// hand, so the join succeeds at once and OnJoinedRoom is sent to every enabled script, as PUN does.
using UnityEngine;

public static partial class PhotonNetwork
{
	public static bool JoinRandomRoom()
	{
		inRoom = true;
		Debug.Log("Photon: joined a room");
		EngineHost.Broadcast("OnJoinedRoom");
		return true;
	}
}
