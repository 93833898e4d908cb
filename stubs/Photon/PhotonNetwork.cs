// Stands in for Photon PUN (the game server's networking) as a single client in offline mode: the
// local player is alone in its room and is the master client, and RPCs are delivered inside the
// process at once. A view with the same viewID on another object stands for that view's copy on a
// second client that the host side builds. The state is cleared on EngineHost.OnReset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient }

/// <summary>Marks the methods an RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
	public readonly int ID;
	public readonly string UserId;
	public string NickName = string.Empty;
	public readonly ExitGames.Client.Photon.Hashtable CustomProperties = new ExitGames.Client.Photon.Hashtable();

	public PhotonPlayer(int id, string userId)
	{
		ID = id;
		UserId = userId;
	}

	/// <summary>The player in the room with that id; null when there is none (a bot).</summary>
	public static PhotonPlayer Find(int ID)
	{
		return Array.Find(PhotonNetwork.playerList, p => p.ID == ID);
	}

	/// <summary>Sets the player's properties; the other clients see them (the clients in this process share the player).</summary>
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet)
	{
		foreach (var property in propertiesToSet) CustomProperties[property.Key] = property.Value;
	}
}

public static partial class PhotonNetwork
{
	internal static readonly List<PhotonView> views = new List<PhotonView>();
	private static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	private static PhotonPlayer masterClient;

	static PhotonNetwork()
	{
		EngineHost.OnReset += Reset;
		Reset();
	}

	/// <summary>A fresh offline client: player 1 (with a new user id), the master, in no room until it joins one;
	/// no region pings, no connection, a new peer.</summary>
	private static void Reset()
	{
		views.Clear();
		players.Clear();
		player = new PhotonPlayer(1, Guid.NewGuid().ToString());
		players.Add(player);
		masterClient = player;
		inRoom = false;
		RegionPings.Clear();
		Disconnect();
		networkingPeer = new ExitGames.Client.Photon.PhotonPeer();
	}

	public static PhotonPlayer player { get; private set; }
	public static PhotonPlayer[] playerList { get { return players.ToArray(); } }
	public static bool isMasterClient { get { return masterClient == player; } }
	public static bool inRoom { get; private set; }

	/// <summary>The server clock in milliseconds: the engine's simulated time.</summary>
	public static int ServerTimestamp { get { return (int)Math.Round(Time.realtimeSinceStartup * 1000.0); } }

	/// <summary>Calls the [PunRPC] methods of that name on the components of the view's object: All
	/// here at once and on the other clients' copies, Others on the copies only, MasterClient here
	/// when this client is the master, else on the copies (the other client being the master). What
	/// leaves this client and what reaches a copy is counted by networkingPeer.</summary>
	public static void RPC(PhotonView view, string methodName, PhotonTargets target, bool encrypt, params object[] parameters)
	{
		if (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient))
			Deliver(view, methodName, parameters);
		if (target == PhotonTargets.MasterClient && isMasterClient) return;
		networkingPeer.Count(false, methodName, parameters);
		foreach (var copy in views.ToArray())
			if (copy != view && copy != null && copy.viewID == view.viewID)
			{
				networkingPeer.Count(true, methodName, parameters);
				Deliver(copy, methodName, parameters);
			}
	}

	private static void Deliver(PhotonView view, string methodName, object[] parameters)
	{
		bool received = false;
		foreach (var mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			for (var t = mb.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == methodName && x.IsDefined(typeof(PunRPC)) && x.GetParameters().Length == parameters.Length);
				if (m == null) continue;
				m.Invoke(mb, parameters);
				received = true;
				break;
			}
		if (!received)
			UnityEngine.Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC] attribute.");
	}
}
