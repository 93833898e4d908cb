using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace TinyArmies
{
	/// <summary>
	/// Loads the save game at start and saves it. The progress itself lives in prefs (Level, the
	/// currencies, the options); the played time is counted here. With cloud save on, each save goes to
	/// the cloud too, and a cloud save game played at least as long as this device replaces the progress.
	/// </summary>
	public class SaveController : MonoBehaviour
	{
		public static SaveController Instance;

		public delegate void OnSaveGameLoadedHandler();
		public static event OnSaveGameLoadedHandler OnSaveGameLoaded;

		public bool SavegameLoaded { get; private set; }
		float countingSince;

		/// <summary>Seconds played in all sessions, this one included.</summary>
		public int PlayedTime
		{
			get { return ObscuredPrefs.GetInt("PlayedTime", 0) + (int)(Time.realtimeSinceStartup - countingSince); }
		}

		public void Save()
		{
			int seconds = (int)(Time.realtimeSinceStartup - countingSince);
			countingSince += seconds;
			ObscuredPrefs.SetInt("PlayedTime", ObscuredPrefs.GetInt("PlayedTime", 0) + seconds);
			SaveGame saveGame = SaveGame.OfProgress(PlayedTime);
			PlayerPrefs.Save();
			if (ObscuredPrefs.GetInt("CloudSave", 0) == 1)
			{
				CloudSaveAndroid.SaveGame(saveGame);
			}
		}

		public void LoadCloudSave(SaveGame saveGame)
		{
			if (saveGame.PlayedTime < PlayedTime)
			{
				DebugController.Log("Cloud save game played less (" + saveGame.PlayedTime + " s) than this device (" + PlayedTime + " s): not loaded");
				return;
			}
			saveGame.ApplyToProgress();
			ObscuredPrefs.SetInt("PlayedTime", saveGame.PlayedTime);
			countingSince = Time.realtimeSinceStartup;
			SetLoaded();
		}

		void Awake()
		{
			Instance = this;
		}

		/// <summary>The save game finishes loading once the device's registration with the backend has ended.</summary>
		IEnumerator Start()
		{
			if (OptionController.Instance != null) OptionController.Instance.LoadValues(null); // the options this device keeps
			while (ServerCommunicationController.Instance != null && !ServerCommunicationController.Instance.IsRegistrationEnded)
				yield return null;
			SetLoaded();
		}

		/// <summary>The game saves when the app is paused and when it quits.</summary>
		void OnApplicationPause(bool pause)
		{
			if (pause) Save();
		}

		void OnApplicationQuit()
		{
			Save();
		}

		void SetLoaded()
		{
			SavegameLoaded = true;
			if (OnSaveGameLoaded != null) OnSaveGameLoaded();
		}
	}
}
