// Stands in for the Google Play plug-in's sign-in (GooglePlayConnection) and saved games
// (GooglePlaySavedGamesManager, GP_Snapshot and the results). Signing in answers in the next frame and
// succeeds unless there is no internet. Snapshots are kept by name in one JSON file (CloudFile) that every run and every device on
// this machine share; the device is SystemInfo.deviceUniqueIdentifier. A save over a snapshot that
// another device has written since this device last loaded or saved it is a conflict, which the next
// load reports; resolving it keeps the chosen snapshot and loads it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SA.Common.Pattern;
using UnityEngine;

public enum GPConnectionState { STATE_CONNECTED }

public enum GP_ConnectionResultCode { SUCCESS, NETWORK_ERROR }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static event Action<GPConnectionState> ActionConnectionStateChanged;

	/// <summary>The events' subscribers go with the engine's objects on EngineHost.Reset.</summary>
	static GooglePlayConnection() { EngineHost.OnReset += () => { ActionConnectionResultReceived = null; ActionConnectionStateChanged = null; }; }

	public bool IsConnected { get; private set; }

	public void Connect()
	{
		StartCoroutine(SignIn());
	}

	IEnumerator SignIn()
	{
		yield return null;
		if (IsConnected) yield break;
		var result = new GooglePlayConnectionResult();
		if (Application.internetReachability == NetworkReachability.NotReachable) result.code = GP_ConnectionResultCode.NETWORK_ERROR;
		IsConnected = result.IsSuccess;
		Debug.Log("GooglePlay: sign-in " + result.code);
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(result);
		if (IsConnected && ActionConnectionStateChanged != null) ActionConnectionStateChanged(GPConnectionState.STATE_CONNECTED);
	}
}

public class GP_SnapshotMeta
{
	public long TotalPlayedTime;
}

public class GP_Snapshot
{
	public string stringData;
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}

public class GP_SpanshotLoadResult
{
	public bool IsSucceeded;
	public GP_Snapshot Snapshot;
	public string Message;
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;
	internal string Name;

	public void Resolve(GP_Snapshot snapshot) { GooglePlaySavedGamesManager.Instance.Resolve(Name, snapshot); }
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	/// <summary>Setting: the cloud's file, shared by the runs and devices on this machine.</summary>
	public static string CloudFile = Path.Combine(Path.GetTempPath(), "google-play-saved-games.json");

	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;
	public static event Action<GP_SnapshotConflict> ActionConflict;
	static GooglePlaySavedGamesManager() { EngineHost.OnReset += () => { ActionGameSaveLoaded = null; ActionGameSaveResult = null; ActionConflict = null; }; }

	/// <summary>A name's snapshot, the one in conflict with it, and the version each device saw last.</summary>
	class Entry
	{
		public int Version;
		public GP_Snapshot Head, Conflicting;
		public Dictionary<string, int> Seen = new Dictionary<string, int>();
	}

	static string Device { get { return SystemInfo.deviceUniqueIdentifier; } }

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string data, long playedTime)
	{
		var all = Read();
		Entry entry;
		if (!all.TryGetValue(name, out entry)) all[name] = entry = new Entry();
		var snapshot = new GP_Snapshot { stringData = data, meta = new GP_SnapshotMeta { TotalPlayedTime = playedTime } };
		int seen;
		entry.Seen.TryGetValue(Device, out seen);
		string message = "Snapshot " + name + " saved";
		if (!GooglePlayConnection.Instance.IsConnected)
			message = "Not signed in";
		else if (entry.Version > seen)
		{
			entry.Conflicting = snapshot;
			message = "Snapshot " + name + " is in conflict with another device's";
		}
		else
			Keep(entry, snapshot);
		Write(all);
		Debug.Log("GooglePlay: " + message);
		if (ActionGameSaveResult != null) ActionGameSaveResult(new GP_SpanshotLoadResult { IsSucceeded = GooglePlayConnection.Instance.IsConnected, Snapshot = snapshot, Message = message });
	}

	public void LoadSpanshotByName(string name)
	{
		var all = Read();
		Entry entry;
		var result = new GP_SpanshotLoadResult { Message = "No snapshot " + name };
		if (!GooglePlayConnection.Instance.IsConnected)
			result.Message = "Not signed in";
		else if (all.TryGetValue(name, out entry) && entry.Head != null)
		{
			if (entry.Conflicting != null)
			{
				if (ActionConflict != null) ActionConflict(new GP_SnapshotConflict { Name = name, Snapshot = entry.Head, ConflictingSnapshot = entry.Conflicting });
				return;
			}
			entry.Seen[Device] = entry.Version;
			Write(all);
			result = new GP_SpanshotLoadResult { IsSucceeded = true, Snapshot = entry.Head, Message = "Snapshot " + name + " loaded" };
		}
		if (ActionGameSaveLoaded != null) ActionGameSaveLoaded(result);
	}

	internal void Resolve(string name, GP_Snapshot chosen)
	{
		var all = Read();
		Keep(all[name], chosen);
		all[name].Conflicting = null;
		Write(all);
		if (ActionGameSaveLoaded != null) ActionGameSaveLoaded(new GP_SpanshotLoadResult { IsSucceeded = true, Snapshot = chosen, Message = "Conflict of " + name + " resolved" });
	}

	static void Keep(Entry entry, GP_Snapshot snapshot)
	{
		entry.Head = snapshot;
		entry.Version++;
		entry.Seen[Device] = entry.Version;
	}

	static Dictionary<string, Entry> Read()
	{
		return File.Exists(CloudFile) ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(CloudFile)) : new Dictionary<string, Entry>();
	}

	static void Write(Dictionary<string, Entry> all) { File.WriteAllText(CloudFile, JsonConvert.SerializeObject(all)); }
}
