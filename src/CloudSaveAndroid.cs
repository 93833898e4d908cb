/*
 * Saves and restores the game as a Google Play saved-game snapshot on Android. SaveGame turns a
 * SaveGame into a JSON string and writes it under one fixed name. Loading is asynchronous:
 * RequestSaveGame asks for that snapshot, ActionGameSaveLoaded receives it, and LoadGame
 * deserializes it and hands it to SaveController. When the component is enabled on Android and the
 * CloudSave preference is 1, it connects, and reaching the connected state triggers a load
 * request. When two snapshots conflict, the one with more played time is kept.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using SA.Common.Pattern;

namespace TinyArmies
{
	public class CloudSaveAndroid : MonoBehaviour
	{
		/// <summary>
		/// SaveGame and RequestSaveGame share this name, so a load asks for the snapshot that a
		/// save wrote.
		/// </summary>
		const string SaveGameName = "TinyArmies";

		/// <summary>
		/// save game to the cloud
		/// </summary>
		public static void SaveGame(SaveGame saveGame)
		{
			// If either singleton is missing or there is no connection, the save ends with only a
			// log entry, and nothing is retried later.
			if (GooglePlaySavedGamesManager.Instance==null || GooglePlayConnection.Instance==null)
			{
				DebugController.Log("Cant save to cloud!");
				return;
			}

			if (!GooglePlayConnection.Instance.IsConnected)
			{
				DebugController.Log("IsConnected: false");
				return;
			}

			// If the asset is absent or is not a Texture2D, the as-cast yields null, and null is
			// passed on as the icon.
			Texture2D icon = Resources.Load("SaveGameIcon") as Texture2D;

			var stringData = saveGame.SerializeData().ToString();
			// The snapshot gets an empty description, and the played time from the SaveGame is
			// passed along with the data.
			GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(SaveGameName, "", icon, stringData, saveGame.PlayedTime);

			DebugController.Log("Game saved to Google Play!");
		}

		/// <summary>
		/// Request to load game
		/// </summary>
		public static void RequestSaveGame()
		{
			if (GooglePlaySavedGamesManager.Instance == null || GooglePlayConnection.Instance == null)
			{
				DebugController.Log("Cant load to cloud!");
				return;
			}

			if (!GooglePlayConnection.Instance.IsConnected)
			{
				DebugController.Log("IsConnected: false");
				return;
			}

			// This only starts the request; the snapshot arrives later through
			// ActionGameSaveLoaded.
			GooglePlaySavedGamesManager.Instance.LoadSpanshotByName(SaveGameName);
		}
		/// <summary>
		/// load game from the cloud
		/// </summary>
		public static void LoadGame(GP_Snapshot snapshot)
		{
			// A null snapshot or empty data returns without building a SaveGame, so the current
			// save is left as it is.
			if (snapshot == null || String.IsNullOrEmpty(snapshot.stringData))
			{
				DebugController.Log("SnapShot is null or empty! Can't load cloud savegame!");
				return;
			}
			Debug.Log("SnapShot: " + snapshot.stringData + " PlayTime: " + snapshot.meta.TotalPlayedTime);

			var saveGame = new SaveGame();
			var jsonObject = new JSONObject(snapshot.stringData);
			saveGame.DeserializeData(jsonObject);
			// The deserialized save is handed to SaveController rather than applied here.
			SaveController.Instance.LoadCloudSave(saveGame);
		}

		// events subscriptions
		private void OnEnable()
		{
			// On other platforms no handlers are attached. OnDisable still removes them, which
			// does nothing for delegates that were never added.
			if (Application.platform != RuntimePlatform.Android)
			{
				return;
			}
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			GooglePlayConnection.ActionConnectionStateChanged += ActionConnectionStateChanged;

			GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
			GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
			GooglePlaySavedGamesManager.ActionConflict += ActionConflict;

			//find out if cloud save is turned on
			if (ObscuredPrefs.GetInt("CloudSave", 0) == 1)
			{
				// The connection starts only when cloud save is turned on. Reaching
				// STATE_CONNECTED then requests the snapshot.
				GooglePlayConnection.Instance.Connect();
			}
		}

		private void OnDisable()
		{
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
			GooglePlayConnection.ActionConnectionStateChanged -= ActionConnectionStateChanged;

			GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
			GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
			GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
		}

		private void ActionConnectionStateChanged(GPConnectionState gpConnectionState)
		{
			DebugController.Log("ConnectionState: " + gpConnectionState);

			if (gpConnectionState == GPConnectionState.STATE_CONNECTED)
			{
				//connection loaded
				RequestSaveGame();
			}
		}

		private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
		{
			if (result.IsSuccess)
			{
				DebugController.Log("Connected!");
			}
			else
			{
				DebugController.Log("Connection failed with code: " + result.code.ToString());
			}
		}

		private void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
		{
			// On failure nothing is loaded, and the message is logged in both cases.
			if (result.IsSucceeded)
			{
				LoadGame(result.Snapshot);
			}

			DebugController.Log("Games Loaded: " + result.Message);
		}

		private void ActionGameSaveResult(GP_SpanshotLoadResult result)
		{
			DebugController.Log("ActionGameSaveResult: " + result.Message);
		}

		private void ActionConflict(GP_SnapshotConflict result)
		{
			DebugController.Log("Conflict Detected: ");

			GP_Snapshot snapshot = result.Snapshot;
			GP_Snapshot conflictingSnapshot = result.ConflictingSnapshot;

			GP_Snapshot winningSnapshot = snapshot;

			//Choose the bigger playtime
			if (snapshot.meta.TotalPlayedTime < conflictingSnapshot.meta.TotalPlayedTime)
			{
				winningSnapshot = conflictingSnapshot;
			}

			result.Resolve(winningSnapshot);
		}
	}
}
