// Stands in for Photon PUN's connection to a cloud region (CloudRegionCode, PhotonNetwork's connect calls
// and GetPing). The host sets each region's round trip time in RegionPings; a region without one
// answers at once, like a server on this machine. The best cloud server is the region with the
// lowest ping.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum CloudRegionCode { eu, us, asia, jp, none }

public static partial class PhotonNetwork
{
	/// <summary>Setting: the round trip time in ms to each region; cleared by EngineHost.Reset.</summary>
	public static readonly Dictionary<CloudRegionCode, int> RegionPings = new Dictionary<CloudRegionCode, int>();

	public static bool connected { get; private set; }
	public static CloudRegionCode CloudRegion { get; private set; } = CloudRegionCode.none;

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		connected = true;
		CloudRegion = region;
		Debug.Log("Photon: connected to region " + region + ", game version " + gameVersion);
		return true;
	}

	public static bool ConnectToBestCloudServer(string gameVersion)
	{
		var regions = Enum.GetValues(typeof(CloudRegionCode)).Cast<CloudRegionCode>().Where(r => r != CloudRegionCode.none);
		return ConnectToRegion(regions.OrderBy(Ping).First(), gameVersion);
	}

	public static void Disconnect()
	{
		connected = false;
		CloudRegion = CloudRegionCode.none;
	}

	public static int GetPing() { return connected ? Ping(CloudRegion) : 0; }

	static int Ping(CloudRegionCode region)
	{
		int ms;
		return RegionPings.TryGetValue(region, out ms) ? ms : 0;
	}
}
