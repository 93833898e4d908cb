// Stands in for Photon PUN's PhotonView and Photon.MonoBehaviour: a networked object's id and owner,
// and the script base that reaches the view on its object.

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;

	/// <summary>The owning player's ID; 0 for a scene object, which the master client controls.</summary>
	public int ownerId;

	public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

	private void Awake() { PhotonNetwork.views.Add(this); }

	private void OnDestroy() { PhotonNetwork.views.Remove(this); }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

namespace ExitGames.Client.Photon
{
	/// <summary>The key/value table of a player's custom properties.</summary>
	public class Hashtable : System.Collections.Generic.Dictionary<object, object> { }
}
