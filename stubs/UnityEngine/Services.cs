// Stands in for the Unity engine's services: Debug, Application, PlayerPrefs, Input, LayerMask,
// Screen, SystemInfo and QualitySettings. What Unity reads from the device is a plain settable
// static here; EngineHost.Reset puts every setting back to its default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum LogType { Error, Warning, Log, Exception }

	/// <summary>Writes to the console and raises Application.logMessageReceived.</summary>
	public static class Debug
	{
		/// <summary>Setting: a development build (false by default).</summary>
		public static bool isDebugBuild;

		static Debug() { EngineHost.Touch(); }

		internal static void Reset() { isDebugBuild = false; }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, type);
		}
	}

	public enum RuntimePlatform { IPhonePlayer, Android, LinuxPlayer }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every Debug message; cleared by EngineHost.Reset.</summary>
		public static event LogCallback logMessageReceived;

		public static bool isEditor;
		public static RuntimePlatform platform;
		public static NetworkReachability internetReachability;
		public static int targetFrameRate;

		/// <summary>Setting: where PlayerPrefs and the game's files go (a fresh temp folder after Reset).</summary>
		public static string persistentDataPath;

		static Application() { EngineHost.Touch(); }

		internal static void Reset(string dataPath)
		{
			isEditor = false;
			platform = RuntimePlatform.LinuxPlayer;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			persistentDataPath = dataPath;
			logMessageReceived = null;
		}

		internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

		/// <summary>Opens nothing: the URL is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, read back on every call.</summary>
	public static class PlayerPrefs
	{
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, string> Load()
		{
			return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
		}

		private static void Put(string key, string value)
		{
			var all = Load();
			if (value == null) all.Remove(key); else all[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
		}

		// Values are stored with their type ("i:", "s:"); a get of another type gives the default.
		private static string Get(string key, string type)
		{
			return Load().TryGetValue(key, out var v) && v.StartsWith(type, StringComparison.Ordinal) ? v.Substring(2) : null;
		}

		public static void SetInt(string key, int value) { Put(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Put(key, "s:" + value); }
		public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "i:"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s:") ?? defaultValue; }
		public static bool HasKey(string key) { return Load().ContainsKey(key); }
		public static void DeleteKey(string key) { Put(key, null); }

		/// <summary>Every change is written at once; nothing left to save.</summary>
		public static void Save() { }
	}

	public enum KeyCode { None = 0, Q = 113 }

	/// <summary>Keys are pressed by the host side through EngineHost.PressKey, for one frame.</summary>
	public static class Input
	{
		private static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		internal static void Reset() { pressed.Clear(); down.Clear(); }
		internal static void Press(KeyCode key) { pressed.Add(key); }
		internal static void BeginFrame() { down = pressed; pressed = new HashSet<KeyCode>(); }
		internal static void EndFrame() { down = new HashSet<KeyCode>(); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	public struct LayerMask
	{
		/// <summary>The named layers: the host side adds the project's own (the game names no built-in one).</summary>
		public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();

		internal static void Reset() { Layers.Clear(); }

		/// <summary>The layer's index, or -1 for an unknown name.</summary>
		public static int NameToLayer(string layerName) { return Layers.TryGetValue(layerName, out var i) ? i : -1; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	public static class Screen
	{
		public static int width, height;

		/// <summary>Setting: the display's resolution.</summary>
		public static Resolution currentResolution;

		static Screen() { EngineHost.Touch(); }

		internal static void Reset()
		{
			width = 1280; height = 720;
			currentResolution = new Resolution { width = 1280, height = 720 };
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height;
		}
	}

	public static class SystemInfo
	{
		public static int systemMemorySize, processorCount;
		/// <summary>Setting: this device's id.</summary>
		public static string deviceUniqueIdentifier;

		static SystemInfo() { EngineHost.Touch(); }

		internal static void Reset() { systemMemorySize = 4096; processorCount = 4; deviceUniqueIdentifier = "device-1"; }
	}

	public static class QualitySettings
	{
		/// <summary>The level, of Unity's six (0 the lowest); the highest after EngineHost.Reset.</summary>
		private static int level;

		static QualitySettings() { EngineHost.Touch(); }

		internal static void Reset() { level = 5; }

		public static void DecreaseLevel(bool applyExpensiveChanges = false) { if (level > 0) level--; }
	}
}
